using System;
using System.Collections.Generic;
using BioWes.DataLayer.Client;
using BioWes.ProjectManager.Resources;
using draraLix.ApplicationFramework4;

namespace BioWes.ProjectManager.UserControls
{
	/// <summary>
	/// The protocol templates of the storage that the user may read.
	/// </summary>
	internal class ProtocolTemplatesWindow : StorageListWindow<ProtocolTemplate>
	{
		public ProtocolTemplatesWindow(ProjectManagerGuiModule module, IAppFramework appFramework)
			: base(module, appFramework, Messages.ShowProtocolTemplatesCommand_Title)
		{
			List.AddColumn("Name", t => t.Name).AddColumn("Group", t => t.Group?.Name)
				.AddColumn("Author", t => t.CreateAuthor?.Name).AddColumn("Completed", t => t.IsCompleted)
				.AddColumn("Replicated", t => t.IsReplicated).AddColumn("Public", t => t.IsPublic);
			ReloadData();
		}

		public event EventHandler<ProtocolTemplateEventArgs> ProtocolTemplateSelected;

		public ProtocolTemplate MarkedProtocolTemplate
		{
			get { return List.Marked; }
		}

		protected override IEnumerable<ProtocolTemplate> GetItems(ProtocolStorage storage)
		{
			return storage.ProtocolTemplates;
		}

		protected override void OnPicked(ProtocolTemplate item)
		{
			if (ProtocolTemplateSelected != null)
			{
				ProtocolTemplateSelected(this, new ProtocolTemplateEventArgs(item));
			}
		}
	}
}
