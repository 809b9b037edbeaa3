namespace BioWes.ProjectManager.UserControls
{
	/// <summary>
	/// Asks for the name of a new protocol template group.
	/// </summary>
	internal class AddProtocolTemplateGroupDialog : OkCancelDialog
	{
		private readonly DevExpress.XtraEditors.TextEdit nameTextEdit;

		public AddProtocolTemplateGroupDialog()
			: base(Resources.Messages.AddProtocolTemplateGroupCommand_Title, 360, 74)
		{
			nameTextEdit = AddTextEntry(Resources.Messages.Dialog_Name);
		}

		public string ProtocolTemplateGroupName
		{
			get { return nameTextEdit.Text; }
		}
	}
}
