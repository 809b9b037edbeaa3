using System.Runtime.InteropServices;

namespace draraLix.Device.Input
{
    /// <summary>
    /// Windows input functions used by <see cref="Input"/> and <see cref="Mouse"/>.
    /// </summary>
    internal static class SafeNativeMethods
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct LASTINPUTINFO
        {
            public int cbSize;
            public uint dwTime;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct POINT
        {
            public int x;
            public int y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetCursorPos(out POINT lpPoint);
    }
}
