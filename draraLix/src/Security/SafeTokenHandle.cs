using System;
using System.Runtime.InteropServices;

using Microsoft.Win32.SafeHandles;

namespace draraLix.Security;

/// <summary>
/// Token handle closed with CloseHandle; zero and -1 count as invalid so they are never closed.
/// </summary>
internal class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
{
	#region P/Invoke Methods
	[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
	[return: MarshalAs(UnmanagedType.Bool)]
	internal static extern bool CloseHandle(IntPtr handle);
	#endregion

	/// <summary>
	/// Parameterless constructor for the marshaller when a handle is returned through P/Invoke.
	/// </summary>
	private SafeTokenHandle() : base(true) { }

	internal SafeTokenHandle(IntPtr handle) : base(true)
	{
		SetHandle(handle);
	}

	override protected bool ReleaseHandle()
	{
		return CloseHandle(handle);
	}
}
