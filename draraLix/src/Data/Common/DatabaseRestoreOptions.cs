namespace draraLix.Data.Common
{
    /// <summary>
    /// Опции восстановления резервной копии базы данных.
    /// </summary>
    public class DatabaseRestoreOptions
    {
        /// <summary>
        /// Имя файла резервной копии базы данных.
        /// </summary>
        public string FileName
        {
            // Unlike the backup options, this name is not checked and may be null.
            get;
            set;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DatabaseRestoreOptions"/>.
        /// </summary>
        public DatabaseRestoreOptions()
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DatabaseRestoreOptions"/>
        /// с указанием имени файла резервной копии базы данных.
        /// </summary>
        /// <param name="fileName">
        /// Имя файла резервной копии базы данных.
        /// </param>
        public DatabaseRestoreOptions(string fileName)
        {
            // Stored as given, with no null check.
            FileName = fileName;
        }
    }
}
