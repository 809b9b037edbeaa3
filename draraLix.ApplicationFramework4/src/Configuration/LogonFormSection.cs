/*
 * Read-only settings for the logon form, taken from attributes of the section element. They cover
 * whether a default user is used, that user's name and password, and whether the user may be
 * selected. Absent attributes fall back to false, empty, empty and true respectively.
 */
using System.Configuration;

namespace draraLix.ApplicationFramework4.Configuration
{
    public sealed class LogonFormSection : ConfigurationSection
    {
        [ConfigurationProperty("useDefaultUser", DefaultValue = false)]
        public bool UseDefaultUser
        {
            get
            {
                return (bool)this["useDefaultUser"];
            }
        }

        [ConfigurationProperty("defaultUserName", DefaultValue = "")]
        public string DefaultUserName
        {
            get
            {
                return (string)this["defaultUserName"];
            }
        }

        [ConfigurationProperty("defaultUserPassword", DefaultValue = "")]
        public string DefaultUserPassword
        {
            get
            {
                return (string)this["defaultUserPassword"];
            }
        }

        [ConfigurationProperty("allowUserSelection", DefaultValue = true)]
        public bool AllowUserSelection
        {
            get
            {
                return (bool)this["allowUserSelection"];
            }
        }

    }
}
