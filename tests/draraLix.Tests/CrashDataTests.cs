using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using draraLix.ExceptionHandling;
using Xunit;

namespace draraLix.Tests
{
    public class CrashDataTests : IDisposable
    {
        // crashReportingUrl of the exceptionManager section in App.config.
        readonly HttpListener _listener = new HttpListener();
        readonly List<string> _uploads = new List<string>();
        int _status = 200;

        public CrashDataTests()
        {
            _listener.Prefixes.Add("http://localhost:47812/");
            _listener.Start();
            Task.Run(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); } catch (Exception) { return; }
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    using (var zip = new ZipArchive(body))
                        lock (_uploads) _uploads.Add(context.Request.Url.AbsolutePath + " " + context.Request.ContentType + " "
                            + string.Join(",", zip.Entries.Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal)));
                    context.Response.StatusCode = _status;
                    context.Response.Close();
                }
            });
            ExceptionManager.Initialize();
        }

        public void Dispose() { _listener.Close(); }

        [Fact]
        public void CrashDataAreCollectedZippedAndUploaded()
        {
            Assert.True(ExceptionManager.IsInitialized);
            ExceptionManager manager = ExceptionManager.Instance;
            Assert.False(manager.ForceTerminate);
            var percents = new List<int>();
            string result = manager.ProcessCrashData(CancellationToken.None, (s, e) => percents.Add(e.PercentDone));

            Assert.Equal("http://localhost:47812/Submit.axd", result);
            Assert.Equal(new[] { "/Submit.axd application/zip SystemInfo.txt,draraLix.Tests.dll.config" }, _uploads);
            Assert.Equal(100, percents.Last());
            Assert.Equal(percents.OrderBy(p => p), percents.Where(p => p >= 0));
        }

        [Fact]
        public void AnUnhandledExceptionShowsTheCrashDialogWhoseCollectButtonSendsTheData()
        {
            var crash = new Thread(() => Application.OnThreadException(new InvalidOperationException("Boom")));
            crash.SetApartmentState(ApartmentState.STA);
            crash.Start();
            Form dialog = ShownForm("CrashReportForm");
            dialog.Invoke((Action)(() =>
            {
                foreach (Button button in dialog.Controls[0].Controls.OfType<FlowLayoutPanel>().Single().Controls)
                    Assert.True(dialog.ClientRectangle.Contains(dialog.RectangleToClient(button.RectangleToScreen(button.ClientRectangle))), button.Text);
                dialog.AcceptButton.PerformClick();
            }));
            Form message = ShownForm("MessageBoxForm");
            message.Invoke((Action)message.Close);
            Assert.True(crash.Join(TimeSpan.FromSeconds(30)));
            Assert.Single(_uploads);
        }

        static Form ShownForm(string type)
        {
            for (var end = DateTime.UtcNow.AddSeconds(30); DateTime.UtcNow < end; Thread.Sleep(50))
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == type && f.Visible);
                if (form != null) return form;
            }
            throw new TimeoutException(type);
        }

        [Fact]
        public void FailedUploadKeepsTheArchiveAndCollectionDirectoryIsRemoved()
        {
            _status = 500;
            var processor = new CrashDataProcessor("http://localhost:47812/Submit.axd");
            string directory = null;
            processor.Progress += (s, e) => directory = directory ?? processor.LastCollectionDirectory;
            Assert.Throws<WebException>(() => processor.ProcessData(CancellationToken.None));
            Assert.False(Directory.Exists(directory));
            Assert.True(File.Exists(directory + ".zip"));
            Assert.Single(_uploads);
            File.Delete(directory + ".zip");
        }

        [Fact]
        public void WithoutUrlTheArchiveStaysLocal()
        {
            var processor = new CrashDataProcessor(null);
            processor.CollectData(CancellationToken.None);
            string directory = processor.LastCollectionDirectory;
            Assert.True(File.Exists(Path.Combine(directory, "SystemInfo.txt")));
            processor.StoreData(CancellationToken.None);
            Assert.Null(processor.LastCollectionDirectory);
            using (ZipArchive zip = ZipFile.OpenRead(directory + ".zip"))
                Assert.Equal(2, zip.Entries.Count);
            File.Delete(directory + ".zip");
            Assert.Throws<InvalidOperationException>(() => processor.StoreData(CancellationToken.None));
        }

        [Fact]
        public void CancelledProcessingSendsNothingAndCleansUp()
        {
            var processor = new CrashDataProcessor("http://localhost:47812/Submit.axd");
            string directory = null;
            processor.Progress += (s, e) => directory = directory ?? processor.LastCollectionDirectory;
            Assert.ThrowsAny<OperationCanceledException>(() => processor.ProcessData(new CancellationToken(true)));
            Assert.False(Directory.Exists(directory));
            Assert.False(File.Exists(directory + ".zip"));
            Assert.Empty(_uploads);
        }

        [Fact]
        public void ErrorDialogWithoutInteractiveUserHandsTheTextToTheCaller()
        {
            var error = new InvalidOperationException("Disk full");
            DialogResult result = ExceptionManager.ShowErrorDialog(null, "Saving failed", "BioWes", error,
                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, null, out string caption);
            Assert.Equal(DialogResult.None, result);
            Assert.Equal("Saving failed" + Environment.NewLine + Environment.NewLine + "Disk full", caption);
            ExceptionManager.ShowErrorDialog(null, null, "BioWes", error, MessageBoxButtons.OK, MessageBoxIcon.Error,
                MessageBoxDefaultButton.Button1, true, out caption);
            Assert.StartsWith("System.InvalidOperationException: Disk full", caption);
        }
    }
}
