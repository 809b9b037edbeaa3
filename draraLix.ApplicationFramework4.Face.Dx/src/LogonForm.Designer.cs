namespace draraLix.ApplicationFramework4.Face.Dx
{
    partial class LogonForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.nameLabel = new DevExpress.XtraEditors.LabelControl();
            this.nameTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.passwordLabel = new DevExpress.XtraEditors.LabelControl();
            this.passwordTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.autoLogonCheckEdit = new DevExpress.XtraEditors.CheckEdit();
            this.errorLabel = new DevExpress.XtraEditors.LabelControl();
            this.marqueeProgressBar = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            this.okButton = new DevExpress.XtraEditors.SimpleButton();
            this.cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.Location = new System.Drawing.Point(12, 15);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Text = "User name:";
            // 
            // nameTextEdit
            // 
            this.nameTextEdit.Location = new System.Drawing.Point(100, 12);
            this.nameTextEdit.Name = "nameTextEdit";
            this.nameTextEdit.Size = new System.Drawing.Size(218, 20);
            this.nameTextEdit.TabIndex = 0;
            // 
            // passwordLabel
            // 
            this.passwordLabel.Location = new System.Drawing.Point(12, 41);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Text = "Password:";
            // 
            // passwordTextEdit
            // 
            this.passwordTextEdit.Location = new System.Drawing.Point(100, 38);
            this.passwordTextEdit.Name = "passwordTextEdit";
            this.passwordTextEdit.Size = new System.Drawing.Size(218, 20);
            this.passwordTextEdit.TabIndex = 1;
            // 
            // autoLogonCheckEdit
            // 
            this.autoLogonCheckEdit.Location = new System.Drawing.Point(98, 64);
            this.autoLogonCheckEdit.Name = "autoLogonCheckEdit";
            this.autoLogonCheckEdit.Properties.Caption = "Log on automatically";
            this.autoLogonCheckEdit.Size = new System.Drawing.Size(220, 19);
            this.autoLogonCheckEdit.TabIndex = 2;
            // 
            // errorLabel
            // 
            this.errorLabel.Appearance.ForeColor = System.Drawing.Color.Red;
            this.errorLabel.Appearance.Options.UseForeColor = true;
            this.errorLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.errorLabel.Location = new System.Drawing.Point(12, 89);
            this.errorLabel.Name = "errorLabel";
            this.errorLabel.Size = new System.Drawing.Size(306, 30);
            // 
            // marqueeProgressBar
            // 
            this.marqueeProgressBar.Location = new System.Drawing.Point(12, 129);
            this.marqueeProgressBar.Name = "marqueeProgressBar";
            this.marqueeProgressBar.Size = new System.Drawing.Size(130, 16);
            this.marqueeProgressBar.Visible = false;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(162, 125);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(243, 125);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            // 
            // LogonForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(330, 160);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.nameTextEdit);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.passwordTextEdit);
            this.Controls.Add(this.autoLogonCheckEdit);
            this.Controls.Add(this.errorLabel);
            this.Controls.Add(this.marqueeProgressBar);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LogonForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Log on";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private DevExpress.XtraEditors.LabelControl nameLabel;
        private DevExpress.XtraEditors.TextEdit nameTextEdit;
        private DevExpress.XtraEditors.LabelControl passwordLabel;
        private DevExpress.XtraEditors.TextEdit passwordTextEdit;
        private DevExpress.XtraEditors.CheckEdit autoLogonCheckEdit;
        private DevExpress.XtraEditors.LabelControl errorLabel;
        private DevExpress.XtraEditors.MarqueeProgressBarControl marqueeProgressBar;
        private DevExpress.XtraEditors.SimpleButton okButton;
        private DevExpress.XtraEditors.SimpleButton cancelButton;
    }
}
