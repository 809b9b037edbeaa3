/*
 * Schema of the "patriot" section and its two nested collections. The database host collection
 * holds pairs of a regular expression, stored in the name attribute, and a replacement address;
 * Replace rewrites a host name using the first pair whose expression matches it. The module rule
 * collection turns allow and deny child elements into rules whose Action comes from the element
 * name, and IsModuleAllowed evaluates them for a module name. PatriotSection ties these together
 * with the database alias and the loadUserTypesForDeniedModules flag, which defaults to true.
 */
using System;
using System.Configuration;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using draraLix.ApplicationFramework4.Modules;

namespace draraLix.ApplicationFramework4.Configuration
{
    public sealed class PatriotDatabaseHostElement : ConfigurationElement
    {
        /// <summary>
        /// The name attribute is read as a regular expression by the collection's Replace, and it
        /// is also the collection key.
        /// </summary>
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
        /// <summary>
        /// Entries are tried in document order and the first match wins; with no match, the host
        /// comes back unchanged. For example, pattern "^db(\d+)$" with address "srv$1.local" turns
        /// "DB7" into "srv7.local", with case ignored. Every match in the host is replaced, not
        /// only the first.
        /// </summary>
        public string Replace(string host)
        {
            string result = host;

            foreach (var item in this)
            {
                var curHostElement = (PatriotDatabaseHostElement)item;
                // A new Regex is built on each call for each entry tried. An invalid pattern
                // throws ArgumentException, and a null host makes IsMatch throw.
                var regex = new Regex(curHostElement.Host, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                if (regex.IsMatch(host))
                {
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
        private const string _everyModule = "*";

        /// <summary>
        /// Not a configuration attribute: the collection sets it from the element name when it
        /// creates the rule.
        /// </summary>
        public PatriotModuleLoadRuleAction Action
        {
            get;
            internal set;
        }

        public bool EveryModule
        {
            get
            {
                // Exact ordinal comparison, so only "*" itself means every module.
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

namespace draraLix.ApplicationFramework4.Configuration
{
    /// <summary>
    /// The module load rules: "allow" and "deny" elements naming a module, or "*" for every
    /// module. A rule naming the module wins over a "*" rule; a module that no rule names is
    /// allowed unless the list is a white list.
    /// </summary>
    [ConfigurationCollection(typeof(PatriotModuleLoadRuleElement), CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public sealed class PatriotModuleLoadRuleElementCollection : ConfigurationElementCollection
    {
        [ConfigurationProperty("whiteList", DefaultValue = false)]
        public bool IsWhiteList
        {
            get
            {
                return (bool)this["whiteList"];
            }
        }

        public bool IsModuleAllowed(string module)
        {
            // Only the first "*" rule counts; later ones are ignored.
            PatriotModuleLoadRuleElement everyModuleRule = null;
            foreach (PatriotModuleLoadRuleElement rule in this)
            {
                if (rule.EveryModule)
                {
                    if (everyModuleRule == null) everyModuleRule = rule;
                }
                else if (string.Equals(rule.Module, module, StringComparison.Ordinal))
                {
                    // A rule naming the module exactly, compared case-sensitively, decides at
                    // once, even if a "*" rule came before it. With deny "*" and allow "Reports",
                    // "Reports" is allowed and "Other" is denied.
                    return rule.Action == PatriotModuleLoadRuleAction.Allow;
                }
            }

            if (everyModuleRule != null)
            {
                return everyModuleRule.Action == PatriotModuleLoadRuleAction.Allow;
            }

            // When no rule applies, the module is allowed unless whiteList is set.
            return !IsWhiteList;
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        protected override bool IsElementName(string elementName)
        {
            // Only allow and deny are accepted as child elements of the rule list.
            return elementName == "allow" || elementName == "deny";
        }

        protected override ConfigurationElement CreateNewElement()
        {
            // A rule created without an element name keeps Action's default value.
            return new PatriotModuleLoadRuleElement();
        }

        protected override ConfigurationElement CreateNewElement(string elementName)
        {
            var rule = new PatriotModuleLoadRuleElement();
            // Any name other than allow becomes Deny, though IsElementName admits only allow and
            // deny.
            rule.Action = elementName == "allow" ? PatriotModuleLoadRuleAction.Allow : PatriotModuleLoadRuleAction.Deny;
            return rule;
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Rules are keyed by module name, so all "*" rules share one key.
            return ((PatriotModuleLoadRuleElement)element).Module;
        }
    }

    /// <summary>
    /// The "patriot" section: the alias of the Patriot database in the database list, whether
    /// user types are loaded for denied modules, the database host rewrites and the module load
    /// rules.
    /// </summary>
    public sealed class PatriotSection : ConfigurationSection
    {
        /// <summary>
        /// Null when the attribute is not set, so the default alias is used.
        /// </summary>
        [ConfigurationProperty("database")]
        public string Database
        {
            get
            {
                var database = (string)this["database"];
                // An empty attribute is treated like an absent one.
                return string.IsNullOrEmpty(database) ? null : database;
            }
        }

        [ConfigurationProperty("loadUserTypesForDeniedModules", DefaultValue = true)]
        public bool LoadUserTypesForDeniedModules
        {
            get
            {
                return (bool)this["loadUserTypesForDeniedModules"];
            }
        }

        [ConfigurationProperty("databaseHosts")]
        public PatriotDatabaseHostElementCollection DatabaseHosts
        {
            get
            {
                return (PatriotDatabaseHostElementCollection)this["databaseHosts"];
            }
        }

        [ConfigurationProperty("moduleRules")]
        public PatriotModuleLoadRuleElementCollection ModuleRules
        {
            get
            {
                return (PatriotModuleLoadRuleElementCollection)this["moduleRules"];
            }
        }
    }
}
