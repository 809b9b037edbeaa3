/*
 * Whether a module starts immediately or only when requested.
 */
namespace draraLix.ApplicationFramework4.Modules
{
	public enum StartMode
	{
		StartImmediately,
		StartOnRequest
	}
}
