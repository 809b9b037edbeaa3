/*
 * Declares user32's EnableMenuItem together with flags that enable or gray an item, and SC_CLOSE,
 * the Close command ID. The menu handle can come from GetSystemMenu in SafeNativeMethods.
 */
namespace draraLix.ApplicationFramework4.Face.Dx {
	using System;
	using System.Runtime.InteropServices;
	using System.Security.Permissions;

    [System.Security.SuppressUnmanagedCodeSecurity]
	internal static class UnsafeNativeMethods {
        internal const int MF_GRAYED = 0x00000001;
        internal const int MF_ENABLED = 0x00000000;
        internal const int SC_CLOSE = 0xF060;


		/// <devdoc>
		///     Makes a menu item appear enabled or grayed.
		/// </devdoc>
		[DllImport("user32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto, ExactSpelling=true)]
		internal static extern bool EnableMenuItem(IntPtr hMenu, int UIDEnabledItem, int uEnable);
	}
}
