/*
 * Configures SQL Server connections and creates, drops, checks, backs up and restores the database
 * named by Initial Catalog. It uses SqlClient directly through a lazily created
 * SqlConnectionStringBuilder. Every server-side operation connects with the same settings but runs
 * against master, either by swapping the catalog to master or by issuing USE master, because these
 * statements act on the target database from outside it. Drop and restore first clear that
 * connection string's pool so that pooled connections do not keep the database in use. Database
 * names that are spliced into SQL text are bracket-quoted.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using draraLix.IO;
using draraLix.Data.Common;

using log4net;

namespace draraLix.Data.Common
{
    /// <summary>
    /// This class implements the creation of connection strings to access Microsoft SQL Server databases.
    /// </summary>
    internal class MsSqlDatabaseSetupBuilder : IDatabaseSetupBuilder, IDatabaseBackupCreator, IDatabaseCreator
    {
        /// <summary>
        /// The catalog that create, drop and existence checks connect to instead of the target
        /// database.
        /// </summary>
        public const string MASTER_DB_ALIAS = "master";

        private SqlConnectionStringBuilder _connectionStringBuilder;

        readonly ILog _log = LogManager.GetLogger(typeof(MsSqlDatabaseSetupBuilder));

        #region IDatabaseSetupBuilder Members

        public DatabaseType Type
        {
            get { return DatabaseType.MsSql; }
        }

        public DbProviderFactory Factory
        { 
            get { return System.Data.SqlClient.SqlClientFactory.Instance; } 
        }

        public DbConnectionStringBuilder ConnectionStringBuilder
        {
            get {
                this.EnsureConnectionStringBuilderCreated();
                return _connectionStringBuilder;
            }
        }

        private void EnsureConnectionStringBuilderCreated()
        {
            if (_connectionStringBuilder == null)
            {
                _connectionStringBuilder = new SqlConnectionStringBuilder();
            }
        }

        /// <summary>
        /// The names are matched without regard to case. "Database" sets InitialCatalog and
        /// returns, "Charset" is silently ignored, and every other name is added to the builder as
        /// given.
        /// </summary>
        public void SetProperty(string name, object value)
        {
            this.EnsureConnectionStringBuilderCreated();
            // A position of 0 means the name starts with "User" or "Password", so "User ID",
            // "UserName" and "Password" all switch integrated security off before the value is
            // added.
            if (name.IndexOf("User", StringComparison.InvariantCultureIgnoreCase) == 0 || name.IndexOf("Password", StringComparison.InvariantCultureIgnoreCase) == 0)
            {            
                this._connectionStringBuilder.IntegratedSecurity = false;
            }
            else if (String.Compare(name, "Database", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                this._connectionStringBuilder.InitialCatalog = (string)value;
                return;
            }
            else if (String.Compare(name, "Charset", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return;
            }

            _connectionStringBuilder.Add(name, value);
        }

        public object GetProperty(string name)
        {
            this.EnsureConnectionStringBuilderCreated();
            if (String.Compare(name, "Database", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return this._connectionStringBuilder.InitialCatalog;
            }
            return _connectionStringBuilder[name];
        }

        public DbCommand CreateTableExistsCommand(string tableName)
        {
            // Table xtype is 'u' in sysobjects. The command has no connection attached, so the
            // caller must supply one.
            return new SqlCommand("SELECT 1 FROM sysobjects WHERE name=@tableName AND LOWER(xtype)='u'") { Parameters = { new SqlParameter("@tableName", tableName) } };
        }

        public DbCommand CreateTriggerExistsCommand(string triggerName)
        {
            return new SqlCommand("SELECT 1 FROM sysobjects WHERE name=@triggerName AND LOWER(xtype)='tr'") { Parameters = { new SqlParameter("@triggerName", triggerName) } };
        }

        public DbCommand CreateDatabaseCommand(string databaseName)
        {
            return new SqlCommand("CREATE DATABASE " + QuoteIdentifier(databaseName));
        }

        public DbCommand CreateStoredProcedureExistsCommand(string procedureName)
        {
            return new SqlCommand("SELECT 1 FROM sysobjects WHERE name=@procedureName AND LOWER(xtype)='p'") { Parameters = { new SqlParameter("@procedureName", procedureName) } };
        }

        /// <summary>
        /// The pool is cleared using the target's connection string before the catalog is switched,
        /// because those are the pooled connections that would block the drop.
        /// </summary>
        public void DropDatabase()
        {
            DbConnection conn = Factory.CreateConnection();
            conn.ConnectionString = ConnectionStringBuilder.ToString();
            // We cannot drop a database to which we are connected, nor one that pooled connections use.
            SqlConnection.ClearPool((SqlConnection)conn);
            conn.ConnectionString = new SqlConnectionStringBuilder(conn.ConnectionString) { InitialCatalog = MASTER_DB_ALIAS }.ToString();
            conn.Open();

            string sql = "DROP DATABASE " + QuoteIdentifier(DatabaseName);
            using (conn)
            using (DbCommand thisCmd = Factory.CreateCommand())
            {
                thisCmd.CommandText = sql;
                thisCmd.CommandType = CommandType.Text;
                thisCmd.Connection = conn;
                thisCmd.ExecuteScalar();
            }
        }

        #endregion

        public string DatabaseName
        {
            // Reads the catalog back from the builder, which SetProperty("Database", ...) fills
            // through InitialCatalog.
            get { return this.ConnectionStringBuilder["Initial catalog"].ToString(); }
        }

        /// <summary>
        /// Any closing bracket is doubled, so "my]db" becomes "[my]]db]", and a null name becomes
        /// "[]".
        /// </summary>
        private static string QuoteIdentifier(string identifier)
        {
            return "[" + (identifier ?? String.Empty).Replace("]", "]]") + "]";
        }

        #region IDatabaseBackupCreator Members

        /// <summary>
        /// Connects with the configured settings, switches to master, and then backs up to the file
        /// in the options. Any failure is rethrown as DatabaseBackupException naming the database.
        /// </summary>
        public void BackupDatabase(DatabaseBackupOptions backupOptions)
        {
            try
            {
                using (DbConnection connection = this.Factory.CreateConnection())
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        connection.ConnectionString = this.ConnectionStringBuilder.ConnectionString;
                        connection.Open();
                        command.CommandText = "USE master";
                        command.ExecuteNonQuery();

                        command.CommandText = "BACKUP DATABASE @databaseName TO DISK=@fileName";
                        command.AddParameter("@databaseName", this.DatabaseName);
                        command.AddParameter("@fileName", backupOptions.FileName);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DatabaseBackupException(String.Format(Resources.Messages.DatabaseBackupCreator_BackupError, this.DatabaseName), ex);
            }
        }

        public void RestoreDatabase(DatabaseRestoreOptions restoreOptions)
        {
            try
            {
                using (DbConnection connection = this.Factory.CreateConnection())
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        connection.ConnectionString = this.ConnectionStringBuilder.ConnectionString;
                        // Pooled connections would keep the database in use.
                        SqlConnection.ClearPool((SqlConnection)connection);
                        connection.Open();

						command.CommandText = "USE master";
						command.ExecuteNonQuery();

						command.CommandText = "RESTORE DATABASE @databaseName FROM DISK=@fileName";
						command.AddParameter("@databaseName", this.DatabaseName);
						command.AddParameter("@fileName", restoreOptions.FileName);
						command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DatabaseBackupException(String.Format(Resources.Messages.DatabaseBackupCreator_RestoreError, this.DatabaseName), ex);
            }
        }
        #endregion

        #region IDatabaseCreator Members

        /// <summary>
        /// Connects to master and looks for the name in sys.databases. Any returned row means the
        /// database exists, and no row returns false.
        /// </summary>
        public bool DatabaseExists()
        {
            DbConnection conn = Factory.CreateConnection();

            SqlConnectionStringBuilder temp = new SqlConnectionStringBuilder(this.ConnectionStringBuilder.ToString());
            temp.InitialCatalog = MASTER_DB_ALIAS;

            conn.ConnectionString = temp.ToString();
            conn.Open();

            string sql = "select * from sys.databases where NAME=@databaseName";
            using (conn)
            using (DbCommand thisCmd = Factory.CreateCommand())
            {
                thisCmd.CommandText = sql;
                thisCmd.CommandType = CommandType.Text;
                thisCmd.Connection = conn;
                thisCmd.AddParameter("@databaseName", DatabaseName);
                var result = thisCmd.ExecuteScalar();

                if (result != null) return true;
                else return false;
            }
        }

        /// <summary>
        /// Builds the statement from the quoted DatabaseName and runs it from master, because the
        /// target catalog does not exist yet.
        /// </summary>
        public void CreateDatabase()
        {
            DbConnection conn = Factory.CreateConnection();
            conn.ConnectionString = ConnectionStringBuilder.ToString();
            // We cannot create a database to which we are connected.
            conn.ConnectionString = new SqlConnectionStringBuilder(conn.ConnectionString) { InitialCatalog = MASTER_DB_ALIAS }.ToString();
            conn.Open();
            
            string sql = "CREATE DATABASE " + QuoteIdentifier(DatabaseName);
            using (conn)
            using (DbCommand thisCmd = Factory.CreateCommand())
            {
                thisCmd.CommandText = sql;
                thisCmd.CommandType = CommandType.Text;
                thisCmd.Connection = conn;
                thisCmd.ExecuteScalar();
            }
        }

        #endregion
    }
}
