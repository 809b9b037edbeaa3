/*
 * Describes a module's activator class name, name, start mode and error handling.
 */
namespace draraLix.ApplicationFramework4.Modules
{
	public interface IModuleInfo
	{
		string			ActivatorClass{ get; }
		string			Name{ get; }
		StartMode	StartMode{ get; }
		ErrorControl	ErrorControl{ get; }
	}
}
