using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace draraLix.Security.Uac {

	public static partial class UacHelper {

		/// <summary>
		/// Starts the process specified by fileName with arguments at the integrity level of the
		/// desktop shell, so an elevated process can start a normal one. Windows only.
		/// </summary>
		/// <param name="fileName">Application file name</param>
		/// <param name="arguments">Arguments to pass to file</param>
		public static void StartProcessUnelevated(string fileName, string arguments) {
			// A process that is not elevated starts its children unelevated anyway.
			if (!IsPlatformSupported || !IsProcessElevated) {
				using (Process.Start(fileName, arguments)) {
				}
				return;
			}

			// The new process gets a primary token duplicated from the shell (Explorer) process.
			uint shellProcessId;
			IntPtr shellWindow = NativeMethods.GetShellWindow();
			if (shellWindow == IntPtr.Zero || NativeMethods.GetWindowThreadProcessId(shellWindow, out shellProcessId) == 0) {
				throw new Win32Exception();
			}
			IntPtr shellProcess = NativeMethods.OpenProcess(NativeMethods.PROCESS_QUERY_INFORMATION, false, shellProcessId);
			if (shellProcess == IntPtr.Zero) {
				throw new Win32Exception();
			}

			SafeTokenHandle shellToken = null;
			SafeTokenHandle primaryToken = null;
			try {
				if (!NativeMethods.OpenProcessToken(shellProcess, TokenAccessLevels.Duplicate, out shellToken)) {
					throw new Win32Exception();
				}
				TokenAccessLevels access = TokenAccessLevels.Query | TokenAccessLevels.AssignPrimary | TokenAccessLevels.Duplicate
					| TokenAccessLevels.AdjustDefault | TokenAccessLevels.AdjustSessionId;
				if (!NativeMethods.DuplicateTokenEx(shellToken, access, IntPtr.Zero,
					SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation, TOKEN_TYPE.TokenPrimary, out primaryToken)) {
					throw new Win32Exception();
				}

				STARTUPINFO startupInfo = new STARTUPINFO();
				startupInfo.cb = Marshal.SizeOf(startupInfo);
				PROCESS_INFORMATION processInfo;
				StringBuilder commandLine = new StringBuilder("\"" + fileName + "\" " + arguments);
				if (!NativeMethods.CreateProcessWithTokenW(primaryToken, 0, fileName, commandLine, 0, IntPtr.Zero, null,
					ref startupInfo, out processInfo)) {
					throw new Win32Exception();
				}
				SafeTokenHandle.CloseHandle(processInfo.hProcess);
				SafeTokenHandle.CloseHandle(processInfo.hThread);
			} finally {
				if (primaryToken != null) {
					primaryToken.Close();
				}
				if (shellToken != null) {
					shellToken.Close();
				}
				SafeTokenHandle.CloseHandle(shellProcess);
			}
		}
	}
}
