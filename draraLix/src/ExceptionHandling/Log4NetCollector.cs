using System.Collections.Generic;
using log4net;
using log4net.Appender;
using log4net.Repository;

namespace draraLix.ExceptionHandling
{
    /// <summary>
    /// Collects the files written by the log4net file appenders of all repositories.
    /// </summary>
    public sealed class Log4NetCollector : BaseFileCollector
    {
        /// <inheritdoc />
        protected override IEnumerable<string> GetFileList()
        {
            return GetLogFiles();
        }

        /// <summary>
        /// The files of the configured file appenders, each once.
        /// </summary>
        internal static List<string> GetLogFiles()
        {
            List<string> files = new List<string>();
            foreach (ILoggerRepository repository in LogManager.GetAllRepositories())
            {
                foreach (IAppender appender in repository.GetAppenders())
                {
                    FileAppender fileAppender = appender as FileAppender;
                    if (fileAppender != null && !string.IsNullOrEmpty(fileAppender.File) && !files.Contains(fileAppender.File))
                    {
                        files.Add(fileAppender.File);
                    }
                }
            }
            return files;
        }
    }
}
