using System.Collections.Generic;
using BioWes.DataLayer.Client;

namespace BioWes.ProjectManager.UserControls
{
	/// <summary>
	/// Lets the user mark the one of the central storage's protocols that is to be downloaded.
	/// </summary>
	internal class DownloadProtocolsDialog : OkCancelDialog
	{
		private readonly ItemList<Protocol> protocolList = new ItemList<Protocol> { Name = "protocolList" };

		public DownloadProtocolsDialog(List<Protocol> protocols)
			: base(Resources.Messages.DownloadProtocolCommand_Title, 480, 320)
		{
			AddEntry(protocolList);
			protocolList.AddColumn("Name", p => p.Name).AddColumn("Template", p => p.ProtocolTemplate.Name).AddColumn("Author", p => p.CreateAuthor?.Name);
			protocolList.SetItems(protocols);
		}

		/// <summary>
		/// The marked protocol, or null; a field, so it can be read from any thread.
		/// </summary>
		public Protocol MarkedProtocol
		{
			get { return protocolList.Marked; }
		}
	}
}
