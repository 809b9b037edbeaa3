using System;
using System.IO;
using System.Net;
using System.Threading;
using draraLix.Resources;

namespace draraLix.ExceptionHandling
{
    /// <summary>
    /// Uploads a crash data file to the crash reporting URL with an HTTP POST of its bytes.
    /// </summary>
    public class WebStorage : CrashDataStorage
    {
        private readonly Uri _submitUrl;

        public WebStorage(Uri submitUrl)
        {
            if (submitUrl == null) throw new ArgumentNullException("submitUrl");
            _submitUrl = submitUrl;
        }

        public Uri SubmitUrl
        {
            get { return _submitUrl; }
        }

        /// <summary>
        /// Sending over the network is taken to cost twice as much as collecting.
        /// </summary>
        public override int EstimateCost(int collectionCost)
        {
            return collectionCost * 2;
        }

        /// <inheritdoc />
        public override void StoreData(string sourceFilePath, CancellationToken cancellationToken)
        {
            OnProgress(new CrashDataCollectionProgressEventArgs(Messages.ExceptionManager_ProgressSending, 0));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_submitUrl);
            request.Method = "POST";
            request.ContentType = "application/zip";
            request.Headers["Content-Disposition"] = "attachment; filename=\"" + System.IO.Path.GetFileName(sourceFilePath) + "\"";

            using (FileStream input = File.OpenRead(sourceFilePath))
            {
                request.ContentLength = input.Length;
                using (Stream output = request.GetRequestStream())
                {
                    byte[] buffer = new byte[64 * 1024];
                    long sent = 0;
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // A cancelled upload aborts the request, so the server never gets a complete file.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            request.Abort();
                            cancellationToken.ThrowIfCancellationRequested();
                        }
                        output.Write(buffer, 0, read);
                        sent += read;
                        OnProgress(new CrashDataCollectionProgressEventArgs(Messages.ExceptionManager_ProgressSending, (int)(sent * 100 / System.Math.Max(1, input.Length))));
                    }
                }
            }

            // Any status other than success makes GetResponse throw WebException.
            using (request.GetResponse())
            {
            }
        }
    }
}
