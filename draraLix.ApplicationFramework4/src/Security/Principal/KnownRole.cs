/*
 * Shared string constants for the Administrator and User Manager role names.
 */
namespace draraLix.ApplicationFramework4.Security.Principal
{
	public static class KnownRole
	{
		public const string	Administrator = "Administrator";

		public const string	UserManager = "User Manager";
	}
}
