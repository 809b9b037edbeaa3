/*
 * Abort or Ignore values, carried by module info as its ErrorControl setting.
 */
namespace draraLix.ApplicationFramework4.Modules
{
	public enum ErrorControl
	{
		Abort,
		Ignore
	}
}
