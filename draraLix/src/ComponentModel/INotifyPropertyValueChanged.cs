using System.Security.Permissions;
namespace draraLix.ComponentModel
{
	/// <summary>
	/// Represents the method that handles the <see cref="INotifyPropertyValueChanged.PropertyValueChanged">PropertyValueChanged</see> event.
	/// </summary>
	[HostProtection(SecurityAction.LinkDemand, SharedState = true)]
	public delegate void PropertyValueChangedEventHandler(object sender, ObjectPropertyChangedEventArgs args);

	/// <summary>
	/// Provides notification when the value of a property changes.
	/// </summary>
	public interface INotifyPropertyValueChanged
	{
		/// <summary>
		/// Occurs when the value of a property changes.
		/// </summary>
		event PropertyValueChangedEventHandler PropertyValueChanged;

		/// <summary>
		/// Gets or sets whether events are fired at all.
		/// </summary>
		bool FirePropertyValueChangedEvents { get; set; }
	}
}
