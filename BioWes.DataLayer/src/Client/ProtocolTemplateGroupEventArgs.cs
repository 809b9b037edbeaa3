using System;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Obsahuje souhrn informací o událostech ProtocolTemplateGroup.
    /// </summary>
    public class ProtocolTemplateGroupEventArgs : EventArgs
    {
        /// <summary>
        /// Skupina šablon protokolů spojená s událostí.
        /// </summary>
        public ProtocolTemplateGroup ProtocolTemplateGroup { get; private set; }

        /// <summary>
        /// Vytvoří novou instanci třídy.
        /// </summary>
        /// <param name="protocolTemplateGroup">Skupina šablon protokolů spojená s událostí.</param>
        public ProtocolTemplateGroupEventArgs(ProtocolTemplateGroup protocolTemplateGroup)
        {
            // Set once here; the private setter keeps it fixed for the event's lifetime.
            ProtocolTemplateGroup = protocolTemplateGroup;
        }
    }
}
