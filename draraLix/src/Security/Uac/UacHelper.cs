using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Forms;

namespace draraLix.Security.Uac {

	/// <summary>
	/// A helper class does some UAC tasks.
	/// </summary>
	public static partial class UacHelper {
	
		#region StartProcessElevated
		
		/// <summary>
		/// Starts the process specified by fileName with arguments. Before starting it 
		/// tries to elevate user access level with asking from user credentials. 
		/// It result shows that UAC prompt screen and if user doesn't type correct user name 
		/// and password nothing happened.
		/// <para/>
		/// It can't start if something occurs on starting progress (ex. process exit code is 740).
		/// </summary>
		/// <param name="fileName">Application file name</param>
		public static void StartProcessElevated(string fileName) {
			StartProcessElevated(fileName, string.Empty);
		}

		/// <summary>
		/// Starts the process specified by fileName with arguments. Before starting it 
		/// tries to elevate user access level with asking from user credentials. 
		/// It result shows that UAC prompt screen and if user doesn't type correct user name 
		/// and password nothing happened.
		/// <para/>
		/// It can't start if something occurs on starting progress (ex. process exit code is 740).
		/// </summary>
		/// <param name="fileName">Application file name</param>
		/// <param name="arguments">Arguments to pass to file</param>
		public static void StartProcessElevated(string fileName, string arguments) {
			using (Process p = new Process()) {
				p.StartInfo.FileName = fileName;
				p.StartInfo.Arguments = arguments;
				p.StartInfo.UseShellExecute = true;
				p.StartInfo.Verb = "runas";
				p.Start();
			}
		}

		/// <summary>
		/// Restarts the current application with asking users credential asked if it needed.
		/// </summary>
		public static void RestartProcessElevated() {
			RestartProcessElevated(string.Empty);
		}

		/// <summary>
		/// Restarts the current application with asking users credential asked if it needed.
		/// </summary>
		public static void RestartProcessElevated(string arguments) {
			StartProcessElevated(Application.ExecutablePath, arguments);
		}
		
		#endregion
		
		#region StartProcessUnelevated
		
		public static void StartProcessUnelevated(string fileName) {
			StartProcessUnelevated(fileName, string.Empty);
		}
		
		#endregion

		#region Token properties

