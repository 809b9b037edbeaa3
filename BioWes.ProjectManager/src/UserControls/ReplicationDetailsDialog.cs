/*
 * Small fixed-size form with two optional checkboxes and OK and Cancel buttons. The caller builds
 * it with the four-argument constructor to show or hide each checkbox and give it text, shows it,
 * then reads MakePublic and TransferFiles. OK and Cancel set the DialogResult and serve as the
 * form's Enter and Escape buttons.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using draraLix.ApplicationFramework4;

namespace BioWes.ProjectManager.UserControls
{
	public class ReplicationDetailsDialog : XtraForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		private SimpleButton okButton;
		private SimpleButton cancelButton;
		private CheckEdit makePublicCheckEdit;
		private CheckEdit transferFilesCheckEdit;

		/// <summary>
		/// A hidden checkbox still reports its Checked state, so this returns its unchanged value
		/// when the box is not shown.
		/// </summary>
		public bool MakePublic
		{
			get { return makePublicCheckEdit.Checked; }
		}

		public bool TransferFiles
		{
			get { return transferFilesCheckEdit.Checked; }
		}


		public ReplicationDetailsDialog()
		{
			// Required designer code
			InitializeComponent();
		}

		/// <summary>
		/// When a box is hidden its text argument is ignored.
		/// </summary>
		public ReplicationDetailsDialog(bool showMakePublicCheckEdit, string makePublicText, bool showTransferFilesCheckEdit,
			string transferFilesText) : this()
		{
			if (showMakePublicCheckEdit)
			{
				makePublicCheckEdit.Visible = true;
				makePublicCheckEdit.Text = makePublicText;
			}
			else
				makePublicCheckEdit.Visible = false;

			if (showTransferFilesCheckEdit)
			{
				transferFilesCheckEdit.Visible = true;
				transferFilesCheckEdit.Text = transferFilesText;
			}
			else
				transferFilesCheckEdit.Visible = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReplicationDetailsDialog));
			this.okButton = new DevExpress.XtraEditors.SimpleButton();
			this.cancelButton = new DevExpress.XtraEditors.SimpleButton();
			this.makePublicCheckEdit = new DevExpress.XtraEditors.CheckEdit();
			this.transferFilesCheckEdit = new DevExpress.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.makePublicCheckEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.transferFilesCheckEdit.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			// 
			// makePublicCheckEdit
			// 
			resources.ApplyResources(this.makePublicCheckEdit, "makePublicCheckEdit");
			this.makePublicCheckEdit.Name = "makePublicCheckEdit";
			this.makePublicCheckEdit.Properties.Caption = resources.GetString("checkEdit1.Properties.Caption");
			// 
			// transferFilesCheckEdit
			// 
			resources.ApplyResources(this.transferFilesCheckEdit, "transferFilesCheckEdit");
			this.transferFilesCheckEdit.Name = "transferFilesCheckEdit";
			this.transferFilesCheckEdit.Properties.Caption = resources.GetString("checkEdit2.Properties.Caption");
			// 
			// ReplicationDetailsDialog
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.transferFilesCheckEdit);
			this.Controls.Add(this.makePublicCheckEdit);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ReplicationDetailsDialog";
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.makePublicCheckEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.transferFilesCheckEdit.Properties)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
