using System;

namespace draraLix.Data.Common
{
	/// <summary>
	/// Опции создания резервной копии базы данных.
	/// </summary>
    public class DatabaseBackupOptions
    {
        /// <summary>
        /// Starts empty rather than null so the getter never returns null; the setter keeps that
        /// rule.
        /// </summary>
        private string _fileName = string.Empty;

        /// <summary>
        /// Имя файла резервной копии базы данных.
        /// </summary>
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                // Null is rejected, but an empty string is accepted here.
                if (value == null)
                {
                    throw new ArgumentNullException("FileName");
                }
                _fileName = value;
            }
        }

		/// <summary>
		/// Возвращает или задает значение, указывающее, что если файл резервной копии
		/// уже существует, он будет перезаписан.
		/// </summary>
		public bool OverwriteBackupFile
		{
			get;
			set;
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DatabaseBackupOptions"/>.
		/// </summary>
		public DatabaseBackupOptions()
		{
			// A backup file that already exists is overwritten unless the caller turns this off.
			OverwriteBackupFile = true;
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DatabaseBackupOptions"/>
		/// с указанием имени файла резервной копии базы данных.
		/// </summary>
		/// <param name="fileName">
		/// Имя файла резервной копии базы данных.
		/// </param>
        public DatabaseBackupOptions(string fileName)
            : this()
        {
            // Goes through the property setter, so a null file name throws ArgumentNullException
            // here too.
            FileName = fileName;
        }
    }
}
