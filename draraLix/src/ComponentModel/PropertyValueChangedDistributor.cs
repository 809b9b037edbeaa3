using draraLix.ComponentModel;

namespace draraLix.ComponentModel
{
	public class PropertyValueChangedDistributor : INotifyPropertyValueChanged
	{

		/// <summary>
		/// Notifies client objects of the change of the value of a specific object property.
		/// </summary>
		public event PropertyValueChangedEventHandler PropertyValueChanged;


		/// <summary>
		/// Gets or sets a boolean value indicating whether the receiver should fire property value changed events.
		/// </summary>
		public bool FirePropertyValueChangedEvents { get; set; }


		public PropertyValueChangedDistributor() {
			FirePropertyValueChangedEvents = true;
		}


		/// <summary>
		/// Notifies client objects that a property value of the specified object has changed.
		/// </summary>
		/// <param name="subject">The object whose property was changed.</param>
		/// <param name="propertyName">The name of the property whose value was changed.</param>
		/// <param name="oldValue">The old property value.</param>
		/// <param name="newValue">The new property value.</param>
		protected void NotifyPropertyValueChanged(object subject, string propertyName, object oldValue, object newValue) {
			// Copying the delegate to a local first means a handler removed on another thread
			// between the null check and the call cannot cause a NullReferenceException.
			PropertyValueChangedEventHandler PropertyValueChanged = this.PropertyValueChanged;
			if (FirePropertyValueChangedEvents && PropertyValueChanged != null) {
				// The sender is always this distributor, not the subject; listeners find the
				// changed object in Subject.
				PropertyValueChanged (this, new ObjectPropertyChangedEventArgs (subject, propertyName, oldValue, newValue));
            }
        }

		/// <summary>
		/// Notifies client objects that a property value of an object has changed.
		/// </summary>
		/// <param name="args">The property changed notification arguments.</param>
		protected void NotifyPropertyValueChanged(ObjectPropertyChangedEventArgs args) {
			// Same local-copy pattern as above; the caller's args instance goes to every listener
			// unchanged.
			PropertyValueChangedEventHandler PropertyValueChanged = this.PropertyValueChanged;
			if (FirePropertyValueChangedEvents && PropertyValueChanged != null) {
				PropertyValueChanged (this, args);
            }
        }
	}

}
