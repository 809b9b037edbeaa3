using System.Configuration;

namespace draraLix.ExceptionHandling.Configuration
{
    /// <summary>
    /// config section handler for exception management settings
    /// </summary>
    public class ExceptionManagerSection : ConfigurationSection
    {
        /// <summary>
        /// Returns the configuration file section or null when not specified in configuration. 
        /// </summary>
        /// <returns>Configuration section for ExceptionManager</returns>
        public static ExceptionManagerSection GetSection()
        {
            // The "as" cast yields null both when the section is missing and when it is registered
            // under a different type.
            return ConfigurationManager.GetSection("exceptionManager") as ExceptionManagerSection;
        }

        /// <summary>
        /// If true the exception handler forces the application to terminate on unhandled crash after handling is done. Default value is true.
        /// </summary>
        [ConfigurationProperty("forceTerminate", DefaultValue = true)]
        public bool ForceTerminate
        {
            get
            {
                return (bool)this["forceTerminate"];
            }
        }

        /// <summary>
        /// URL of the web service to which crash reports are submitted
        /// </summary>
        [ConfigurationProperty("crashReportingUrl", DefaultValue = "http://crashreporting.example/Submit.axd")]    
        public string CrashReportingUrl
        {
            get
            {
                return (string)this["crashReportingUrl"];
            }
        }
    }
}
