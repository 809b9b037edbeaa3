using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using draraLix.IO;
using draraLix.Resources;
using log4net;

namespace draraLix.ExceptionHandling
{
    /// <summary>
    /// Base class for collectors that collect data from files.
    /// </summary>
    /// <remarks>The derived class has to supply the enumeration of files to copy.</remarks>
    public abstract class BaseFileCollector : CrashDataCollector
    {
        /// <summary>
        /// Failures to copy one file are logged, not thrown, so the remaining files are still
        /// copied.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(BaseFileCollector));

        /// <summary>
        /// Enumerates names of files to be copied. Relative paths are resolved against the directory of the entry assembly.
        /// </summary>
        protected abstract IEnumerable<string> GetFileList();

        /// <summary>
        /// Copies directories and files to the target directory
        /// </summary>
        /// <param name="targetDirectory">Existing target directory</param>
        /// <param name="cancellationToken">Propagates notification that the data collection should be canceled.</param>
        public override void CollectData(string targetDirectory, CancellationToken cancellationToken)
        {
            var fileList = GetFileList();

            foreach (var path in fileList)
            {
                // Cancellation is checked between files only. A copy already in progress finishes.
                if (cancellationToken.IsCancellationRequested) break;

                var fullPath = new draraLix.IO.Path(path).GetFullPathRelativeToEntryAssembly();
                // Only the file name is kept, so two sources with the same name collide in the
                // target directory. The second copy then fails because overwrite is false.
                var targetFile = System.IO.Path.Combine(targetDirectory, fullPath.FileName);
                if (File.Exists(fullPath.ToString()))
                {
                    try
                    {
                        // Overwrite is false, so an existing target file makes this throw, and the
                        // error is logged.
                        File.Copy(fullPath.ToString(), targetFile, false);
                    }
                    catch (Exception ex)
                    {
                        _log.Error(Messages.BaseFileCollector_CopyFileError, ex);
                    }
                }
                else
                {
                    _log.WarnFormat(Messages.BaseFileCollector_FileDoesNotExist, fullPath.ToString());
                }
            }
        }
    }
}
