using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using draraLix.Resources;

namespace draraLix.ExceptionHandling
{
    /// <summary>
    /// The crash dialog of <see cref="ExceptionManager"/>: asks whether to collect and send the
    /// crash data, runs <see cref="ExceptionManager.ProcessCrashData"/> showing its progress, and
    /// can cancel it. Closes with OK once the processing has ended.
    /// </summary>
    internal sealed class CrashReportForm : Form
    {
        private readonly ExceptionManager _manager;
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private readonly Button _collectButton = new Button();
        private readonly Button _exitButton = new Button();
        private readonly ProgressBar _progressBar = new ProgressBar();
        private readonly Label _statusLabel = new Label();
        private bool _collecting;

        public CrashReportForm(ExceptionManager manager, string applicationName, IList<string> logFiles)
        {
            _manager = manager;

            Text = string.Format(Messages.ExceptionManager_Title, applicationName);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = true;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(10);

            Label mainInstruction = new Label();
            mainInstruction.AutoSize = true;
            mainInstruction.MaximumSize = new Size(440, 0);
            mainInstruction.Font = new Font(Font.FontFamily, Font.Size * 1.25f, FontStyle.Bold);
            mainInstruction.Text = string.Format(Messages.ExceptionManager_MainInstruction, applicationName);

            // With a log file the user learns where a copy of the error went, to send it by hand.
            Label instructions = new Label();
            instructions.AutoSize = true;
            instructions.MaximumSize = new Size(440, 0);
            instructions.Margin = new Padding(3, 10, 3, 10);
            instructions.Text = logFiles.Count > 0
                ? string.Format(Messages.ExceptionManager_DataCollectionInstructionsFallback, logFiles[0],
                    Messages.ExceptionManager_CollectButtonText, Messages.ExceptionManager_ExitButtonText)
                : string.Format(Messages.ExceptionManager_DataCollectionInstructions,
                    Messages.ExceptionManager_CollectButtonText, Messages.ExceptionManager_ExitButtonText);

            _progressBar.Width = 440;
            _progressBar.Visible = false;
            _statusLabel.AutoSize = true;
            _statusLabel.Visible = false;

            _collectButton.AutoSize = true;
            _collectButton.Text = Messages.ExceptionManager_CollectButtonText;
            _collectButton.Click += CollectButton_Click;
            _exitButton.AutoSize = true;
            _exitButton.Text = Messages.ExceptionManager_ExitButtonText;
            _exitButton.Click += ExitButton_Click;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Anchor = AnchorStyles.Right;
            buttons.AutoSize = true;
            buttons.Controls.Add(_exitButton);
            buttons.Controls.Add(_collectButton);

            // One column that grows with its rows, so the buttons stay inside the form.
            TableLayoutPanel panel = new TableLayoutPanel();
            panel.ColumnCount = 1;
            panel.AutoSize = true;
            panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel.Controls.AddRange(new Control[] { mainInstruction, instructions, _progressBar, _statusLabel, buttons });
            Controls.Add(panel);

            AcceptButton = _collectButton;
        }

        /// <summary>
        /// Gets where the crash data went (see <see cref="ExceptionManager.ProcessCrashData"/>).
        /// </summary>
        public string Result { get; private set; }

        /// <summary>
        /// Gets the error that stopped the processing; <see cref="OperationCanceledException"/> when cancelled.
        /// </summary>
        public Exception Failure { get; private set; }

        private void CollectButton_Click(object sender, EventArgs e)
        {
            _collecting = true;
            _collectButton.Enabled = false;
            _exitButton.Text = Messages.ExceptionManager_CollectException;
            _progressBar.Visible = true;
            _statusLabel.Visible = true;
            _statusLabel.Text = Messages.ExceptionManager_ProgressCollecting;

            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            Task.Factory.StartNew(() =>
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture;
                return _manager.ProcessCrashData(_cancellation.Token, Processor_Progress);
            }).ContinueWith(t => BeginInvoke((Action)(() => Finish(t))));
        }

        private void Processor_Progress(object sender, CrashDataCollectionProgressEventArgs e)
        {
            BeginInvoke((Action)(() =>
            {
                if (e.PercentDone >= 0)
                    _progressBar.Value = System.Math.Min(100, e.PercentDone);
                if (e.Operation != null && !_cancellation.IsCancellationRequested)
                    _statusLabel.Text = e.Operation;
            }));
        }

        private void Finish(Task<string> task)
        {
            _collecting = false;
            if (task.IsFaulted)
                Failure = task.Exception.InnerException;
            else
                Result = task.Result;
            DialogResult = DialogResult.OK;
        }

        private void ExitButton_Click(object sender, EventArgs e)
        {
            if (_collecting)
                Cancel();
            else
                DialogResult = DialogResult.Cancel;
        }

        private void Cancel()
        {
            _cancellation.Cancel();
            _exitButton.Enabled = false;
            _statusLabel.Text = Messages.ExceptionManager_ProgressCancelling;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The window stays until the processing has stopped, so its thread is not left running.
            if (_collecting)
            {
                e.Cancel = true;
                Cancel();
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _cancellation.Dispose();
            base.Dispose(disposing);
        }
    }
}
