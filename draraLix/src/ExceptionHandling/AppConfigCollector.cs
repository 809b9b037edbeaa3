using System;
using System.Collections.Generic;
using draraLix.IO;

namespace draraLix.ExceptionHandling
{
    /// <summary>
    /// Collects .config file for the executed assembly.
    /// </summary>
    public sealed class AppConfigCollector : BaseFileCollector
    {
        /// <inheritdoc />
        protected override IEnumerable<string> GetFileList()
        {
            // This is the path of the current AppDomain's configuration file. A file that does not
            // exist is only logged as a warning by the base class.
            string configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            return new []{ configFile };
        }
    }
}
