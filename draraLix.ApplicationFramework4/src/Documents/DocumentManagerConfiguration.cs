using System.Configuration;

namespace draraLix.ApplicationFramework4.Documents
{
    /// <summary>
    /// The "DocumentManager" section of a framework.config file: the recent-documents list, one
    /// element per document with its location and whether it is pinned, most recent first.
    /// </summary>
    public sealed class DocumentManagerConfiguration : ConfigurationSection
    {
        [ConfigurationProperty("mruList")]
        public MruElementCollection MruElements
        {
            get { return (MruElementCollection)this["mruList"]; }
        }

        public MruList MruList
        {
            get
            {
                var list = new MruList();
                foreach (MruElement element in MruElements)
                {
                    int count = list.Count;
                    list.Add(new Document(element.Location));
                    if (list.Count > count)
                    {
                        list[list.Count - 1].Pinned = element.Pinned;
                    }
                }
                return list;
            }
            set
            {
                MruElements.Clear();
                foreach (var item in value)
                {
                    var element = new MruElement();
                    element.Location = item.Document.Location;
                    element.Pinned = item.Pinned;
                    MruElements.Add(element);
                }
            }
        }
    }

    public sealed class MruElement : ConfigurationElement
    {
        [ConfigurationProperty("location", IsRequired = true, IsKey = true)]
        public string Location
        {
            get { return (string)this["location"]; }
            set { this["location"] = value; }
        }

        [ConfigurationProperty("pinned", DefaultValue = false)]
        public bool Pinned
        {
            get { return (bool)this["pinned"]; }
            set { this["pinned"] = value; }
        }
    }

    [ConfigurationCollection(typeof(MruElement), AddItemName = "document", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public sealed class MruElementCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        protected override string ElementName
        {
            get { return "document"; }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new MruElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((MruElement)element).Location;
        }

        internal void Add(MruElement element)
        {
            BaseAdd(element);
        }

        internal void Clear()
        {
            BaseClear();
        }
    }
}
