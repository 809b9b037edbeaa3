/*
 * Builds Firebird/Interbase connection settings and existence-check commands without a
 * compile-time reference to the Firebird client. The provider factory and the connection string
 * builder are both loaded by type name through reflection and created lazily on first use, then
 * kept on the instance. Property get and set go through the same builder. The name "Database" is
 * treated as "Initial Catalog" in both directions. The commands it builds have no connection
 * attached, and dropping a database or checking for a stored procedure is not supported.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;

namespace draraLix.Data.Common
{
    class InterbaseDatabaseSetupBuilder : IDatabaseSetupBuilder
    {
        /// <summary>
        /// Assembly-qualified names, resolved at run time so that the Firebird client assembly only
        /// has to be present when this builder is used.
        /// </summary>
        private const string InterbaseConnectionStringBuilderClassName = "FirebirdSql.Data.FirebirdClient.FbConnectionStringBuilder, FirebirdSql.Data.FirebirdClient";
        private const string InterbaseClientFactoryClassName = "FirebirdSql.Data.FirebirdClient.FirebirdClientFactory, FirebirdSql.Data.FirebirdClient";

        private DbProviderFactory _factory;
        private DbConnectionStringBuilder _connectionStringBuilder;

        #region IDatabaseSetupBuilder Members

        public DatabaseType Type
        {
            get { return DatabaseType.Interbase; }
        }

        public DbProviderFactory Factory
        { 
            get 
            {
                Type interbaseClientFactoryType = System.Type.GetType(InterbaseClientFactoryClassName, false);

                if (_factory == null)
                {
                    // The provider's static public Instance field is read once and cached for
                    // later calls.
                    _factory = (DbProviderFactory) interbaseClientFactoryType.GetField("Instance", BindingFlags.Static | BindingFlags.Public).GetValue(null);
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

        /// <summary>
        /// Passing true to GetType makes a missing Firebird assembly throw here rather than leave
        /// the builder null.
        /// </summary>
        private void EnsureConnectionStringBuilderCreated()
        {
            if (_connectionStringBuilder == null)
            {
                Type builderClass = System.Type.GetType(InterbaseConnectionStringBuilderClassName, true);
                _connectionStringBuilder = (DbConnectionStringBuilder) Activator.CreateInstance(builderClass);
            }
        }

        public void SetProperty(string name, object value)
        {
            this.EnsureConnectionStringBuilderCreated();
            // For example, SetProperty("database", "x.fdb") stores the value under "Initial
            // Catalog".
            if (name.Equals("Database", StringComparison.OrdinalIgnoreCase))
                name = "Initial Catalog";
            _connectionStringBuilder.Add(name, value);
        }

        public object GetProperty(string name)
        {
            this.EnsureConnectionStringBuilderCreated();
            if (name.Equals("Database", StringComparison.OrdinalIgnoreCase))
                name = "Initial Catalog";
            return _connectionStringBuilder[name];
        }

        public DbCommand CreateTableExistsCommand(string tableName)
        {
            DbParameter tableNameParam = Factory.CreateParameter();
            tableNameParam.ParameterName = "@tableName";
            // The name is upper-cased before the lookup, so "orders" is searched for as "ORDERS"
            // in RDB$RELATIONS.
            tableNameParam.Value = tableName.ToUpper();

            // The command is created without a connection, so the caller has to attach one before
            // running it.
            DbCommand command = Factory.CreateCommand();
            command.CommandText = "SELECT 1 FROM RDB$RELATIONS WHERE RDB$RELATION_NAME=@tableName;";
            command.Parameters.Add(tableNameParam);

            return command;
        }

        public DbCommand CreateTriggerExistsCommand(string triggerName)
        {
            DbParameter triggerNameParam = Factory.CreateParameter();
            triggerNameParam.ParameterName = "@triggerName";
            // Upper-cased in the same way as table names before matching RDB$TRIGGER_NAME.
            triggerNameParam.Value = triggerName.ToUpper();

            DbCommand command = Factory.CreateCommand();
            command.CommandText = "SELECT 1 FROM RDB$TRIGGERS WHERE RDB$TRIGGER_NAME=@triggerName;";
            command.Parameters.Add(triggerNameParam);

            return command;
        }

        public DbCommand CreateStoredProcedureExistsCommand(string procedureName)
        {
            throw new NotSupportedException();
        }

        public void DropDatabase()
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
