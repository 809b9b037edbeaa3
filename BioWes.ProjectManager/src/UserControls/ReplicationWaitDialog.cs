/*
 * Wait form with a marquee progress bar and a Cancel button; clicking Cancel raises the Canceled
 * event through OnCanceled so the owner can stop its work. The form stays on top, and because the
 * button's DialogResult is Cancel, a form opened with ShowDialog also closes on that click.
 */
using System;
using System.ComponentModel;
using DevExpress.XtraEditors;

namespace BioWes.ProjectManager.UserControls
{
	public class ReplicationWaitDialog : XtraForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		private MarqueeProgressBarControl marqueeProgressBarControl1;
		private SimpleButton cancelButton;

		public event EventHandler Canceled;

		protected virtual void OnCanceled()
		{
			if (Canceled != null) 
				Canceled(this, EventArgs.Empty);
		}


		public ReplicationWaitDialog()
		{
			//
			// Required designer code
			//
			InitializeComponent();
		}


		private void cancelButton_Click(object sender, EventArgs e)
		{
			OnCanceled();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReplicationWaitDialog));
			this.marqueeProgressBarControl1 = new DevExpress.XtraEditors.MarqueeProgressBarControl();
			this.cancelButton = new DevExpress.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.marqueeProgressBarControl1.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// marqueeProgressBarControl1
			// 
			resources.ApplyResources(this.marqueeProgressBarControl1, "marqueeProgressBarControl1");
			this.marqueeProgressBarControl1.Name = "marqueeProgressBarControl1";
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// ReplicationWaitDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.marqueeProgressBarControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ReplicationWaitDialog";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.marqueeProgressBarControl1.Properties)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
