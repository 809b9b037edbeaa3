/*
 * Describes a module with Initialize, Configure, Run and Stop calls and a State property;
 * Activating passes CancelEventArgs, whose Cancel flag handlers may set.
 */
using System.ComponentModel;

namespace draraLix.ApplicationFramework4.Modules
{
	public interface IModule
	{
		void		Activate();		
		
		event System.EventHandler	Activated;
	
		event System.EventHandler<System.ComponentModel.CancelEventArgs>	Activating;
	
		void		Deactivate();
	
		event System.EventHandler	Deactivated;
	
		bool		IsActive{ get; }
	
		string	Name{ get; }
	
		string	Title{ get; }

		ModuleState State{ get; }

		IModuleInfo Info{ get; }

		void		Initialize( IModuleInfo moduleInfo, IAppFramework framework );

		void		Configure();

		void		Run();

		void		Stop();
	}
}
