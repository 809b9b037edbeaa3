using System.Configuration;
using draraLix.Data.Resources;

namespace draraLix.Data.Common
{
    /// <summary>
    /// Представляет раздел файла конфигурации, который содержит настройки подключений к базам данных.
    /// Этот класс предоставляет удобный способ загрузки конфигурации подключения из файла панели и
    /// создания объекта <see cref="DatabaseSetup"/> для использования его в качестве словаря  <see cref="DatabaseSetupList"/>.
    /// </summary>
    public class DatabaseSetupListSection : ConfigurationSection
    {
        /// <summary>
        /// Name used by the GetSection overloads that take no name.
        /// </summary>
        private const string _defaultSectionName = "databaseList";

        private static readonly ConfigurationPropertyCollection _properties;
        private static readonly ConfigurationProperty _databasesProperty;

        static DatabaseSetupListSection()
        {
            _databasesProperty = new ConfigurationProperty(null,
                typeof(DatabaseSetupElementCollection),
                null,
                ConfigurationPropertyOptions.IsDefaultCollection);

            _properties = new ConfigurationPropertyCollection();
            _properties.Add(_databasesProperty);
        }

        DatabaseSetupList _databaseList;

        /// <summary>
        /// Возвращает данные раздела файла конфигурации по для указанного имени.
        /// </summary>
        /// <param name="name">
        /// Имя раздела файла конфигурации.
        /// </param>
        /// <param name="throwIfDoesNotExist">
        /// Если задано значение <b>false</b>, ошибка не генерируется, если раздел не существует.
        /// Если задано значение <b>true</b>, генерируется ошибка, если раздел не существует.
        /// </param>
        public static DatabaseSetupListSection GetSection(string name, bool throwIfDoesNotExist)
        {
            // The cast throws InvalidCastException if a section with this name is registered with
            // a different handler type.
            DatabaseSetupListSection section = (DatabaseSetupListSection)ConfigurationManager.GetSection(name);
            if (section == null)
            {
                if (throwIfDoesNotExist)
                {
                    throw new ConfigurationErrorsException(string.Format(
                        Messages.DatabaseSetupListSection_NotFound, name));
                }
            }
            // Returns null when the section is missing and throwIfDoesNotExist is false.
            return section;
        }

        /// <summary>
        /// Возвращает данные раздела файла конфигурации по для указанного имени.
        /// </summary>
        /// <param name="name">
        /// Имя раздела файла конфигурации.
        /// </param>
        public static DatabaseSetupListSection GetSection(string name)
        {
            return GetSection(name, false);
        }

        /// <summary>
        /// Возвращает данные раздела файла конфигурации с именем по умолчанию (databaseList).
        /// </summary>
        /// <param name="throwIfDoesNotExist">
        /// Если задано значение <b>false</b>, ошибка не генерируется, если раздел не существует.
        /// Если задано значение <b>true</b>, генерируется ошибка, если раздел не существует.
        /// </param>
        public static DatabaseSetupListSection GetSection(bool throwIfDoesNotExist)
        {
            return GetSection(_defaultSectionName, throwIfDoesNotExist);
        }

        /// <summary>
        /// Возвращает данные раздела файла конфигурации с именем по умолчанию (databaseList).
        /// </summary>
        public static DatabaseSetupListSection GetSection()
        {
            return GetSection(_defaultSectionName, false);
        }

        /// <summary>
        /// Получает коллекцию свойств объекта, которые используются при загрузке раздела.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return _properties;
            }
        }

        /// <summary>
        /// Возвращает словарь конфигураций подключения.
        /// </summary>
        public DatabaseSetupList Databases
        {
            get
            {
                // The list is built once per section object, on first access. The setups it holds,
                // including decrypted passwords, are then reused by every caller.
                if (_databaseList == null)
                {
                    var list = new DatabaseSetupList(
                        (DatabaseSetupElementCollection)this[_databasesProperty]);
                    // If two threads race, the first list stored wins; the other one is dropped
                    // without being disposed.
                    System.Threading.Interlocked.CompareExchange(ref _databaseList, list, null);
                }
                return _databaseList;
            }
        }
    }
}
