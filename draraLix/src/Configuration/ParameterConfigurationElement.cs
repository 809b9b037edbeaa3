/*
 * Maps a configuration element with required name and value attributes, both read as strings. The
 * property descriptors are built once in the static constructor and shared by every instance
 * through the Properties override. That collection is what the configuration system uses to read
 * the element.
 */
using System.Configuration;

namespace draraLix.Configuration
{
    public class ParameterConfigurationElement : ConfigurationElement
    {

        private static readonly ConfigurationPropertyCollection _properties;
        private static readonly ConfigurationProperty _nameProperty;
        private static readonly ConfigurationProperty _valueProperty;


        static ParameterConfigurationElement() {
            // IsRequired makes a missing attribute a configuration error when the element is
            // loaded.
            _nameProperty = new ConfigurationProperty("name", typeof(string), null, ConfigurationPropertyOptions.IsRequired);
            _valueProperty = new ConfigurationProperty("value", typeof(string), null, ConfigurationPropertyOptions.IsRequired);

            _properties = new ConfigurationPropertyCollection();

            _properties.Add(_nameProperty);
            _properties.Add(_valueProperty);

        }

        protected override ConfigurationPropertyCollection Properties
        {
            get { return _properties; }
        }


        public string Name
        {
            get { return (string)this[_nameProperty]; }
        }

        public string Value
        {
            get { return (string)this[_valueProperty]; }
        }

    }
}
