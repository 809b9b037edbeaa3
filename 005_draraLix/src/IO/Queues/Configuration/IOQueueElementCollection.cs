using System.Configuration;

namespace draraLix.IO.Queues.Configuration
{
    /// <summary>
    /// BasicMap means each queue is a plain "queue" child element, with no add, remove or clear
    /// tags.
    /// </summary>
    [ConfigurationCollection(typeof(IOQueueElement), AddItemName="queue",
     CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class IOQueueElementCollection : ConfigurationElementCollection
    {
        public IOQueueElement this[int index]
        {
            get
            {
                return (IOQueueElement)BaseGet(index);
            }
        }

        [ConfigurationProperty("name")]
        public string QueueName
        {
            get
            {
                return (string)this["name"];
            }
        }

        [ConfigurationProperty("readArbiter")]
        public ArbiterElement ReadArbiter
        {
            get
            {
                return (ArbiterElement)this["readArbiter"];
            }
        }

        [ConfigurationProperty("writeArbiter")]
        public ArbiterElement WriteArbiter
        {
            get
            {
                return (ArbiterElement)this["writeArbiter"];
            }
        }

        /// <summary>
        /// Must match the CollectionType in the attribute above, or parsing and the attribute
        /// disagree.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        /// <summary>
        /// Must match AddItemName "queue" so that child elements are recognized as entries.
        /// </summary>
        protected override string ElementName
        {
            get
            {
                return "queue";
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new IOQueueElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Entries are keyed by queue name.
            return ((IOQueueElement)element).QueueName;
        }
    }
}
