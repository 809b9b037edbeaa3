/*
 * Logon view model that, when the base leaves PasswordChar as '\0', takes the character a
 * temporary TextBox reports with UseSystemPasswordChar, then disposes that TextBox.
 */
namespace draraLix.ApplicationFramework4.Face.Dx
{
    using System.Windows.Forms;

    public class DxLogonFormViewModel
        : LogonFormViewModel
    {
        public DxLogonFormViewModel(IAppFramework framework)
            : base(framework)
        {
            if (this.PasswordChar == '\0')
            {
                var textBox = new TextBox();
                textBox.UseSystemPasswordChar = true;
                this.PasswordChar = textBox.PasswordChar;
                textBox.Dispose();
            }
        }
    }
}
