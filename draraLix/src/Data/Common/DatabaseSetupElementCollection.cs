using System.Configuration;

namespace draraLix.Data.Common
{
    /// <summary>
    /// Коллекция элементов файла конфигурации <see cref="DatabaseSetupElement"/>.
    /// </summary>
    [ConfigurationCollection(typeof(DatabaseSetupElement),
        AddItemName = "databaseSetup",
        CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class DatabaseSetupElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Возвращает элемент по индексу.
        /// </summary>
        /// <param name="index">
        /// Индекс элемента.
        /// </param>
        public DatabaseSetupElement this[int index]
        {
            get
            {
                return (DatabaseSetupElement)BaseGet(index);
            }
        }

        /// <summary>
        /// Возвращает элемент по имени конфигурации подключения.
        /// </summary>
        /// <param name="name">
        /// Имя конфигурации подключения.
        /// </param>
        public new DatabaseSetupElement this[string name]
        {
            get
            {
                // Returns null when no element has this name.
                return (DatabaseSetupElement)BaseGet(name);
            }
        }

        /// <summary>
        /// Возвращает тип коллекции.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        /// <summary>
        /// Возвращает имя элемента коллекции в файле конфигурации.
        /// </summary>
        protected override string ElementName
        {
            get
            {
                return "databaseSetup";
            }
        }

        /// <summary>
        /// Создает новый элемент коллекции.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new DatabaseSetupElement();
        }

        /// <summary>
        /// Возвращает ключ указанного элемента.
        /// </summary>
        /// <param name="element">
        /// Элемент коллекции.
        /// </param>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // The key is the name attribute, so two entries with the same name clash when the file
            // is loaded.
            return ((DatabaseSetupElement)element).Name;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DatabaseSetupElementCollection"/>.
        /// </summary>
        public DatabaseSetupElementCollection()
        {
        }
    }
}
