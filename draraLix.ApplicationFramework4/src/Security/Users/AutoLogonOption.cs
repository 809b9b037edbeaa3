/*
 * Selects whether auto-logon is disabled, silent or interactive.
 */
namespace draraLix.ApplicationFramework4.Security.Users
{
	public enum AutoLogonOption
	{
		Disabled,
		Silent,
		Interactive
	}
}
