using System;

namespace draraLix.ComponentModel
{
	/// <summary>
	/// Provides arguments for an object property change notification.
	/// </summary>
	public class ObjectPropertyChangedEventArgs : EventArgs
	{
        /// <summary>
        /// Fields are set only in the constructor, so the arguments cannot be reassigned after
        /// raising. References are stored as given, so a mutable subject or value can still change.
        /// </summary>
        private object _subject;
        private string _propertyName;
        private object _oldValue;
        private object _newValue;

		/// <summary>
		/// Gets the object whose property was changed.
		/// </summary>
		public object Subject
		{
            get { return _subject; }
		}

		/// <summary>
		/// Gets the name of the property that was changed.
		/// </summary>
		/// <remarks>
		/// Valid property names must be preserved be case.
		/// </remarks>
		public string PropertyName 
		{
			get { return _propertyName; }
		}

		/// <summary>
		/// Gets the old property value of the object.
		/// </summary>
		public object OldValue
		{
            get { return _oldValue; }
		}

		/// <summary>
		/// Gets the new property value of the object.
		/// </summary>
		public object NewValue
		{
            get { return _newValue; }
		}

		/// <summary>
		/// Creates a new instance of the <see cref="ObjectPropertyChangedEventArgs"/> class.
		/// </summary>
		/// <param name="subject">The sender of the property change notification.</param>
		/// <param name="propertyName">The name of the property whose value was changed.</param>
		/// <param name="oldValue">The old property value.</param>
		/// <param name="newValue">The new property value.</param>
		/// <remarks>
		/// Valid property names must be preserved by case.
		/// </remarks>
		public ObjectPropertyChangedEventArgs(object subject, string propertyName, object oldValue, object newValue)
		{
            // No argument is checked; null subject, name or values are stored as they come.
            _subject = subject;
            _propertyName = propertyName;
            _oldValue = oldValue;
            _newValue = newValue;
		}

	}
}
