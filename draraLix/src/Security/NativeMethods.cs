using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace draraLix.Security;

/// <summary>
/// Windows token, process and window functions used by <see cref="Privileges.PrivilegeEnabler"/> and <see cref="Uac.UacHelper"/>.
/// </summary>
internal static class NativeMethods
{
	internal const int ERROR_INSUFFICIENT_BUFFER = 122;
	internal const uint BCM_SETSHIELD = 0x160C;
	internal const uint PROCESS_QUERY_INFORMATION = 0x0400;

	[DllImport("kernel32.dll")]
	internal static extern IntPtr GetCurrentThread();

	[DllImport("kernel32.dll", SetLastError = true)]
	internal static extern IntPtr OpenProcess(uint dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, uint dwProcessId);

	[DllImport("advapi32.dll", SetLastError = true)]
	[return: MarshalAs(UnmanagedType.Bool)]
	internal static extern bool OpenThreadToken(IntPtr threadHandle, TokenAccessLevels desiredAccess,
		[MarshalAs(UnmanagedType.Bool)] bool openAsSelf, out SafeTokenHandle tokenHandle);

	[DllImport("advapi32.dll", SetLastError = true)]
	[return: MarshalAs(UnmanagedType.Bool)]
	internal static extern bool OpenProcessToken(IntPtr processHandle, TokenAccessLevels desiredAccess, out SafeTokenHandle tokenHandle);

	[DllImport("advapi32.dll", SetLastError = true)]
	[return: MarshalAs(UnmanagedType.Bool)]
	internal static extern bool ImpersonateSelf(SECURITY_IMPERSONATION_LEVEL impersonationLevel);

	[DllImport("advapi32.dll", SetLastError = true)]
	[return: MarshalAs(UnmanagedType.Bool)]
	internal static extern bool RevertToSelf();

	[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
	[return: MarshalAs(UnmanagedType.Bool)]
	internal static extern bool LookupPrivilegeValue(string systemName, string name, out LUID luid);

	[DllImport("advapi32.dll", SetLastError = true)]
	[return: MarshalAs(UnmanagedType.Bool)]
	internal static extern bool AdjustTokenPrivileges(SafeTokenHandle tokenHandle, [MarshalAs(UnmanagedType.Bool)] bool disableAllPrivileges,
		ref TOKEN_PRIVILEGE newState, int bufferLength, out TOKEN_PRIVILEGE previousState, out uint returnLength);

	[DllImport("advapi32.dll", SetLastError = true)]
	[return: MarshalAs(UnmanagedType.Bool)]
	internal static extern bool AdjustTokenPrivileges(SafeTokenHandle tokenHandle, [MarshalAs(UnmanagedType.Bool)] bool disableAllPrivileges,
		ref TOKEN_PRIVILEGE newState, int bufferLength, IntPtr previousState, IntPtr returnLength);

	[DllImport("advapi32.dll", SetLastError = true)]
	[return: MarshalAs(UnmanagedType.Bool)]
	internal static extern bool GetTokenInformation(SafeTokenHandle tokenHandle, TOKEN_INFORMATION_CLASS tokenInformationClass,
		IntPtr tokenInformation, int tokenInformationLength, out int returnLength);

	[DllImport("advapi32.dll", SetLastError = true)]
	[return: MarshalAs(UnmanagedType.Bool)]
	internal static extern bool DuplicateToken(SafeTokenHandle existingTokenHandle, SECURITY_IMPERSONATION_LEVEL impersonationLevel,
		out SafeTokenHandle duplicateTokenHandle);

	[DllImport("advapi32.dll", SetLastError = true)]
	[return: MarshalAs(UnmanagedType.Bool)]
	internal static extern bool DuplicateTokenEx(SafeTokenHandle existingTokenHandle, TokenAccessLevels desiredAccess, IntPtr tokenAttributes,
		SECURITY_IMPERSONATION_LEVEL impersonationLevel, TOKEN_TYPE tokenType, out SafeTokenHandle newTokenHandle);

	[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
	[return: MarshalAs(UnmanagedType.Bool)]
	internal static extern bool CreateProcessWithTokenW(SafeTokenHandle token, int logonFlags, string applicationName, StringBuilder commandLine,
		int creationFlags, IntPtr environment, string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

	[DllImport("advapi32.dll")]
	internal static extern IntPtr GetSidSubAuthority(IntPtr sid, uint subAuthority);

	[DllImport("user32.dll", CharSet = CharSet.Unicode)]
	internal static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

	[DllImport("user32.dll")]
	internal static extern IntPtr GetShellWindow();

	[DllImport("user32.dll", SetLastError = true)]
	internal static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);
}

[StructLayout(LayoutKind.Sequential)]
internal struct LUID
{
	public uint LowPart;
	public int HighPart;
}

[StructLayout(LayoutKind.Sequential)]
internal struct LUID_AND_ATTRIBUTES
{
	public LUID Luid;
	public uint Attributes;
}

/// <summary>
/// TOKEN_PRIVILEGES with room for one privilege.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct TOKEN_PRIVILEGE
{
	public uint PrivilegeCount;
	public LUID_AND_ATTRIBUTES Privilege;
}

[StructLayout(LayoutKind.Sequential)]
internal struct SID_AND_ATTRIBUTES
{
	public IntPtr Sid;
	public uint Attributes;
}

[StructLayout(LayoutKind.Sequential)]
internal struct TOKEN_MANDATORY_LABEL
{
	public SID_AND_ATTRIBUTES Label;
}

[StructLayout(LayoutKind.Sequential)]
internal struct TOKEN_ELEVATION
{
	public int TokenIsElevated;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct STARTUPINFO
{
	public int cb;
	public string lpReserved;
	public string lpDesktop;
	public string lpTitle;
	public int dwX;
	public int dwY;
	public int dwXSize;
	public int dwYSize;
	public int dwXCountChars;
	public int dwYCountChars;
	public int dwFillAttribute;
	public int dwFlags;
	public short wShowWindow;
	public short cbReserved2;
	public IntPtr lpReserved2;
	public IntPtr hStdInput;
	public IntPtr hStdOutput;
	public IntPtr hStdError;
}

[StructLayout(LayoutKind.Sequential)]
internal struct PROCESS_INFORMATION
{
	public IntPtr hProcess;
	public IntPtr hThread;
	public int dwProcessId;
	public int dwThreadId;
}

internal enum SECURITY_IMPERSONATION_LEVEL
{
	SecurityAnonymous,
	SecurityIdentification,
	SecurityImpersonation,
	SecurityDelegation
}

internal enum TOKEN_TYPE
{
	TokenPrimary = 1,
	TokenImpersonation
}

internal enum TOKEN_ELEVATION_TYPE
{
	TokenElevationTypeDefault = 1,
	TokenElevationTypeFull,
	TokenElevationTypeLimited
}

internal enum TOKEN_INFORMATION_CLASS
{
	TokenUser = 1,
	TokenGroups,
	TokenPrivileges,
	TokenOwner,
	TokenPrimaryGroup,
	TokenDefaultDacl,
	TokenSource,
	TokenType,
	TokenImpersonationLevel,
	TokenStatistics,
	TokenRestrictedSids,
	TokenSessionId,
	TokenGroupsAndPrivileges,
	TokenSessionReference,
	TokenSandBoxInert,
	TokenAuditPolicy,
	TokenOrigin,
	TokenElevationType,
	TokenLinkedToken,
	TokenElevation,
	TokenHasRestrictions,
	TokenAccessInformation,
	TokenVirtualizationAllowed,
	TokenVirtualizationEnabled,
	TokenIntegrityLevel
}
