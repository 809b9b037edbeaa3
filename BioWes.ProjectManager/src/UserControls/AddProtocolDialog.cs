using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BioWes.DataLayer.Client;
using DevExpress.XtraEditors;

namespace BioWes.ProjectManager.UserControls
{
	/// <summary>
	/// Asks for what a new protocol is made from: one of the completed templates of the storage,
	/// its name, and the protocols of the storage it takes its sources from (none, one or more).
	/// </summary>
	internal class AddProtocolDialog : OkCancelDialog
	{
		private readonly ItemList<ProtocolTemplate> templateList = new ItemList<ProtocolTemplate> { Name = "templateList" };
		private readonly TextEdit nameTextEdit;
		private readonly CheckedListBox sourceProtocolsList = new CheckedListBox { Name = "sourceProtocolsList", Dock = DockStyle.Fill, CheckOnClick = true };

		public AddProtocolDialog(ProtocolStorage protocolStorage)
			: base(Resources.Messages.AddProtocolCommand_Title, 480, 420)
		{
			GroupBox sources = new GroupBox { Text = Resources.Messages.AddProtocolDialog_SourceProtocols, Dock = DockStyle.Bottom, Height = 130 };
			sources.Controls.Add(sourceProtocolsList);
			AddEntry(sources);
			nameTextEdit = AddTextEntry(Resources.Messages.Dialog_Name);
			GroupBox templates = new GroupBox { Text = Resources.Messages.AddProtocolDialog_Template, Dock = DockStyle.Fill };
			templates.Controls.Add(templateList);
			AddEntry(templates);

			templateList.AddColumn(Resources.Messages.AddProtocolDialog_NameColumn, t => t.Name).AddColumn(Resources.Messages.AddProtocolDialog_GroupColumn, t => t.Group?.Name);
			templateList.SetItems(protocolStorage.ProtocolTemplates.Where(t => t.IsCompleted));
			foreach (Protocol protocol in protocolStorage.Protocols)
			{
				sourceProtocolsList.Items.Add(new ProtocolItem(protocol));
			}
		}

		public ProtocolTemplate SelectedTemplate
		{
			get { return templateList.Marked; }
		}

		public string ProtocolName
		{
			get { return nameTextEdit.Text; }
		}

		public List<Protocol> SourceProtocols
		{
			get { return sourceProtocolsList.CheckedItems.Cast<ProtocolItem>().Select(item => item.Protocol).ToList(); }
		}

		/// <summary>
		/// A protocol shown by its name.
		/// </summary>
		private class ProtocolItem
		{
			public readonly Protocol Protocol;

			public ProtocolItem(Protocol protocol)
			{
				Protocol = protocol;
			}

			public override string ToString()
			{
				return Protocol.Name;
			}
		}
	}
}
