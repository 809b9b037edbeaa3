namespace draraLix.ApplicationFramework4.Face.Dx
{
    partial class ChangePasswordForm
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangePasswordForm));
            this.confirmButton = new DevExpress.XtraEditors.SimpleButton();
            this.cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.oldPasswordTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.marqueeProgressBar = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.resultLabel = new DevExpress.XtraEditors.LabelControl();
            this.newPasswordTextEdit1 = new DevExpress.XtraEditors.TextEdit();
            this.newPasswordTextEdit2 = new DevExpress.XtraEditors.TextEdit();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.oldPasswordTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.marqueeProgressBar.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.newPasswordTextEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.newPasswordTextEdit2.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // confirmButton
            // 
            resources.ApplyResources(this.confirmButton, "confirmButton");
            this.confirmButton.Name = "confirmButton";
            this.confirmButton.Click += new System.EventHandler(this.ConfirmButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            // 
            // oldPasswordTextEdit
            // 
            resources.ApplyResources(this.oldPasswordTextEdit, "oldPasswordTextEdit");
            this.oldPasswordTextEdit.Name = "oldPasswordTextEdit";
            this.oldPasswordTextEdit.Properties.AccessibleDescription = resources.GetString("oldPasswordTextEdit.Properties.AccessibleDescription");
            this.oldPasswordTextEdit.Properties.AccessibleName = resources.GetString("oldPasswordTextEdit.Properties.AccessibleName");
            this.oldPasswordTextEdit.Properties.AutoHeight = ((bool)(resources.GetObject("oldPasswordTextEdit.Properties.AutoHeight")));
            this.oldPasswordTextEdit.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("oldPasswordTextEdit.Properties.Mask.AutoComplete")));
            this.oldPasswordTextEdit.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("oldPasswordTextEdit.Properties.Mask.BeepOnError")));
            this.oldPasswordTextEdit.Properties.Mask.EditMask = resources.GetString("oldPasswordTextEdit.Properties.Mask.EditMask");
            this.oldPasswordTextEdit.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("oldPasswordTextEdit.Properties.Mask.IgnoreMaskBlank")));
            this.oldPasswordTextEdit.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("oldPasswordTextEdit.Properties.Mask.MaskType")));
            this.oldPasswordTextEdit.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("oldPasswordTextEdit.Properties.Mask.PlaceHolder")));
            this.oldPasswordTextEdit.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("oldPasswordTextEdit.Properties.Mask.SaveLiteral")));
            this.oldPasswordTextEdit.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("oldPasswordTextEdit.Properties.Mask.ShowPlaceHolders")));
            this.oldPasswordTextEdit.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("oldPasswordTextEdit.Properties.Mask.UseMaskAsDisplayFormat")));
            this.oldPasswordTextEdit.Properties.NullValuePrompt = resources.GetString("oldPasswordTextEdit.Properties.NullValuePrompt");
            this.oldPasswordTextEdit.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("oldPasswordTextEdit.Properties.NullValuePromptShowForEmptyValue")));
            this.oldPasswordTextEdit.Properties.PasswordChar = '*';
            // 
            // marqueeProgressBar
            // 
            resources.ApplyResources(this.marqueeProgressBar, "marqueeProgressBar");
            this.marqueeProgressBar.Name = "marqueeProgressBar";
            this.marqueeProgressBar.Properties.AccessibleDescription = resources.GetString("marqueeProgressBar.Properties.AccessibleDescription");
            this.marqueeProgressBar.Properties.AccessibleName = resources.GetString("marqueeProgressBar.Properties.AccessibleName");
            this.marqueeProgressBar.Properties.AutoHeight = ((bool)(resources.GetObject("marqueeProgressBar.Properties.AutoHeight")));
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // labelControl1
            // 
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            // 
            // labelControl2
            // 
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Name = "labelControl2";
            // 
            // resultLabel
            // 
            resources.ApplyResources(this.resultLabel, "resultLabel");
            this.resultLabel.Appearance.DisabledImage = ((System.Drawing.Image)(resources.GetObject("resultLabel.Appearance.DisabledImage")));
            this.resultLabel.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("resultLabel.Appearance.ForeColor")));
            this.resultLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("resultLabel.Appearance.GradientMode")));
            this.resultLabel.Appearance.HoverImage = ((System.Drawing.Image)(resources.GetObject("resultLabel.Appearance.HoverImage")));
            this.resultLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("resultLabel.Appearance.Image")));
            this.resultLabel.Appearance.PressedImage = ((System.Drawing.Image)(resources.GetObject("resultLabel.Appearance.PressedImage")));
            this.resultLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.resultLabel.Name = "resultLabel";
            // 
            // newPasswordTextEdit1
            // 
            resources.ApplyResources(this.newPasswordTextEdit1, "newPasswordTextEdit1");
            this.newPasswordTextEdit1.Name = "newPasswordTextEdit1";
            this.newPasswordTextEdit1.Properties.AccessibleDescription = resources.GetString("newPasswordTextEdit1.Properties.AccessibleDescription");
            this.newPasswordTextEdit1.Properties.AccessibleName = resources.GetString("newPasswordTextEdit1.Properties.AccessibleName");
            this.newPasswordTextEdit1.Properties.AutoHeight = ((bool)(resources.GetObject("newPasswordTextEdit1.Properties.AutoHeight")));
            this.newPasswordTextEdit1.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("newPasswordTextEdit1.Properties.Mask.AutoComplete")));
            this.newPasswordTextEdit1.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("newPasswordTextEdit1.Properties.Mask.BeepOnError")));
            this.newPasswordTextEdit1.Properties.Mask.EditMask = resources.GetString("newPasswordTextEdit1.Properties.Mask.EditMask");
            this.newPasswordTextEdit1.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("newPasswordTextEdit1.Properties.Mask.IgnoreMaskBlank")));
            this.newPasswordTextEdit1.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("newPasswordTextEdit1.Properties.Mask.MaskType")));
            this.newPasswordTextEdit1.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("newPasswordTextEdit1.Properties.Mask.PlaceHolder")));
            this.newPasswordTextEdit1.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("newPasswordTextEdit1.Properties.Mask.SaveLiteral")));
            this.newPasswordTextEdit1.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("newPasswordTextEdit1.Properties.Mask.ShowPlaceHolders")));
            this.newPasswordTextEdit1.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("newPasswordTextEdit1.Properties.Mask.UseMaskAsDisplayFormat")));
            this.newPasswordTextEdit1.Properties.NullValuePrompt = resources.GetString("newPasswordTextEdit1.Properties.NullValuePrompt");
            this.newPasswordTextEdit1.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("newPasswordTextEdit1.Properties.NullValuePromptShowForEmptyValue")));
            this.newPasswordTextEdit1.Properties.PasswordChar = '*';
            // 
            // newPasswordTextEdit2
            // 
            resources.ApplyResources(this.newPasswordTextEdit2, "newPasswordTextEdit2");
            this.newPasswordTextEdit2.Name = "newPasswordTextEdit2";
            this.newPasswordTextEdit2.Properties.AccessibleDescription = resources.GetString("newPasswordTextEdit2.Properties.AccessibleDescription");
            this.newPasswordTextEdit2.Properties.AccessibleName = resources.GetString("newPasswordTextEdit2.Properties.AccessibleName");
            this.newPasswordTextEdit2.Properties.AutoHeight = ((bool)(resources.GetObject("newPasswordTextEdit2.Properties.AutoHeight")));
            this.newPasswordTextEdit2.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("newPasswordTextEdit2.Properties.Mask.AutoComplete")));
            this.newPasswordTextEdit2.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("newPasswordTextEdit2.Properties.Mask.BeepOnError")));
            this.newPasswordTextEdit2.Properties.Mask.EditMask = resources.GetString("newPasswordTextEdit2.Properties.Mask.EditMask");
            this.newPasswordTextEdit2.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("newPasswordTextEdit2.Properties.Mask.IgnoreMaskBlank")));
            this.newPasswordTextEdit2.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("newPasswordTextEdit2.Properties.Mask.MaskType")));
            this.newPasswordTextEdit2.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("newPasswordTextEdit2.Properties.Mask.PlaceHolder")));
            this.newPasswordTextEdit2.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("newPasswordTextEdit2.Properties.Mask.SaveLiteral")));
            this.newPasswordTextEdit2.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("newPasswordTextEdit2.Properties.Mask.ShowPlaceHolders")));
            this.newPasswordTextEdit2.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("newPasswordTextEdit2.Properties.Mask.UseMaskAsDisplayFormat")));
            this.newPasswordTextEdit2.Properties.NullValuePrompt = resources.GetString("newPasswordTextEdit2.Properties.NullValuePrompt");
            this.newPasswordTextEdit2.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("newPasswordTextEdit2.Properties.NullValuePromptShowForEmptyValue")));
            this.newPasswordTextEdit2.Properties.PasswordChar = '*';
            // 
            // labelControl3
            // 
            resources.ApplyResources(this.labelControl3, "labelControl3");
            this.labelControl3.Name = "labelControl3";
            // 
            // ChangePasswordForm
            // 
            this.AcceptButton = this.confirmButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.labelControl3);
            this.Controls.Add(this.newPasswordTextEdit2);
            this.Controls.Add(this.newPasswordTextEdit1);
            this.Controls.Add(this.resultLabel);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.marqueeProgressBar);
            this.Controls.Add(this.oldPasswordTextEdit);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.confirmButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangePasswordForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.oldPasswordTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.marqueeProgressBar.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.newPasswordTextEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.newPasswordTextEdit2.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.SimpleButton confirmButton;
        private DevExpress.XtraEditors.SimpleButton cancelButton;
        private DevExpress.XtraEditors.TextEdit oldPasswordTextEdit;
        private DevExpress.XtraEditors.MarqueeProgressBarControl marqueeProgressBar;
        private System.Windows.Forms.PictureBox pictureBox1;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.LabelControl resultLabel;
        private DevExpress.XtraEditors.TextEdit newPasswordTextEdit1;
        private DevExpress.XtraEditors.TextEdit newPasswordTextEdit2;
        private DevExpress.XtraEditors.LabelControl labelControl3;
    }
}
