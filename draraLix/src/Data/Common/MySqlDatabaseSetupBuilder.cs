using System;
using System.Data.Common;

namespace draraLix.Data.Common
{
  /// <summary>
  /// Builds connections to MySQL and MariaDB databases (<see cref="DatabaseType.MySql"/>). Reaches the
  /// MySqlConnector provider only through reflection, by assembly-qualified type names, so the
  /// library builds without referencing that assembly; the program that uses MySql ships it.
  /// </summary>
  internal class MySqlDatabaseSetupBuilder : IDatabaseSetupBuilder
  {
    const string MySqlConnectionStringBuilderClassName =
      "MySqlConnector.MySqlConnectionStringBuilder, MySqlConnector";

    const string MySqlFactoryClassName =
      "MySqlConnector.MySqlConnectorFactory, MySqlConnector";

    DbProviderFactory _factory;
    DbConnectionStringBuilder _connectionStringBuilder;

    public DatabaseType Type
    {
      get { return DatabaseType.MySql; }
    }

    public DbProviderFactory Factory
    {
      get
      {
        if (_factory == null)
        {
          var factoryType = System.Type.GetType(MySqlFactoryClassName, true);
          _factory = (DbProviderFactory)factoryType.GetField("Instance",
            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).GetValue(null);
        }
        return _factory;
      }
    }

    public DbConnectionStringBuilder ConnectionStringBuilder
    {
      get
      {
        EnsureConnectionStringBuilderCreated();
        return _connectionStringBuilder;
      }
    }

    void EnsureConnectionStringBuilderCreated()
    {
      if (_connectionStringBuilder == null)
      {
        System.Type csbType = System.Type.GetType(MySqlConnectionStringBuilderClassName, true);
        _connectionStringBuilder = (DbConnectionStringBuilder)Activator.CreateInstance(csbType);
      }
    }

    /// <summary>
    /// The provider takes the framework's names ("Data Source", "User ID", "Password", "Charset",
    /// "Database") as they are.
    /// </summary>
    public void SetProperty(string name, object value)
    {
      EnsureConnectionStringBuilderCreated();
      _connectionStringBuilder.Add(name, value);
    }

    public object GetProperty(string name)
    {
      EnsureConnectionStringBuilderCreated();
      return _connectionStringBuilder[name];
    }

    public DbCommand CreateTableExistsCommand(string tableName)
    {
      DbParameter param = Factory.CreateParameter();
      param.ParameterName = "@tableName";
      param.Value = tableName;

      DbCommand cmd = Factory.CreateCommand();
      cmd.CommandText = "SELECT 1 FROM information_schema.tables WHERE table_schema=DATABASE() AND table_name=@tableName";
      cmd.Parameters.Add(param);
      return cmd;
    }

    public DbCommand CreateTriggerExistsCommand(string triggerName)
    {
      throw new NotSupportedException();
    }

    public DbCommand CreateStoredProcedureExistsCommand(string procedureName)
    {
      throw new NotSupportedException();
    }

    public void DropDatabase()
    {
      throw new NotSupportedException();
    }
  }
}