		/// <summary>
		/// Gets a value indicating whether the UAC is supported under current platform.
		/// </summary>
		public static bool IsPlatformSupported {
			get {
				// Needs Windows Vista (NT 6.0) or Windows Server 2008 (NT 6.0)
				return (Environment.OSVersion.Version.Major >= 6);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this user process is member of an 
		/// administrative group and run as admin flag is on.
		/// </summary>
		public static bool IsUserInAdminGroup {
			get {
				bool fInAdminGroup = false;
				SafeTokenHandle hToken = null;
				SafeTokenHandle hTokenToCheck = null;
				IntPtr pElevationType = IntPtr.Zero;
				IntPtr pLinkedToken = IntPtr.Zero;
				int cbSize = 0;

				try {
					// Open the access token of the current process for query and duplicate.
					if (!NativeMethods.OpenProcessToken(Process.GetCurrentProcess().Handle,
						TokenAccessLevels.Duplicate | TokenAccessLevels.Query, out hToken)) {
						throw new Win32Exception();
					}

					// Determine whether system is running Windows Vista or later (major version >= 6) 
					// because they support linked tokens, but previous versions (major version < 6) do not.
					if (Environment.OSVersion.Version.Major >= 6) {
						// Running Windows Vista or later (major version >= 6). 
						// Determine token type: limited, elevated, or default.

						// Allocate a buffer for the elevation type information.
						cbSize = sizeof(int);
						pElevationType = Marshal.AllocHGlobal(cbSize);
						if (pElevationType == IntPtr.Zero) {
							throw new Win32Exception();
						}

						// Retrieve token elevation type information.
						if (!NativeMethods.GetTokenInformation(hToken,
							TOKEN_INFORMATION_CLASS.TokenElevationType, pElevationType, cbSize, out cbSize)) {
							throw new Win32Exception();
						}

						// Marshal the TOKEN_ELEVATION_TYPE enum from native to .NET.
						TOKEN_ELEVATION_TYPE elevType = (TOKEN_ELEVATION_TYPE)Marshal.ReadInt32(pElevationType);

						// If limited, get the linked elevated token for further check.
						if (elevType == TOKEN_ELEVATION_TYPE.TokenElevationTypeLimited) {
							// Allocate a buffer for the linked token.
							cbSize = IntPtr.Size;
							pLinkedToken = Marshal.AllocHGlobal(cbSize);
							if (pLinkedToken == IntPtr.Zero) {
								throw new Win32Exception();
							}

							// Get the linked token.
							if (!NativeMethods.GetTokenInformation(hToken,
								TOKEN_INFORMATION_CLASS.TokenLinkedToken, pLinkedToken, cbSize, out cbSize)) {
								throw new Win32Exception();
							}

							// Marshal the linked token value from native to .NET.
							IntPtr hLinkedToken = Marshal.ReadIntPtr(pLinkedToken);
							hTokenToCheck = new SafeTokenHandle(hLinkedToken);
						}
					}

					// CheckTokenMembership requires an impersonation token. 
					// If we just got a linked token, it already is an impersonation token. 
					// Otherwise, duplicate the original as an impersonation token for CheckTokenMembership.
					if (hTokenToCheck == null) {
						if (!NativeMethods.DuplicateToken(hToken,
							SECURITY_IMPERSONATION_LEVEL.SecurityIdentification, out hTokenToCheck)) {
							throw new Win32Exception();
						}
					}

					// Check if the token to be checked contains admin SID.
					WindowsIdentity id = new WindowsIdentity(hTokenToCheck.DangerousGetHandle());
					WindowsPrincipal principal = new WindowsPrincipal(id);
					fInAdminGroup = principal.IsInRole(WindowsBuiltInRole.Administrator);
				} finally {
					// Centralized cleanup for all allocated resources.
					if (hToken != null) {
						hToken.Close();
						hToken = null;
					}
					if (hTokenToCheck != null) {
						hTokenToCheck.Close();
						hTokenToCheck = null;
					}
					if (pElevationType != IntPtr.Zero) {
						Marshal.FreeHGlobal(pElevationType);
						pElevationType = IntPtr.Zero;
					}
					if (pLinkedToken != IntPtr.Zero) {
						Marshal.FreeHGlobal(pLinkedToken);
						pLinkedToken = IntPtr.Zero;
					}
				}

				return fInAdminGroup;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the process is run as admin.
		/// </summary>
		public static bool IsRunAsAdmin {
			get {
				WindowsIdentity id = WindowsIdentity.GetCurrent();
				WindowsPrincipal principal = new WindowsPrincipal(id);
				return principal.IsInRole(WindowsBuiltInRole.Administrator);
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether this process is elevated (a.k.a. has full token - UAC enabled only).
		/// </summary>
		public static bool IsProcessElevated {
			get {
				bool fIsElevated = false;
				SafeTokenHandle hToken = null;
				int cbTokenIL = 0;
				IntPtr pTokenIL = IntPtr.Zero;

				try {
					// Open the access token of the current process with TOKEN_QUERY.
					if (!NativeMethods.OpenProcessToken(Process.GetCurrentProcess().Handle,
						TokenAccessLevels.Query, out hToken)) {
						throw new Win32Exception();
					}

					// Allocate a buffer for the elevation information.
					cbTokenIL = Marshal.SizeOf(typeof(TOKEN_ELEVATION));
					pTokenIL = Marshal.AllocHGlobal(cbTokenIL);
					if (pTokenIL == IntPtr.Zero) {
						throw new Win32Exception();
					}

					// Retrieve token elevation information.
					if (!NativeMethods.GetTokenInformation(hToken,
						TOKEN_INFORMATION_CLASS.TokenElevation, pTokenIL, cbTokenIL, out cbTokenIL)) {
						throw new Win32Exception();
					}

					// Marshal the TOKEN_ELEVATION struct from native to .NET object.
					TOKEN_ELEVATION elevation = (TOKEN_ELEVATION)Marshal.PtrToStructure(pTokenIL, typeof(TOKEN_ELEVATION));

					// TOKEN_ELEVATION.TokenIsElevated is a non-zero value if the token has elevated privileges; 
					// otherwise, a zero value
					fIsElevated = (elevation.TokenIsElevated != 0);
				} finally {
					// Centralized cleanup for all allocated resources.
					if (hToken != null) {
						hToken.Close();
						hToken = null;
					}
					if (pTokenIL != IntPtr.Zero) {
						Marshal.FreeHGlobal(pTokenIL);
						pTokenIL = IntPtr.Zero;
						cbTokenIL = 0;
					}
				}

				return fIsElevated;
			}
		}

		/// <summary>
		/// Gets the integrity level of the current process. Integrity level is Windows Vista only concept.
		/// </summary>
		public static int GetProcessIntegrityLevel() {
			int ilLevel = -1;

			SafeTokenHandle hToken = null;
			int cbTokenIL = 0;
			IntPtr pTokenIL = IntPtr.Zero;

			try {
				// Open the access token of the current process with TOKEN_QUERY.
				if (!NativeMethods.OpenProcessToken(Process.GetCurrentProcess().Handle,
					TokenAccessLevels.Query, out hToken)) {
					throw new Win32Exception();
				}

				// Then we must query the size of the integrity level information associated with the token.
				// Note that we expect GetTokenInformation to return false with the ERROR_INSUFFICIENT_BUFFER 
				// error code because we've given it a null buffer. On exit 'cbTokenIL' will tell the size of 
				// the group information.
				if (!NativeMethods.GetTokenInformation(
					hToken, TOKEN_INFORMATION_CLASS.TokenIntegrityLevel, IntPtr.Zero, 0, out cbTokenIL)) {
					int error = Marshal.GetLastWin32Error();
					if (error != NativeMethods.ERROR_INSUFFICIENT_BUFFER) {
						throw new Win32Exception(error);
					}
				}

				// Now we allocate a buffer for the integrity level information.
				pTokenIL = Marshal.AllocHGlobal(cbTokenIL);
				if (pTokenIL == IntPtr.Zero) {
					throw new Win32Exception();
				}

				// Now we ask for the integrity level information again. This may fail if an administrator 
				// has added this account to an additional group between our first call to GetTokenInformation 
				// and this one.
				if (!NativeMethods.GetTokenInformation(
					hToken, TOKEN_INFORMATION_CLASS.TokenIntegrityLevel, pTokenIL, cbTokenIL, out cbTokenIL)) {
					throw new Win32Exception();
				}

				// Marshal the TOKEN_MANDATORY_LABEL struct from native to .NET object.
				TOKEN_MANDATORY_LABEL tokenIL = (TOKEN_MANDATORY_LABEL)Marshal.PtrToStructure(pTokenIL, typeof(TOKEN_MANDATORY_LABEL));

				// Integrity Level SIDs are in the form of S-1-16-0xXXXX. (e.g. S-1-16-0x1000 stands for low integrity level SID). 
				// There is one and only one subauthority.
				IntPtr pIL = NativeMethods.GetSidSubAuthority(tokenIL.Label.Sid, 0);
				ilLevel = Marshal.ReadInt32(pIL);
			} finally {
				// Centralized cleanup for all allocated resources.
				if (hToken != null) {
					hToken.Close();
					hToken = null;
				}
				if (pTokenIL != IntPtr.Zero) {
					Marshal.FreeHGlobal(pTokenIL);
					pTokenIL = IntPtr.Zero;
					cbTokenIL = 0;
				}
			}

			return ilLevel;
		}
		
		#endregion
	
		/// <summary>
		/// Sets or removes the elevation required icon (a.k.a. UAC shield icon) on system buttons.
		/// </summary>
		/// <param name="button">Button control</param>
		/// <param name="show">true to show the icon; false to hide</param>
		/// <exception cref="ArgumentException">Button's FlatStyle is not set to FlatStyle.System</exception>
		/// <remarks>This method can be used only on system buttons. Make 
		/// sure that button's FlatStyle is set to FlatStyle.System.</remarks>
		public static void SetShieldIcon(this Button button, bool show) {
			if (button.FlatStyle != FlatStyle.System) {
				throw new ArgumentException("To show shield icon button must be the system button.", "button");
			}

			// From http://msdn2.microsoft.com/en-us/library/aa511268.aspx:
			// 0 Removes the shield icon from the control and sets the BCSS_NOSHIELD style.
			// 1 Enables the shield icon and sets the BCSS_STAGED style.
			IntPtr show_ = (show) ? new IntPtr(1) : new IntPtr(0);
			NativeMethods.SendMessage(button.Handle, NativeMethods.BCM_SETSHIELD, IntPtr.Zero, show_);
		}

		/// <summary>
		/// Sets the shield icon on the button if elevation is required for a click.
		/// </summary>
		/// <param name="button">Button control</param>
		/// <exception cref="ArgumentException">Button's FlatStyle is not set to FlatStyle.System</exception>
		public static void SetShieldIconIfElevationNeeded(this Button button) {
			if (IsPlatformSupported && !IsProcessElevated) {
				//show the shield icon on a button
				button.SetShieldIcon(true);
			}
		}
	}
}
