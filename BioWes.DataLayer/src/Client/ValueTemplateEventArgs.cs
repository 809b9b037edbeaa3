using System;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// EventArgs signalized, when an Value(Feature) is removed or added.
    /// </summary>
    public class ValueTemplateEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the added/removed Value.
        /// </summary>
        public ValueTemplate ValueTemplate { get; protected set; }

        /// <summary>
        /// Creates new ValueTemplateEventArgs.
        /// </summary>
        /// <param name="valueTemplate">The added/removed ValueTemplate</param>
        public ValueTemplateEventArgs(ValueTemplate valueTemplate)
        {
            // The template may be one that was just added or one that was just removed.
            ValueTemplate = valueTemplate;
        }
    }
}
