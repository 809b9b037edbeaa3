/*
 * Schema of the "modules" configuration section. ModulesSection declares its properties in code
 * through a static property collection: an optional startupModule string and, under the empty name
 * marked as default collection, a map of module elements written directly inside the section. Each
 * module element carries a required type and name, plus a start mode and error control that
 * default to StartImmediately and Abort. The collection keys elements by name and also allows
 * access by position.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using System.Drawing.Design;
using draraLix.ApplicationFramework4.Modules;

namespace draraLix.ApplicationFramework4.Configuration
{
    public class ModuleElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true)]
        public string Type
        {
            get
            {
                return (string)this["type"];
            }
        }

        /// <summary>
        /// System.Configuration also validates the default value, so without a non-empty default
        /// the MinLength = 1 check would fail even when every element sets a name. IsRequired still
        /// demands the attribute.
        /// </summary>
        [StringValidator(MinLength = 1)]
        [ConfigurationProperty("name", IsRequired = true, DefaultValue = "placeholder")]
        public string Name
        {
            get
            {
                return (string)this["name"];
            }
        }

        [ConfigurationProperty("startMode", DefaultValue = StartMode.StartImmediately)]
        public StartMode StartMode
        {
            get
            {
                return (StartMode)this["startMode"];
            }
        }

        [ConfigurationProperty("errorControl", DefaultValue = ErrorControl.Abort)]
        public ErrorControl ErrorControl
        {
            get
            {
                return (ErrorControl)this["errorControl"];
            }
        }
    }

    [ConfigurationCollection(typeof(ModuleElement), AddItemName = "module", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class ModuleElementCollection : ConfigurationElementCollection
    {
        protected override string ElementName
        {
            get { return "module"; }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        public ModuleElement this[int index]
        {
            get { return (ModuleElement)BaseGet(index); }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ModuleElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Module names are the keys, so each module is identified by its name attribute.
            return ((ModuleElement)element).Name;
        }
    }

    public class ModulesSection : ConfigurationSection
    {
        private static readonly ConfigurationProperty _startupModuleProperty;
        private static readonly ConfigurationProperty _modulesCollectionProperty;
        private static readonly ConfigurationPropertyCollection _properties;

        static ModulesSection()
        {
            _startupModuleProperty = new ConfigurationProperty("startupModule", typeof(string));
            _modulesCollectionProperty = new ConfigurationProperty(string.Empty, typeof(ModuleElementCollection), null, ConfigurationPropertyOptions.IsDefaultCollection);

            _properties = new ConfigurationPropertyCollection();
            _properties.Add(_startupModuleProperty);
            _properties.Add(_modulesCollectionProperty);
        }

        /// <summary>
        /// Returning the static collection makes the base class use exactly these two properties
        /// instead of reflecting over attributes.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get { return _properties; }
        }

        public string StartupModule
        {
            get { return (string)this[_startupModuleProperty]; }
        }

        public ModuleElementCollection Modules
        {
            get { return (ModuleElementCollection)this[_modulesCollectionProperty]; }
        }
    }
}
