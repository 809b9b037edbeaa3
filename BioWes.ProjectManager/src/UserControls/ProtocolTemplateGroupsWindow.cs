using System;
using System.Collections.Generic;
using BioWes.DataLayer.Client;
using BioWes.ProjectManager.Resources;
using draraLix.ApplicationFramework4;

namespace BioWes.ProjectManager.UserControls
{
	/// <summary>
	/// The protocol template groups of the storage.
	/// </summary>
	internal class ProtocolTemplateGroupsWindow : StorageListWindow<ProtocolTemplateGroup>
	{
		public ProtocolTemplateGroupsWindow(ProjectManagerGuiModule module, IAppFramework appFramework)
			: base(module, appFramework, Messages.ShowProtocolTemplateGroupsCommand_Title)
		{
			List.AddColumn("Name", g => g.Name).AddColumn("Description", g => g.Description)
				.AddColumn("Parent group", g => g.ParentGroup?.Name);
			ReloadData();
		}

		public event EventHandler<ProtocolTemplateGroupEventArgs> ProtocolTemplateGroupSelected;

		public ProtocolTemplateGroup MarkedProtocolTemplateGroup
		{
			get { return List.Marked; }
		}

		protected override IEnumerable<ProtocolTemplateGroup> GetItems(ProtocolStorage storage)
		{
			return storage.ProtocolTemplateGroups;
		}

		protected override void OnPicked(ProtocolTemplateGroup item)
		{
			if (ProtocolTemplateGroupSelected != null)
			{
				ProtocolTemplateGroupSelected(this, new ProtocolTemplateGroupEventArgs(item));
			}
		}
	}
}
