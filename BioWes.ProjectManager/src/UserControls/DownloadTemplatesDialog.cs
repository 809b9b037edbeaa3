using System.Collections.Generic;
using BioWes.DataLayer.Client;

namespace BioWes.ProjectManager.UserControls
{
	/// <summary>
	/// Lets the user mark the one of the central storage's templates that is to be downloaded.
	/// </summary>
	internal class DownloadTemplatesDialog : OkCancelDialog
	{
		private readonly ItemList<ProtocolTemplate> templateList = new ItemList<ProtocolTemplate> { Name = "templateList" };

		public DownloadTemplatesDialog(List<ProtocolTemplate> protocolTemplates)
			: base(Resources.Messages.DownloadProtocolTemplateCommand_Title, 480, 320)
		{
			AddEntry(templateList);
			templateList.AddColumn("Name", t => t.Name).AddColumn("Author", t => t.CreateAuthor?.Name).AddColumn("Public", t => t.IsPublic);
			templateList.SetItems(protocolTemplates);
		}

		/// <summary>
		/// The marked template, or null; a field, so it can be read from any thread.
		/// </summary>
		public ProtocolTemplate MarkedProtocolTemplate
		{
			get { return templateList.Marked; }
		}
	}
}
