/*
 * Typed access to the "appFramework" section group and its face, modules, patriot and logonForm
 * sections. GetGroup opens the executable's configuration, or the web configuration if that fails,
 * and keeps the group in a static field so later calls reuse it.
 */
using System;
using System.Configuration;
using System.Web.Configuration;

namespace draraLix.ApplicationFramework4.Configuration
{
    public class AppFrameworkSectionGroup : ConfigurationSectionGroup
    {
        private static AppFrameworkSectionGroup _cachedGroup;

        public static AppFrameworkSectionGroup GetGroup()
        {
            if (_cachedGroup == null)
            {
                // The cast throws InvalidCastException if the group is declared with another type.
                // If the group is absent, null is returned and not cached, so each later call
                // opens the configuration again.
                _cachedGroup = (AppFrameworkSectionGroup)OpenConfiguration().GetSectionGroup("appFramework");
            }

            return _cachedGroup;
        }

        /// <summary>
        /// Opens the executable's configuration, or the web configuration where there is none.
        /// </summary>
        internal static System.Configuration.Configuration OpenConfiguration()
        {
            try
            {
                // ConfigurationUserLevel.None opens the application-level file rather than a
                // per-user one.
                return System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            }
            catch (ArgumentException)
            {
                // couldn't retrieve the configuration in the normal way
                // This means the config file is probably web.config, so this code will load it
                return WebConfigurationManager.OpenWebConfiguration("~");
            }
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
