/*
 * Marks an auto-logon attempt as beginning, succeeded or failed.
 */
namespace draraLix.ApplicationFramework4.Security.Users
{
	public enum AutoLogonOperationState
	{
		Begin,
		Success,
		Failure
	}
}
