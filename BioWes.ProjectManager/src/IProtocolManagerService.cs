/*
 * Declares a service that raises events when protocols, protocol templates or template groups are
 * selected or created, and exposes the current protocol and template; there is no property for a
 * selected group.
 */
using System;
using BioWes.DataLayer.Client;

namespace BioWes.ProjectManager
{
	public interface IProtocolManagerService
	{
		event EventHandler<ProtocolEventArgs> ProtocolSelected;

		event EventHandler<ProtocolEventArgs> ProtocolCreated;

		event EventHandler<ProtocolTemplateEventArgs> ProtocolTemplateSelected;

		event EventHandler<ProtocolTemplateEventArgs> ProtocolTemplateCreated;

		event EventHandler<ProtocolTemplateGroupEventArgs> ProtocolTemplateGroupSelected;

		event EventHandler<ProtocolTemplateGroupEventArgs> ProtocolTemplateGroupCreated;

		Protocol SelectedProtocol { get; }

		ProtocolTemplate SelectedProtocolTemplate { get; }
	}
}
