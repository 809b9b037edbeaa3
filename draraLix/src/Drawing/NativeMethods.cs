using System;
using System.Runtime.InteropServices;

namespace draraLix.Drawing
{
    /// <summary>
    /// Windows shell icon functions used by <see cref="IconHelper"/>.
    /// </summary>
    internal static class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [Flags]
        internal enum SHGFI : uint
        {
            Icon = 0x000000100,
            LargeIcon = 0x000000000,
            SmallIcon = 0x000000001,
            ShellIconSize = 0x000000004,
            UseFileAttributes = 0x000000010
        }

        internal enum FileAttribute
        {
            Directory = 0x00000010,
            Normal = 0x00000080
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SHGetFileInfo(string pszPath, int dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, SHGFI uFlags);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DestroyIcon(IntPtr hIcon);
    }
}
