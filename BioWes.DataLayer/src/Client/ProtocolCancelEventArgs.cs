using BioWes.DataLayer.Client;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Passed to handlers before an entry is added or removed. Any handler that sets Cancel to true
    /// stops the change.
    /// </summary>
    public class ProtocolCancelEventArgs : ProtocolEventArgs
    {
        /// <summary>
        ///     Gets or Sets a Flag indicating whether the Event Handling is to be cancelled or not.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Cancel starts as false, so the change goes ahead unless a handler sets it.
        /// </summary>
        public ProtocolCancelEventArgs(Protocol protocol)
            : base(protocol)
        {
        }
    }
}
