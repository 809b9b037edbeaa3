/*
 * Module lifecycle stages: Uninitialized, Initialized, Configured, Running and Stopped.
 */
namespace draraLix.ApplicationFramework4.Modules
{
	public enum ModuleState
	{
		Uninitialized,
		Initialized,
		Configured,
		Running,
		Stopped
	}
}
