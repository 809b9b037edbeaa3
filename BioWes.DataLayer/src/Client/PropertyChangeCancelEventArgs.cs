using System;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Event arguments passed to a property changed/changing event.
    /// Allows for cancelling the event and specifies the name of a
    /// property that raised the event.
    /// </summary>
    public class PropertyChangeCancelEventArgs : EventArgs
    {
        /// <summary>
        /// Returns the name of the property changing.
        /// </summary>
        public string PropertyName { get; internal set; }

        /// <summary>
        /// Returns true if user wants to cancel the property changed.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Returns the argument as originally passed to event.
        /// </summary>
        public object OriginalObject { get; private set; }

        /// <summary>
        /// Initialize the event data.
        /// </summary>
        public PropertyChangeCancelEventArgs()
        {
        }

        /// <summary>
        /// Initialize the event data.
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        public PropertyChangeCancelEventArgs(string propertyName)
        {
            // PropertyName has an internal setter so that containers such as FileCollection can
            // add a prefix as the args travel upward.
            this.PropertyName = propertyName;
        }

        /// <summary>
        /// Initialize the event data.
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        /// <param name="originalObject">The object as originally passed together with event</param>
        public PropertyChangeCancelEventArgs(string propertyName, object originalObject)
        {
            // OriginalObject stays null unless this constructor is used.
            this.PropertyName = propertyName;
            this.OriginalObject = originalObject;
        }
    }
}
