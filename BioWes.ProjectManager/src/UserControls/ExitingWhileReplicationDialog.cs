using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace BioWes.ProjectManager.UserControls
{
	/// <summary>
	/// Asks whether to exit while a transfer with the central storage runs: OK exits and cancels
	/// the transfer, Cancel keeps the program running.
	/// </summary>
	internal class ExitingWhileReplicationDialog : OkCancelDialog
	{
		public ExitingWhileReplicationDialog()
			: base(Resources.Messages.ProjectManagerGuiModule_Title, 360, 110)
		{
			okButton.Text = Resources.Messages.ExitingWhileReplicationDialog_Exit;
			AddEntry(new LabelControl
			{
				Dock = DockStyle.Fill, Padding = new Padding(12), AutoSize = false,
				Text = Resources.Messages.ExitingWhileReplicationDialog_Question,
			});
		}
	}
}
