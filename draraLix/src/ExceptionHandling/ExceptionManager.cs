using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using draraLix.ExceptionHandling.Configuration;
using draraLix.Resources;
using log4net;

namespace draraLix.ExceptionHandling
{
    /// <summary>
    /// Handles the unhandled exceptions of the application: logs them, offers the user to collect
    /// and send the crash data (<see cref="CrashDataProcessor"/>), and ends the application when
    /// the <c>exceptionManager</c> section asks for it (<see cref="ExceptionManagerSection.ForceTerminate"/>).
    /// </summary>
    public class ExceptionManager
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(ExceptionManager));

        private static ExceptionManager _instance;

        /// <summary>
        /// 1 while a crash is being handled; a crash that comes in meanwhile is only logged.
        /// </summary>
        private static int _handling;

        private readonly bool _forceTerminate;
        private readonly string _crashReportingUrl;

        private ExceptionManager(ExceptionManagerSection section)
        {
            // Without the section its default values apply.
            if (section == null)
                section = new ExceptionManagerSection();
            _forceTerminate = section.ForceTerminate;
            _crashReportingUrl = section.CrashReportingUrl;
        }

        /// <summary>
        /// Gets whether <see cref="Initialize"/> has run.
        /// </summary>
        public static bool IsInitialized
        {
            get { return _instance != null; }
        }

        /// <summary>
        /// Gets the manager created by <see cref="Initialize"/>, or null before.
        /// </summary>
        public static ExceptionManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Reads the <c>exceptionManager</c> section and starts handling the unhandled exceptions of
        /// the application domain and of the Windows Forms threads. A second call does nothing.
        /// </summary>
        public static void Initialize()
        {
            if (_instance != null)
                return;
            _instance = new ExceptionManager(ExceptionManagerSection.GetSection());
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Application.ThreadException += Application_ThreadException;
        }

        /// <summary>
        /// Gets or sets the culture of the crash dialogs; null keeps the culture of the failing thread.
        /// </summary>
        public CultureInfo ApplicationCulture { get; set; }

        /// <summary>
        /// Gets or sets the window that owns the error dialogs.
        /// </summary>
        public IWin32Window DialogOwner { get; set; }

        /// <summary>
        /// Gets whether the application ends after an unhandled exception has been handled.
        /// </summary>
        public bool ForceTerminate
        {
            get { return _forceTerminate; }
        }

        /// <summary>
        /// Gets the URL the crash data are sent to; empty to keep them in a local archive.
        /// </summary>
        public string CrashReportingUrl
        {
            get { return _crashReportingUrl; }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            _instance.HandleUnhandledException(e.ExceptionObject as Exception ?? new Exception(Convert.ToString(e.ExceptionObject)));
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            _instance.HandleUnhandledException(e.Exception);
        }

        /// <summary>
        /// Logs the exception, asks the user whether to collect and send the crash data, collects
        /// them showing the progress, reports the result and ends the process when
        /// <see cref="ForceTerminate"/> is set.
        /// </summary>
        protected virtual void HandleUnhandledException(Exception exception)
        {
            _log.Fatal(Messages.ExceptionManager_UnhandledExLog, exception);
            if (Interlocked.Exchange(ref _handling, 1) == 1)
                return;
            try
            {
                // Mono reports no interactive user even for a program that shows windows.
                if (Environment.UserInteractive || Type.GetType("Mono.Runtime") != null)
                    RunDialog(owner => ShowCrashDialog(owner, exception));
            }
            catch (Exception doubleFault)
            {
                ReportDoubleFault(doubleFault);
            }
            finally
            {
                Interlocked.Exchange(ref _handling, 0);
            }
            if (_forceTerminate)
                Environment.Exit(1);
        }

        /// <summary>
        /// Collects the crash data and stores them: a zip archive that is sent to
        /// <see cref="CrashReportingUrl"/> when one is set. Throws when collecting or sending fails.
        /// </summary>
        /// <param name="cancellationToken">Cancels the collection and the upload.</param>
        /// <param name="progress">Receives the progress; may be null.</param>
        /// <returns>The path of the archive when it was kept locally, otherwise the URL it was sent to.</returns>
        public string ProcessCrashData(CancellationToken cancellationToken, EventHandler<CrashDataCollectionProgressEventArgs> progress)
        {
            CrashDataProcessor processor = new CrashDataProcessor(_crashReportingUrl);
            string archivePath = null;
            processor.Progress += (sender, e) =>
            {
                // The collection directory is known until the data are stored; the archive lies beside it.
                if (processor.LastCollectionDirectory != null)
                    archivePath = processor.LastCollectionDirectory + ".zip";
                if (progress != null)
                    progress(sender, e);
            };
            processor.ProcessData(cancellationToken);
            return archivePath != null && File.Exists(archivePath) ? archivePath : _crashReportingUrl;
        }

        private void ShowCrashDialog(IWin32Window owner, Exception exception)
        {
            string result = null;
            Exception failure = null;
            using (CrashReportForm form = new CrashReportForm(this, Application.ProductName, Log4NetCollector.GetLogFiles()))
            {
                if (form.ShowDialog(owner) != DialogResult.OK)
                    return;
                result = form.Result;
                failure = form.Failure;
            }
            if (failure is OperationCanceledException)
                return;
            if (failure == null)
                MessageBox.Show(owner, string.Format(Messages.ExceptionManager_CollectSuccess, result),
                    Messages.ExceptionManager_CollectCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
            {
                _log.Error(string.Format(Messages.ExceptionManager_CollectFailure, failure.Message, string.Empty), failure);
                MessageBox.Show(owner, string.Format(Messages.ExceptionManager_CollectFailure, failure.Message, failure),
                    Messages.ExceptionManager_CollectCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ReportDoubleFault(Exception doubleFault)
        {
            string text = string.Format(Messages.ExceptionManager_DoubleFault, doubleFault.Message, doubleFault);
            _log.Fatal(text);
            try
            {
                MessageBox.Show(text, string.Format(Messages.ExceptionManager_Title, Application.ProductName),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                _log.Fatal(ex);
            }
        }

        /// <summary>
        /// Runs a dialog in the application culture. A dialog needs a single-threaded apartment, so
        /// a crash on another thread shows it on a new thread, without the owner of the UI thread.
        /// </summary>
        private void RunDialog(Action<IWin32Window> dialog)
        {
            Exception dialogException = null;
            bool onCallerThread = Thread.CurrentThread.GetApartmentState() == ApartmentState.STA;
            ThreadStart run = () =>
            {
                CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
                if (ApplicationCulture != null)
                    Thread.CurrentThread.CurrentUICulture = ApplicationCulture;
                try
                {
                    dialog(onCallerThread ? DialogOwner : null);
                }
                catch (Exception ex)
                {
                    dialogException = ex;
                }
                finally
                {
                    Thread.CurrentThread.CurrentUICulture = uiCulture;
                }
            };
            if (onCallerThread)
                run();
            else
            {
                Thread thread = new Thread(run);
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();
            }
            if (dialogException != null)
                throw dialogException;
        }

        /// <summary>
        /// Shows an error to the user: the information, then the error message, or the whole
        /// exception when <paramref name="showDetails"/> is true (null counts as false).
        /// </summary>
        /// <param name="owner">Owner of the dialog; null for <see cref="DialogOwner"/>.</param>
        /// <param name="caption">Receives the text of the error.</param>
        /// <returns>The button the user chose, or <see cref="DialogResult.None"/> when no dialog can
        /// be shown here (no interactive user); the caller then shows <paramref name="caption"/> itself.</returns>
        public static DialogResult ShowErrorDialog(IWin32Window owner, string info, string title, Exception ex,
            MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, bool? showDetails, out string caption)
        {
            if (ex == null)
                throw new ArgumentNullException("ex");
            string details = showDetails == true ? ex.ToString() : ex.Message;
            caption = string.IsNullOrEmpty(info) ? details : info + Environment.NewLine + Environment.NewLine + details;
            if (!Environment.UserInteractive)
                return DialogResult.None;
            if (owner == null && _instance != null)
                owner = _instance.DialogOwner;
            return MessageBox.Show(owner, caption, title, buttons, icon, defaultButton);
        }
    }
}
