namespace BioWes.ProjectManager.UserControls
{
	/// <summary>
	/// Asks for the name of a new protocol template.
	/// </summary>
	internal class AddProtocolTemplateDialog : OkCancelDialog
	{
		private readonly DevExpress.XtraEditors.TextEdit nameTextEdit;

		public AddProtocolTemplateDialog()
			: base(Resources.Messages.AddProtocolTemplateCommand_Title, 360, 74)
		{
			nameTextEdit = AddTextEntry(Resources.Messages.Dialog_Name);
		}

		public string ProtocolTemplateName
		{
			get { return nameTextEdit.Text; }
		}
	}
}
