using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace BioWes.ProjectManager.UserControls
{
	/// <summary>
	/// A modal dialog with OK and Cancel at the bottom; the dialogs of the module put their
	/// entries above them.
	/// </summary>
	internal class OkCancelDialog : XtraForm
	{
		protected readonly SimpleButton okButton = new SimpleButton { Name = "okButton", Text = Resources.Messages.Dialog_Ok, DialogResult = DialogResult.OK };
		protected readonly SimpleButton cancelButton = new SimpleButton { Name = "cancelButton", Text = Resources.Messages.Dialog_Cancel, DialogResult = DialogResult.Cancel };
		private Control _firstEntry;

		protected OkCancelDialog(string title, int width, int height)
		{
			Text = title;
			ClientSize = new Size(width, height);
			StartPosition = FormStartPosition.CenterScreen;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			// Anchored controls keep their distance to the panel's edges, so each panel starts as wide
			// as the dialog.
			PanelControl buttons = new PanelControl { Dock = DockStyle.Bottom, Width = width, Height = 40 };
			okButton.SetBounds(width - 168, 8, 75, 23);
			cancelButton.SetBounds(width - 87, 8, 75, 23);
			okButton.Anchor = cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			buttons.Controls.Add(okButton);
			buttons.Controls.Add(cancelButton);
			Controls.Add(buttons);
			AcceptButton = okButton;
			CancelButton = cancelButton;
		}

		/// <summary>
		/// Adds an entry in the room that the entries added before leave it, at the edge it is
		/// docked to; so the entry docked to fill is added last.
		/// </summary>
		protected void AddEntry(Control control)
		{
			Controls.Add(control);
			control.BringToFront();
		}

		/// <summary>
		/// A labelled text box docked to the top.
		/// </summary>
		protected TextEdit AddTextEntry(string label)
		{
			Panel panel = new Panel { Dock = DockStyle.Top, Width = ClientSize.Width, Height = 34 };
			TextEdit textEdit = new TextEdit { Name = "nameTextEdit", Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
			textEdit.SetBounds(90, 8, ClientSize.Width - 102, 20);
			panel.Controls.Add(new LabelControl { Text = label, Location = new Point(12, 11) });
			panel.Controls.Add(textEdit);
			AddEntry(panel);
			_firstEntry = _firstEntry ?? textEdit;
			return textEdit;
		}

		protected override void OnShown(System.EventArgs e)
		{
			base.OnShown(e);
			if (_firstEntry != null)
			{
				_firstEntry.Focus();
			}
		}
	}
}
