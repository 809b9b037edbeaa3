using System;

namespace BioWes.DataLayer.Client
{
	/// <summary>
	/// Represent a event containing a protocol
	/// </summary>
	public class ProtocolTemplateEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the protocol template.
		/// </summary>
		/// <value>The protocol template.</value>
		public ProtocolTemplate ProtocolTemplate { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ProtocolTemplateEventArgs"/> class.
		/// </summary>
		/// <param name="protocolTemplate">The protocol template.</param>
		public ProtocolTemplateEventArgs(ProtocolTemplate protocolTemplate)
		{
			// The template is stored as given, with no null check, and cannot be replaced
			// afterwards because the setter is private.
			ProtocolTemplate = protocolTemplate;
		}
	}
}
