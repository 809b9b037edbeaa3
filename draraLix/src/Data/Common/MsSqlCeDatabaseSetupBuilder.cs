/*
 * Configures SQL Server CE databases, which live in a single file, and creates, deletes, backs up
 * and restores that file. The provider factory, the connection string builder and the engine type
 * are all loaded by name through reflection, so the SQL Server CE assembly is needed only at run
 * time. The "Data Source" key is the database file path: the existence check, creation, deletion,
 * backup and restore all read it from the builder. SetProperty has to run before the members that
 * read the builder field directly, because only ConnectionStringBuilder, SetProperty and
 * GetProperty create it.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Reflection;
using draraLix.IO;
using draraLix.Data.Common;

using log4net;

namespace draraLix.Data.Common
{
    /// <summary>
    /// This class implements the creation of connection strings to access Microsoft SQL Server CE 4.0 databases.
    /// </summary>
    public class MsSqlCeDatabaseSetupBuilder : IDatabaseSetupBuilder, IDatabaseCreator, IDatabaseBackupCreator
    {
        /// <summary>
        /// Type names resolved at run time: the connection string builder, the provider factory and
        /// the engine used to create database files.
        /// </summary>
        private const string MsSqlCeConnectionStringBuilderClassName = "System.Data.SqlServerCe.SqlCeConnectionStringBuilder, System.Data.SqlServerCe";
        private const string MsSqlCeClientFactoryClassName = "System.Data.SqlServerCe.SqlCeProviderFactory, System.Data.SqlServerCe";        
        private const string MsSqlCeEngineClassName = "System.Data.SqlServerCe.SqlCeEngine, System.Data.SqlServerCe";

		private DbProviderFactory _factory;
		private DbConnectionStringBuilder _connectionStringBuilder;

        readonly ILog _log = LogManager.GetLogger(typeof(MsSqlCeDatabaseSetupBuilder));
        #region IDatabaseSetupBuilder Members

        public DatabaseType Type
        {
            get { return DatabaseType.MsSqlCe; }
        }

        public DbProviderFactory Factory 
        { 
            get 
            {
                Type msSqlCeClientFactoryType = System.Type.GetType(MsSqlCeClientFactoryClassName, false);

				// The factory is taken from the provider's static Instance field on first access
				// and cached afterwards.
				if (_factory == null)
				{
					_factory = (DbProviderFactory)msSqlCeClientFactoryType.GetField("Instance", BindingFlags.Static | BindingFlags.Public).GetValue(null);
				}
				return _factory; 
            }
        }

        public DbConnectionStringBuilder ConnectionStringBuilder
        {
            get
            {
                this.EnsureConnectionStringBuilderCreated();
                return _connectionStringBuilder;
            }
        }

        public void SetProperty(string name, object value)
        {
            this.EnsureConnectionStringBuilderCreated();
            // Alias for Data Source property
            if (name.Equals("Database", StringComparison.OrdinalIgnoreCase))
                name = "Data Source";

            if (name.Equals("Data Source", StringComparison.OrdinalIgnoreCase) && value != null)
            {
                // A non-null data source goes through the path type's ExpandEnvironmentVariablesEx
                // and GetFullPathRelativeToEntryAssembly, and the builder stores the resulting
                // string rather than the raw input.
                draraLix.IO.Path path = value.ToString();
                path = path.ExpandEnvironmentVariablesEx();
                value = path.GetFullPathRelativeToEntryAssembly().ToString();
            }

            _connectionStringBuilder.Add(name, value);
        }

        public object GetProperty(string name)
        {
            this.EnsureConnectionStringBuilderCreated();
            // Alias for Data Source property
            if (name.Equals("Database", StringComparison.OrdinalIgnoreCase))
                name = "Data Source";
            return _connectionStringBuilder[name];
        }

        /// <summary>
        /// Both sides are lowered, so "Orders" and "ORDERS" match the same table. The command has
        /// no connection attached.
        /// </summary>
        public DbCommand CreateTableExistsCommand(string tableName) {
            DbCommand command = Factory.CreateCommand();
            command.CommandText = "SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE (LOWER(TABLE_NAME) = LOWER(@tableName))";

            DbParameter param = Factory.CreateParameter();
            param.ParameterName = "@tableName";
            param.Value = tableName;
            command.Parameters.Add(param);
            return command;
        }

        public DbCommand CreateTriggerExistsCommand(string triggerName)
        {
            throw new NotSupportedException();
        }

        public DbCommand CreateStoredProcedureExistsCommand(string procedureName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Deletes the database file. It throws FileNotFoundException if the file is absent, and
        /// IOException if the file still exists after the delete.
        /// </summary>
        public void DropDatabase()
        {
            // The file path is read from the "Data Source" key, so other keys in the connection
            // string do not affect it.
            string dbFileName = (string)ConnectionStringBuilder["Data Source"];

            if (File.Exists(dbFileName)) {
                File.Delete(dbFileName);
                if (File.Exists(dbFileName)) {
                    throw new IOException(string.Format(Resources.Messages.FilePersisted_ErrorMessage, dbFileName));
                }
            } else {
                throw new FileNotFoundException(string.Format(Resources.Messages.FileNotFound_ErrorMessage, dbFileName));
            }
        }

        #endregion

        /// <summary>
        /// Reads the field without creating the builder, so SetProperty or ConnectionStringBuilder
        /// must have run before this and the members that use it.
        /// </summary>
        private string GetDatabaseFileName()
        {
            return (string)this._connectionStringBuilder["Data Source"];
        }

        #region IDatabaseCreator Members

        public bool DatabaseExists()
        {
            return File.Exists(this.GetDatabaseFileName());
        }

        /// <summary>
        /// The engine is created through reflection from the current connection string, and its
        /// CreateDatabase method is called, which builds the file named by Data Source.
        /// </summary>
        private void CreateDatabase(string databasePath)
        {
            Type sqlCeEngineType = System.Type.GetType(MsSqlCeEngineClassName, true);
            object sqlCeEngine = Activator.CreateInstance(sqlCeEngineType, this.ConnectionStringBuilder.ConnectionString);
            MethodInfo createDatabaseMethod = sqlCeEngineType.GetMethod("CreateDatabase");
            createDatabaseMethod.Invoke(sqlCeEngine, null);
        }

        public void CreateDatabase()
        {
            this.CreateDatabase(this.GetDatabaseFileName());
        }

        public string DatabaseName
        {
            get { return this.GetDatabaseFileName(); }
        }

        #endregion

        #region IDatabaseBackupCreator Members

        /// <summary>
        /// Copies the database file to the backup path and honours the overwrite flag. Any failure
        /// is wrapped in DatabaseBackupException naming the file without its extension, so
        /// "C:\data\app.sdf" is reported as "app".
        /// </summary>
        public void BackupDatabase(DatabaseBackupOptions backupOptions)
        {
            try
            {
                File.Copy(this.GetDatabaseFileName(), backupOptions.FileName, backupOptions.OverwriteBackupFile);
            }
            catch (Exception ex)
            {
                throw new DatabaseBackupException(String.Format(Resources.Messages.DatabaseBackupCreator_BackupError, 
                                                                System.IO.Path.GetFileNameWithoutExtension(this.DatabaseName)), ex);
            }
        }

        /// <summary>
        /// The backup file is copied over the database file, always overwriting it. Failures are
        /// wrapped in the same way as for backup.
        /// </summary>
        public void RestoreDatabase(DatabaseRestoreOptions restoreOptions)
        {
            try
            {
                File.Copy(restoreOptions.FileName, this.GetDatabaseFileName(), true);
            }
            catch (Exception ex)
            {
                throw new DatabaseBackupException(String.Format(Resources.Messages.DatabaseBackupCreator_RestoreError, 
                                                                System.IO.Path.GetFileNameWithoutExtension(this.DatabaseName)), ex);
            }
        }

        /// <summary>
        /// Passing true to GetType makes a missing SQL Server CE assembly throw at first use.
        /// </summary>
        private void EnsureConnectionStringBuilderCreated()
        {
            if (_connectionStringBuilder == null)
            {
                Type builderClass = System.Type.GetType(MsSqlCeConnectionStringBuilderClassName, true);
                _connectionStringBuilder = (DbConnectionStringBuilder)Activator.CreateInstance(builderClass);
            }
        }
        #endregion
    }
}
