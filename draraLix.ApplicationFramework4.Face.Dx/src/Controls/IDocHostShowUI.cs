namespace draraLix.ApplicationFramework4.Face.Dx.Controls
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    //~~~~~~~~~~~~~~~~IDocHostShowUI
    // This is used to allows the host to replace the MessageBox and HelpMessage display method during
    // Trident's display of its own UI. MSHTML calls the host's implementation of these methods (if exposed)
    // instead of calling the Win32 MessageBox and WinHelp APIs. You can implement this interface on a separate object
    // and return its IUnknown pointer, or directly implement it on your site.
    [ComImport, Guid ("C4D244B0-D43E-11CF-893B-00AA00BDCE1A"), InterfaceType (ComInterfaceType.InterfaceIsIUnknown)]
    interface IDocHostShowUI
    {
        /// <summary>
        /// PreserveSig returns the HRESULT directly. Returning S_OK means the host handled the
        /// message and lpResult is used; S_FALSE lets MSHTML show its own box.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U4)]
        int ShowMessage(
               IntPtr hwnd,                // Handle to the owning window
               [MarshalAs(UnmanagedType.LPWStr)]  string lpstrText,  // Message text
               [MarshalAs(UnmanagedType.LPWStr)]  string lpstrCaption,// Message-box caption
               int dwType,                 // Message-box style
               [MarshalAs(UnmanagedType.LPWStr)]  string lpstrHelpFile,// Optional path of help file for available Help button
               int dwHelpContext,          // Help-file context identifier
               out int lpResult);     // Result returned to ActiveX container

        /// <summary>
        /// This follows the same HRESULT convention as ShowMessage, so S_FALSE falls back to the
        /// default help.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U4)]
        int ShowHelp(
               IntPtr hwnd,                // Handle to the owning window
               [MarshalAs(UnmanagedType.LPWStr)]  string pszHelpFile,  // Command-line string
               int uCommand,               // HELP_COMMAND value
               int dwData,                 // Additional data on parameters, as for the Win32 API WinHelp.
               POINT ptMouse,              // Current mouse position as a POINT structure
               [MarshalAs(UnmanagedType.IDispatch)]  object pDispatchObjectHit); // IDispatch of element at which Help was clicked
    }
}
