using System;
using System.Collections.Generic;
using BioWes.DataLayer.Client;
using BioWes.ProjectManager.Resources;
using draraLix.ApplicationFramework4;

namespace BioWes.ProjectManager.UserControls
{
	/// <summary>
	/// The protocols of the storage that the user may read.
	/// </summary>
	internal class ProtocolsWindow : StorageListWindow<Protocol>
	{
		public ProtocolsWindow(ProjectManagerGuiModule module, IAppFramework appFramework)
			: base(module, appFramework, Messages.ShowProtocolsCommand_Title)
		{
			List.AddColumn("Name", p => p.Name).AddColumn("Template", p => p.ProtocolTemplate.Name)
				.AddColumn("Author", p => p.CreateAuthor?.Name).AddColumn("Created", p => p.CreationTime)
				.AddColumn("Completed", p => p.IsCompleted).AddColumn("Public", p => p.IsPublic);
			ReloadData();
		}

		public event EventHandler<ProtocolEventArgs> ProtocolSelected;

		public Protocol MarkedProtocol
		{
			get { return List.Marked; }
		}

		protected override IEnumerable<Protocol> GetItems(ProtocolStorage storage)
		{
			return storage.Protocols;
		}

		protected override void OnPicked(Protocol item)
		{
			if (ProtocolSelected != null)
			{
				ProtocolSelected(this, new ProtocolEventArgs(item));
			}
		}
	}
}
