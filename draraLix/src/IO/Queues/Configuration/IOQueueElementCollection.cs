/*
 * Configuration section holding queue entries as "queue" child elements, plus an optional name and
 * read and write arbiter elements on the collection itself. Each entry is keyed by its queue name,
 * or by a key unique to that element when it has no name.
 */
using System.Configuration;
using System.Runtime.CompilerServices;

namespace draraLix.IO.Queues.Configuration
{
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
        /// BasicMap matches the attribute above: entries appear only as "queue" elements, with no
        /// add, remove or clear directives.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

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

        // Elements with the same values are Equal, so each unnamed element gets a key object of its own.
        private readonly ConditionalWeakTable<ConfigurationElement, object> _unnamedKeys = new ConditionalWeakTable<ConfigurationElement, object>();

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Entries are keyed by queue name; unnamed entries each get a key of their own.
            string name = ((IOQueueElement)element).QueueName;
            // GetValue returns the same object each time for a given element instance, so an
            // unnamed entry keeps a stable key. Two unnamed entries with identical settings still
            // get different keys, and both are kept.
            return string.IsNullOrEmpty(name) ? _unnamedKeys.GetValue(element, e => new object()) : name;
        }
    }
}
