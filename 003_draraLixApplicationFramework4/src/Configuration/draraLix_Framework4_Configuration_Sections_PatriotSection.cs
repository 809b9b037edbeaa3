using System;
using System.Configuration;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using draraLix.ApplicationFramework4.Modules;

namespace draraLix.ApplicationFramework4.Configuration
{
    public sealed class PatriotDatabaseHostElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true)]
        public string Host
        {
            get
            {
                return (string)this["name"];
            }
        }

        [ConfigurationProperty("address", IsRequired = true)]
        public string Address
        {
            get
            {
                return (string)this["address"];
            }
        }
    }

    [ConfigurationCollection(typeof(PatriotDatabaseHostElement), AddItemName = "host", 
        CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public sealed class PatriotDatabaseHostElementCollection : ConfigurationElementCollection
    {
        public string Replace(string host)
        {
            string result = host;

            foreach (var item in this)
            {
                var curHostElement = (PatriotDatabaseHostElement)item;
                // Host names are compiled as case-insensitive regular expressions, so their
                // metacharacters take effect and an invalid pattern throws here.
                var regex = new Regex(curHostElement.Host, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                if (regex.IsMatch(host))
                {
                    // Only the matched portion is replaced, so a partial pattern keeps the rest of
                    // the host string.
                    result = regex.Replace(host, curHostElement.Address);
                    break;
                }
            }

            return result;
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new PatriotDatabaseHostElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((PatriotDatabaseHostElement)element).Host;
        }

        protected override string ElementName
        {
            get { return "host"; }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }
    }

    public sealed class PatriotModuleLoadRuleElement : ConfigurationElement
    {
        /// <summary>
        /// The module value "*" applies the rule to every module; the comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        private const string _everyModule = "*";

        public PatriotModuleLoadRuleAction Action
        {
            get;
            internal set;
        }

        public bool EveryModule
        {
            get
            {
                return ((string)this["module"]).Equals(_everyModule, StringComparison.Ordinal);
            }
        }

        [ConfigurationProperty("module", IsRequired = true)]
        public string Module
        {
            get
            {
                return (string)this["module"];
            }
        }
    }
}
