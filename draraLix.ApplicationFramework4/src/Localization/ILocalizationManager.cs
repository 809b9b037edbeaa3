/*
 * Exposes the current culture and raises an event whenever it changes.
 */
using System.Globalization;
namespace draraLix.ApplicationFramework4.Localization
{
	public interface ILocalizationManager
	{
		CultureInfo CurrentCulture{ get; }
		event System.EventHandler CultureChanged;
	}
}
