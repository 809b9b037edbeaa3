/*
 * Value type, so the LogonOption property returns a copy.
 */
namespace draraLix.ApplicationFramework4.Face
{
	public struct LogonOption
	{
		public DefaultUser DefaultUser { get; set; }
		public bool AllowUserSelection { get; set; }
	}
}
