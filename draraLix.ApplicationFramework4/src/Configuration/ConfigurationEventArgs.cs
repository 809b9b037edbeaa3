/*
 * Event data pairing a System.Configuration.Configuration with the ConfigurationLevel it was
 * loaded for. The constructor sets both, and only subclasses can replace them afterwards.
 */
using System;
using System.Configuration;

namespace draraLix.ApplicationFramework4.Configuration
{
    public class ConfigurationEventArgs : EventArgs
    {
        public System.Configuration.Configuration Configuration
        {
            get;
            protected set;
        }

        public ConfigurationLevel ConfigurationLevel
        {
            get;
            protected set;
        }

        public ConfigurationEventArgs(System.Configuration.Configuration configuration, ConfigurationLevel level)
        {
            this.Configuration = configuration;
            this.ConfigurationLevel = level;
        }
    }
}
