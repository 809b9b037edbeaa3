using System;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// EventArgs that signalized, when an Value(Feature) is removed or added and can be canceled.
    /// </summary>
    public class ValueTemplateCancelEventArgs : ValueTemplateEventArgs
    {
        /// <summary>
        /// Handlers set this to true to stop the add or remove. The collection then leaves its list
        /// unchanged.
        /// </summary>
        public bool Cancel { get; set; }

        public ValueTemplateCancelEventArgs(ValueTemplate valueTemplate)
            : base(valueTemplate)
        {
        }
    }
}
