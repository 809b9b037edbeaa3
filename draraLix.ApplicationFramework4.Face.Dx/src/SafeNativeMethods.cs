namespace draraLix.ApplicationFramework4.Face.Dx {
	using System;
	using System.Runtime.InteropServices;
	using System.Security.Permissions;

    using Microsoft.Win32;

    /// <devdoc>
    ///    Safe native methods. This class suppresses stack walks for unmanaged code permission.
    ///    (System.Security.SuppressUnmanagedCodeSecurityAttribute is applied to this class.) 
    ///     This class is for methods that are safe for anyone to call.  Callers of these 
    ///     methods are not required to perform a full security review to make sure that the 
    ///     usage is secure because the methods are harmless for any caller.
    /// </devdoc>
    [System.Security.SuppressUnmanagedCodeSecurity]
	internal static class SafeNativeMethods {
        /// <summary>
        /// Field order matches the native WINDOWPLACEMENT layout, with the POINT and RECT members
        /// flattened into ints. length must be set to the struct size before GetWindowPlacement is
        /// called.
        /// </summary>
        internal struct WINDOWPLACEMENT
        {
            public int length;
            public int flags;
            public int showCmd;
            public int ptMinPosition_x;
            public int ptMinPosition_y;
            public int ptMaxPosition_x;
            public int ptMaxPosition_y;
            public int rcNormalPosition_left;
            public int rcNormalPosition_top;
            public int rcNormalPosition_right;
            public int rcNormalPosition_bottom;
        }

        /// <devdoc>
        ///     set revert = 0 and do not use the return value.  do not revert to the old menu.
        /// </devdoc>
        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
        internal static extern IntPtr /*HMENU*/ GetSystemMenu(IntPtr hWnd, bool bRevert);

		/// <summary>
		/// Returns false when it fails. The contents of the struct are only valid after it returns
		/// true.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto, ExactSpelling=true)]
		internal static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);


        /// <summary>
        /// Returns the handle of the window with keyboard focus on the calling thread's queue, or
        /// zero if there is none.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetFocus();

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetParent(IntPtr hWnd);

        /// <summary>
        /// The call is synchronous and blocks until the target window's thread has processed the
        /// message.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam);
    }
}
