/*
 * Collects the old password and the new one twice, then asks the PatriotIdentity given to the
 * constructor to change its password. The confirm handler checks that both new entries are
 * non-empty and equal before calling SaveNewPassword. Every failure message, including the text of
 * any exception from ChangePassword, goes to resultLabel, and focus returns to the old password
 * field. On success DialogResult becomes OK and the form closes. All three editors mask input with
 * the platform's own password character, which is looked up once and cached.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using draraLix.ApplicationFramework4.Patriot;
using draraLix.ApplicationFramework4.Face.Dx.Resources;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    public partial class ChangePasswordForm : DevExpress.XtraEditors.XtraForm
    {
        IAppFramework _appFramework;
        PatriotIdentity _user;
		/// <summary>
		/// Cached for all instances; zero means it has not been looked up yet.
		/// </summary>
		static Char _systemPasswordChar;

		/// <summary>
		/// Enthält den System-Passwort-Char.
		/// </summary>
		static Char SystemPasswordChar
		{
			get
			{
				// Ist noch nicht ermittelt worden?
				if (_systemPasswordChar == 0)
				{
					// Temporäre Textbox anlegen.
					TextBox textBox = new TextBox();
					// With UseSystemPasswordChar set, the TextBox reports the platform's mask
					// character through PasswordChar; the box exists only to read that value and
					// is disposed at once.
					textBox.UseSystemPasswordChar = true;

					// Char ermitteln.
					_systemPasswordChar = textBox.PasswordChar;
					textBox.Dispose();
				}

				return _systemPasswordChar;
			}
		}

        public ChangePasswordForm(IAppFramework appFramework, PatriotIdentity user)
        {
            _appFramework = appFramework;
            _user = user;
            InitializeComponent();

			// Must follow InitializeComponent, because InitializeComponent sets '*' on these
			// editors and this overwrites it.
			this.oldPasswordTextEdit.Properties.PasswordChar = SystemPasswordChar;
			this.newPasswordTextEdit1.Properties.PasswordChar = SystemPasswordChar;
			this.newPasswordTextEdit2.Properties.PasswordChar = SystemPasswordChar;


            this.oldPasswordTextEdit.GotFocus += new EventHandler(OldPasswordTextEdit_GotFocus);
            this.newPasswordTextEdit1.GotFocus += new EventHandler(NewPasswordTextEdit1_GotFocus);
            this.newPasswordTextEdit2.GotFocus += new EventHandler(NewPasswordTextEdit2_GotFocus);
            // Stays hidden until ShowMessage first writes into it.
            this.resultLabel.Visible = false;
        }

        private void ConfirmButton_Click(object sender, EventArgs e)
        {
            // Runs before the equality test, since two empty entries would otherwise count as
            // matching; the old password field is not checked here.
            if (this.newPasswordTextEdit1.Text.Length == 0 || this.newPasswordTextEdit2.Text.Length == 0)
            {
                ShowMessage(draraLix.ApplicationFramework4.Face.Dx.Resources.Messages.ChangePasswordForm_NewPasswordTooShort);
                return;
            }
            if (this.newPasswordTextEdit1.Text == this.newPasswordTextEdit2.Text)
            {
                // On failure the form stays open, and SaveNewPassword has already shown the
                // reason.
                bool success = SaveNewPassword(this.oldPasswordTextEdit.Text, this.newPasswordTextEdit1.Text);
                if (success)
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
            else
            {
                ShowMessage(draraLix.ApplicationFramework4.Face.Dx.Resources.Messages.ChangePasswordForm_TwoPasswordsDiffer);
                
            }

        }

        private void NewPasswordTextEdit2_GotFocus(object sender, EventArgs e)
        {
            newPasswordTextEdit2.SelectAll();
        }

        private void NewPasswordTextEdit1_GotFocus(object sender, EventArgs e)
        {
            newPasswordTextEdit1.SelectAll();
        }

        private void OldPasswordTextEdit_GotFocus(object sender, EventArgs e)
        {
            oldPasswordTextEdit.SelectAll();
        }

        private void ShowMessage(string message)
        {

            resultLabel.Text = message;
            resultLabel.Visible = true;
            // Moving focus raises the old field's GotFocus handler, which selects its text so it
            // can be retyped.
            oldPasswordTextEdit.Focus();
        }

        /// <summary>
        /// Any exception from ChangePassword becomes a false result with its message shown, so true
        /// means ChangePassword returned normally.
        /// </summary>
        private bool SaveNewPassword(string oldPassword, string newPassword)
        {
            try
            {
                _user.ChangePassword(oldPassword, newPassword);
                return true;
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message);
                
                return false;
            }
        }
    }
}
