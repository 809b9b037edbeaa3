/*
 * Configuration section with a required type attribute and a parameter list. The empty property
 * name marked IsDefaultCollection lets the parameter elements sit directly inside the section
 * element.
 */
using System;
using System.Configuration;
using draraLix.Configuration;

namespace draraLix.ApplicationFramework4.Configuration
{
    public class AuthenticationSection : ConfigurationSection
    {
        [ConfigurationProperty("type", IsRequired = true)]
        public string Type
        {
            get
            {
                return (string)base["type"];
            }
        }

        [ConfigurationProperty("", IsDefaultCollection = true)]
        public ParameterConfigurationCollection Parameters
        {
            get
            {
                return (ParameterConfigurationCollection)base[""];
            }
        }
    }
}
