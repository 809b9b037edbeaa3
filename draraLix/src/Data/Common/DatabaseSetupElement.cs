/*
 * Maps one database connection entry of a configuration file onto typed properties: a required
 * name, a required database type string, an optional password format and an unnamed child
 * collection of connection parameters. The property descriptors are built once in the static
 * constructor and returned through Properties, which the configuration system uses to read the
 * element. The name getter supplies the key for DatabaseSetupElementCollection, and the
 * DatabaseSetup constructor reads all four properties to choose a builder and copy the parameters
 * into it.
 */
using System.Configuration;
using draraLix.Configuration;

namespace draraLix.Data.Common
{
    /// <summary>
    /// Элемент файла конфигурации, описывающий одну конфигурацию подключения к базе данных.
    /// </summary>
    public class DatabaseSetupElement : ConfigurationElement
    {
        private static readonly ConfigurationPropertyCollection _properties;
        private static readonly ConfigurationProperty _nameProperty;
        private static readonly ConfigurationProperty _typeProperty;
        private static readonly ConfigurationProperty _parametersProperty;
        private static readonly ConfigurationProperty _passwordFormatProperty;

        /// <summary>
        /// Built once per type, so every element instance shares the same descriptors; "name" and
        /// "type" are required, so the configuration system fails to load an entry that lacks
        /// either.
        /// </summary>
        static DatabaseSetupElement()
        {
            _nameProperty = new ConfigurationProperty("name",
                typeof(string),
                null,
                ConfigurationPropertyOptions.IsRequired);

            _typeProperty = new ConfigurationProperty("type",
                typeof(string),
                null,
                ConfigurationPropertyOptions.IsRequired);

            // Optional attribute with a null default; the PasswordFormat getter turns a missing
            // value into Clear.
            _passwordFormatProperty = new ConfigurationProperty("passwordFormat",
                typeof(PasswordFormat),
                null,
                ConfigurationPropertyOptions.None);

            // The null name together with IsDefaultCollection lets parameter entries sit directly
            // inside the element, with no wrapping child element.
            _parametersProperty = new ConfigurationProperty(null,
                typeof(ParameterConfigurationCollection),
                null,
                ConfigurationPropertyOptions.IsDefaultCollection);

            _properties = new ConfigurationPropertyCollection();
            _properties.Add(_nameProperty);
            _properties.Add(_typeProperty);
            _properties.Add(_parametersProperty);
            _properties.Add(_passwordFormatProperty);
        }

        /// <summary>
        /// Получает коллекцию свойств объекта, которые используются при загрузке элемента.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return _properties;
            }
        }

        /// <summary>
        /// Возвращает имя конфигурации подключения.
        /// </summary>
        public string Name
        {
            get
            {
                return (string)this[_nameProperty];
            }
        }

        /// <summary>
        /// Возвращает тип базы данных.
        /// </summary>
        public string DatabaseType
        {
            get
            {
                return (string)this[_typeProperty];
            }
        }

        /// <summary>
        /// Возвращает параметры подключения к базе данных.
        /// </summary>
        public ParameterConfigurationCollection DatabaseParameters
        {
            get
            {
                return (ParameterConfigurationCollection)this[_parametersProperty];
            }
        }

        /// <summary>
        /// Возвращает способ хранения пароля подключения.
        /// </summary>
        public PasswordFormat PasswordFormat
        {
            get
            {
                object value = this[_passwordFormatProperty];
                // When the indexer gives null, Clear is returned; with Clear, the DatabaseSetup
                // constructor copies the "password" parameter as written and does not try to
                // unscramble it.
                if (value == null)
                {
                    return Common.PasswordFormat.Clear;
                }
                return (PasswordFormat)value;
            }
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DatabaseSetupElement"/>.
        /// </summary>
        public DatabaseSetupElement()
        {
        }
    }
}
