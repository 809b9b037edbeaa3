using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace draraLix.Security.Privileges;

/// <summary>
/// Enables privilege specified in contructor in the current thread
/// </summary>
/// <remarks>
/// This class is used in order to temporarily enable privileges.
/// When the instance of this class is created, privilege is enabled.
/// When this instance is disposed, privilege is restored to the previous
/// state.
/// 
/// Example:
/// <code>
/// // Required privilege is not enabled here, enable for the scope of the next block
/// using (new PrivilegeEnabler("SeBackupPrivilege"))
/// {
///     // Perform any action that requires privilege
///     SomeAction();
/// }
/// // Privilege restored to previous state
/// </code>
/// </remarks>

public sealed class PrivilegeEnabler : IDisposable
{
	#region Fields
	/// <summary>
	/// True when the thread already had a token; in that case Dispose restores privileges instead
	/// of ending impersonation.
	/// </summary>
	private bool _wasImpersonated;
	private SafeTokenHandle _tokenHandle;
	private TOKEN_PRIVILEGE _previousState;
	#endregion

	#region Constructors
	/// <summary>
	/// Enables the specified privilege
	/// </summary>
	/// <param name="privilegeName">The name of the privilege to adjust like "SeDebugPrivilege"</param>
	public PrivilegeEnabler(string privilegeName)
	{
		IntPtr thread = NativeMethods.GetCurrentThread();

		// Get handle to thread token
		if (!NativeMethods.OpenThreadToken(thread, TokenAccessLevels.Query | TokenAccessLevels.AdjustPrivileges, true, out _tokenHandle))
		{
			int error = Marshal.GetLastWin32Error();
			if (error == 0x3f0) // 0x3f0 = 1008 = ERROR_NO_TOKEN
			{
				// This thread is not impersonated
				// Still, there is a chance that the process has the privilege we need
				// To check, we need to open then access token of the process
				if (!NativeMethods.ImpersonateSelf(SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation))
					throw new Win32Exception(Marshal.GetLastWin32Error());

				// Impersonation successful
				if (!NativeMethods.OpenThreadToken(thread, TokenAccessLevels.Query | TokenAccessLevels.AdjustPrivileges, true, out _tokenHandle))
				{
					error = Marshal.GetLastWin32Error();
					NativeMethods.RevertToSelf();
					throw new Win32Exception(error);
				}
			}
			else
				throw new Win32Exception(error);
		}
		else
			_wasImpersonated = true;

		// Token acquired, lookup LUID for the privilege
		LUID privilege;
		if (!NativeMethods.LookupPrivilegeValue(null, privilegeName, out privilege))
		{
			int error = Marshal.GetLastWin32Error();
			// Only the impersonation started here is undone; an impersonation that existed before
			// is left in place.
			if (!_wasImpersonated)
				NativeMethods.RevertToSelf();
			_tokenHandle.Dispose();
			throw new Win32Exception(error);
		}

		// Create structure in the form expected by native methods
		TOKEN_PRIVILEGE tokenPrivileges = default(TOKEN_PRIVILEGE);
		tokenPrivileges.PrivilegeCount = 1;
		tokenPrivileges.Privilege.Luid = privilege;
		tokenPrivileges.Privilege.Attributes = 2; // SE_PRIVILEGE_ENABLED

		// Adjust, saving old state
		_previousState.PrivilegeCount = 1;
		uint returnLength;
		if (!NativeMethods.AdjustTokenPrivileges(_tokenHandle, false, ref tokenPrivileges, Marshal.SizeOf(_previousState), out _previousState, out returnLength))
		{
			int error = Marshal.GetLastWin32Error();
			if (!_wasImpersonated)
				NativeMethods.RevertToSelf();
			_tokenHandle.Dispose();
			throw new Win32Exception(error);
		}
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Restores the previous privilege state
	/// </summary>
	public void Dispose()
	{
		// Reverting drops the self-impersonated token, so no privilege restore is needed on that
		// path.
		if (!_wasImpersonated)
		{
			NativeMethods.RevertToSelf();
		}
		else
		{
			// Writes back the saved state, which turns the privilege off again if it was off
			// before.
			NativeMethods.AdjustTokenPrivileges(_tokenHandle, false, ref _previousState, 0, IntPtr.Zero, IntPtr.Zero);
		}
		_tokenHandle.Dispose();

		GC.SuppressFinalize(this);
	}
	#endregion
}
