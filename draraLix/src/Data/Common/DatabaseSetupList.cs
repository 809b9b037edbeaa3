using System;
using draraLix.Collections.ObjectModel;
using draraLix.Data.Resources;

namespace draraLix.Data.Common
{
    /// <summary>
    /// Представляет словарь конфигураций подключения (<see cref="DatabaseSetup"/>).
    /// Ключом является свойство <see cref="DatabaseSetup.Name"/>.
    /// </summary>
    public class DatabaseSetupList: DictionaryBase<string, DatabaseSetup>
    {
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DatabaseSetupList"/>.
		/// </summary>
        public DatabaseSetupList()
        {
        }

        /// <summary>
        /// Each configuration entry is turned into a DatabaseSetup here. A bad type or password
        /// throws while the list is being built.
        /// </summary>
        internal DatabaseSetupList(DatabaseSetupElementCollection elementCollection)
        {
            foreach (DatabaseSetupElement element in elementCollection)
            {
                Add(new DatabaseSetup(element));
            }
        }

		/// <summary>
		/// Добавляет конфигурацию подключения <see cref="DatabaseSetup"/> в словарь.
		/// </summary>
		/// <param name="item">
		/// Добавляемая конфигурация подключения.
		/// </param>
        public void Add(DatabaseSetup item)
        {
            // Goes through the AddItem override below, so the key always equals item.Name.
            base.AddItem(item.Name, item);
        }

        /// <summary>
        /// Добавляет элемент с указанным ключом и значением в словарь.
        /// </summary>
        /// <param name="key">
        /// Ключ добавляемого элемента.
        /// </param>
        /// <param name="value">
        /// Добавляемый элемент.
        /// </param>
        protected override void AddItem(string key, DatabaseSetup value)
        {
            // The key must match the setup's Name exactly (ordinal comparison), or the dictionary
            // key and the object would disagree.
            if (key != value.Name)
            {
                throw new ArgumentException(Messages.DatabaseSetupList_KeyValueMismatch);
            }

            base.AddItem(key, value);
        }

        /// <summary>
        /// Устанавливает значение элемента с указанным ключом в словаре.
        /// </summary>
        /// <param name="key">
        /// Ключ добавляемого элемента.
        /// </param>
        /// <param name="value">
        /// Добавляемый элемент.
        /// </param>
        protected override void SetItem(string key, DatabaseSetup value)
        {
            // The same key rule applies when replacing an entry.
            if (key != value.Name)
            {
                throw new ArgumentException(Messages.DatabaseSetupList_KeyValueMismatch);
            }

            base.SetItem(key, value);
        }

        /// <summary>
        /// An unknown name gives null, which callers test for, rather than KeyNotFoundException.
        /// </summary>
        protected override DatabaseSetup GetItem(string key)
        {
            DatabaseSetup value;
            Dictionary.TryGetValue(key, out value);
            return value;
        }
    }
}
