/*
 * Configuration element for one queue, with a required type, an optional name and parameter
 * entries.
 */
using System.Configuration;
using draraLix.Configuration;

namespace draraLix.IO.Queues.Configuration
{
    public class IOQueueElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true)]
        public string QueueType
        {
            get
            {
                return (string)this["type"];
            }
        }

        /// <summary>
        /// Optional. The collection keys queues by this name and gives each unnamed queue its own
        /// key.
        /// </summary>
        [ConfigurationProperty("name")]
        public string QueueName
        {
            get
            {
                return (string)this["name"];
            }
        }

        /// <summary>
        /// Parameter entries are direct children of the queue element.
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
