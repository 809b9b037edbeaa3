using System;
using System.Configuration;
using System.Web.Configuration;

namespace draraLix.ApplicationFramework4.Configuration
{
    /// <summary>
    /// The "appFramework" group from the executable's configuration, cached after the first
    /// successful lookup.
    /// </summary>
    public class AppFrameworkSectionGroup : ConfigurationSectionGroup
    {
        private static AppFrameworkSectionGroup _cachedGroup;

        public static AppFrameworkSectionGroup GetGroup()
        {
            // Not thread-safe; concurrent first calls may each open the configuration. A null
            // result is not cached, so it is looked up again next time.
            if (_cachedGroup == null)
            {
                System.Configuration.Configuration cfg;

                try
                {
                    // Hosts without an executable configuration throw ArgumentException here, so
                    // the web configuration at the application root is used instead.
                    cfg = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                }
                catch (ArgumentException)
                {
                    // couldn't retrieve the configuration in the normal way
                    // This means the config file is probably web.config, so this code will load it
                    cfg = WebConfigurationManager.OpenWebConfiguration("~");
                }

                // Returns null when the configuration has no "appFramework" group.
                _cachedGroup = (AppFrameworkSectionGroup)cfg.GetSectionGroup("appFramework");
            }

            return _cachedGroup;
        }

        [ConfigurationProperty("face")]
        public FaceSection FaceSection
        {
            get
            {
                return (FaceSection)Sections["face"];
            }
        }

        [ConfigurationProperty("modules")]
        public ModulesSection ModulesSection
        {
            get
            {
                return (ModulesSection)Sections["modules"];
            }
        }

        [ConfigurationProperty("patriot")]
        public PatriotSection PatriotSection
        {
            get
            {
                return (PatriotSection)Sections["patriot"];
            }
        }

        [ConfigurationProperty("logonForm")]
        public LogonFormSection LogonFormSection
        {
            get
            {
                return (LogonFormSection)Sections["logonForm"];
            }
        }
    }
}
