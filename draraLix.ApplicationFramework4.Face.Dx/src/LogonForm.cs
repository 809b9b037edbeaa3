using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    /// <summary>
    /// The logon dialog over a <see cref="LogonFormViewModel"/>: user name, password and the
    /// automatic logon choice are bound to the view model. OK starts the logon; the dialog closes
    /// with OK once the logon has succeeded and shows the error otherwise. Cancel cancels.
    /// </summary>
    public partial class LogonForm : XtraForm
    {
        private LogonFormViewModel _viewModel;

        public LogonForm(LogonFormViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();

            if (viewModel.Caption != null)
                Text = viewModel.Caption;

            // The default user of the configuration fills what the view model leaves empty; the
            // name is fixed when the user may not choose another one.
            DefaultUser defaultUser = viewModel.LogonOption.DefaultUser;
            if (defaultUser != null && string.IsNullOrEmpty(viewModel.Name))
            {
                viewModel.Name = defaultUser.Name;
                if (string.IsNullOrEmpty(viewModel.Password))
                    viewModel.Password = defaultUser.Password;
            }
            nameTextEdit.Properties.ReadOnly = !viewModel.LogonOption.AllowUserSelection;
            passwordTextEdit.Properties.PasswordChar = viewModel.PasswordChar;
            autoLogonCheckEdit.Visible = viewModel.AllowAutoLogon;

            nameTextEdit.DataBindings.Add("EditValue", viewModel, "Name", false, DataSourceUpdateMode.OnPropertyChanged);
            passwordTextEdit.DataBindings.Add("EditValue", viewModel, "Password", false, DataSourceUpdateMode.OnPropertyChanged);
            autoLogonCheckEdit.DataBindings.Add("EditValue", viewModel, "AutoLogonDesired", false, DataSourceUpdateMode.OnPropertyChanged);

            ShowError(viewModel.InitialErrorMessage);

            viewModel.LogonFinished += ViewModel_LogonFinished;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ShowError(string message)
        {
            errorLabel.Text = message;
            errorLabel.Visible = !string.IsNullOrEmpty(message);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (string.IsNullOrEmpty(nameTextEdit.Text))
                nameTextEdit.Focus();
            else
                passwordTextEdit.Focus();
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            ShowError(null);
            try
            {
                _viewModel.Logon();
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        // The view model reports from the thread that finished the logon.
        private void ViewModel_LogonFinished(object sender, LogonEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler<LogonEventArgs>(ViewModel_LogonFinished), sender, e);
                return;
            }

            if (e.LogonResult == LogonResult.Success)
            {
                DialogResult = DialogResult.OK;
            }
            else if (e.LogonResult == LogonResult.Cancelled)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                ShowError(e.ErrorMessage);
                passwordTextEdit.Focus();
                passwordTextEdit.SelectAll();
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "LogonInProgress")
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new PropertyChangedEventHandler(ViewModel_PropertyChanged), sender, e);
                return;
            }

            marqueeProgressBar.Visible = _viewModel.LogonInProgress;
            okButton.Enabled = !_viewModel.LogonInProgress;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
                _viewModel.CancelLogon();
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _viewModel.LogonFinished -= ViewModel_LogonFinished;
            _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            base.OnFormClosed(e);
        }
    }
}
