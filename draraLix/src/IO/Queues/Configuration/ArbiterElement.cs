/*
 * Configuration element naming an arbiter type and carrying its parameter entries.
 */
using System.Configuration;
using draraLix.Configuration;

namespace draraLix.IO.Queues.Configuration
{
    public class ArbiterElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true)]
        public string ArbiterType
        {
            get
            {
                return (string)this["type"];
            }
        }

        /// <summary>
        /// The empty name makes parameter entries direct children of this element instead of being
        /// wrapped in a named sub-element.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public ParameterConfigurationCollection Parameters
        {
            get
            {
                return (ParameterConfigurationCollection)this[""];
            }
        }
    }
}
