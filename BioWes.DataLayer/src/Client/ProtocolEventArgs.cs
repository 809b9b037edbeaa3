using System;
using BioWes.DataLayer.Client;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Carries the protocol that a collection event refers to; ProtocolCollection raises it after
    /// an entry has been added or removed.
    /// </summary>
    public class ProtocolEventArgs : EventArgs
    {
        /// <summary>
        ///     The <see cref="Protocol" /> instance referring to the event.
        /// </summary>
        public Protocol Protocol { get; protected set; }

        /// <summary>
        /// The protocol is stored as given, so handlers may receive null if the collection was
        /// passed a null entry.
        /// </summary>
        public ProtocolEventArgs(Protocol protocol)
        {
            Protocol = protocol;
        }
    }
}
