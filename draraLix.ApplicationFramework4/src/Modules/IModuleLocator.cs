/*
 * Declares one parameterless, void Locate method for module locators.
 */
using System.Windows.Forms;

namespace draraLix.ApplicationFramework4.Modules
{
	public interface IModuleLocator
	{
		void	Locate();
	}
}
