using System;
using System.IO;
using System.IO.Compression;
using System.Threading;

namespace draraLix.ExceptionHandling
{
    /// <summary>
    /// Packs the collected directory into a zip archive beside it (the directory name plus ".zip")
    /// and, when submitting, hands the archive on to an inner storage and deletes it once stored.
    /// Without submitting the archive stays for the user to send.
    /// </summary>
    public class ZipArchiveStorage : CrashDataStorage
    {
        private readonly CrashDataStorage _innerStorage;
        private readonly bool _submit;

        /// <param name="innerStorage">Storage that receives the archive; may be null when <paramref name="submit"/> is false.</param>
        /// <param name="submit">true to hand the archive to <paramref name="innerStorage"/>.</param>
        public ZipArchiveStorage(CrashDataStorage innerStorage, bool submit)
        {
            _innerStorage = innerStorage;
            _submit = submit;
        }

        /// <summary>
        /// Packing costs as much as collecting; submitting adds the inner storage's cost.
        /// </summary>
        public override int EstimateCost(int collectionCost)
        {
            return collectionCost + (_submit ? _innerStorage.EstimateCost(collectionCost) : 0);
        }

        /// <inheritdoc />
        public override void StoreData(string sourceFilePath, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            string archivePath = sourceFilePath.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + ".zip";
            if (File.Exists(archivePath))
                File.Delete(archivePath);
            ZipFile.CreateFromDirectory(sourceFilePath, archivePath);
            if (!_submit)
            {
                OnProgress(new CrashDataCollectionProgressEventArgs(100));
                return;
            }

            // Packing is the first half of the progress, the inner storage the second.
            OnProgress(new CrashDataCollectionProgressEventArgs(50));
            cancellationToken.ThrowIfCancellationRequested();
            EventHandler<CrashDataCollectionProgressEventArgs> innerProgress =
                (sender, e) => OnProgress(new CrashDataCollectionProgressEventArgs(e.Operation, 50 + e.PercentDone / 2));
            _innerStorage.Progress += innerProgress;
            try
            {
                _innerStorage.StoreData(archivePath, cancellationToken);
            }
            finally
            {
                _innerStorage.Progress -= innerProgress;
            }
            // A failed submit leaves the archive in place for the user.
            File.Delete(archivePath);
        }
    }
}
