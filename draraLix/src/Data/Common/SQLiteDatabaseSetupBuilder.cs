/*
 * Builds SQLite connection settings and commands without a compile-time reference to
 * System.Data.SQLite: the provider factory and the connection string builder are found by
 * assembly-qualified type name, created through reflection and cached. Only the table-exists check
 * is implemented; the other database operations throw NotSupportedException.
 */
using System;
using System.Data.Common;

namespace draraLix.Data.Common
{
  internal class SQLiteDatabaseSetupBuilder : IDatabaseSetupBuilder, IDatabaseCreator
  {
    const string SQLiteConnectionStringBuilderClassName =
      "System.Data.SQLite.SQLiteConnectionStringBuilder, System.Data.SQLite";

    const string SQLiteFactoryClassName =
      "System.Data.SQLite.SQLiteFactory, System.Data.SQLite";

    DbProviderFactory _factory;
    DbConnectionStringBuilder _connectionStringBuilder;

    public DatabaseType Type
    {
      get { return DatabaseType.SQLite; }
    }

    public DbProviderFactory Factory
    {
      get
      {
        var factoryType = System.Type.GetType(SQLiteFactoryClassName, false);
        if (_factory == null)
        {
          // The public static Instance field of the factory type is read once and kept for later
          // calls.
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
        // Passing true makes a missing System.Data.SQLite assembly fail here with an exception
        // from Type.GetType.
        System.Type csbType = System.Type.GetType(SQLiteConnectionStringBuilderClassName, true);
        _connectionStringBuilder = (DbConnectionStringBuilder)Activator.CreateInstance(csbType);
      }
    }

    public void SetProperty(string name, object value)
    {
      EnsureConnectionStringBuilderCreated();
      // SQLite names its file setting Data Source, so a generic Database property, in any letter
      // case, is stored and read under that key.
      if (name.Equals("Database", StringComparison.OrdinalIgnoreCase))
      {
        name = "Data Source";
      }
      _connectionStringBuilder.Add(name, value);
    }

    public object GetProperty(string name)
    {
      EnsureConnectionStringBuilderCreated();
      if (name.Equals("Database", StringComparison.OrdinalIgnoreCase))
      {
        name = "Data Source";
      }
      return _connectionStringBuilder[name];
    }



    public DbCommand CreateTableExistsCommand(string tableName)
    {
      DbParameter param = Factory.CreateParameter();
      param.ParameterName = "@tableName";
      param.Value = tableName.ToUpper();

      DbCommand cmd = Factory.CreateCommand();
      // Both sides are lower-cased in SQL, so the upper-casing above does not affect the match;
      // the query returns a row with 1 only when a table of that name exists. The command is
      // returned without a connection.
      cmd.CommandText = "SELECT 1 FROM sqlite_master WHERE lower(name)=lower(@tableName) AND type='table'";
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

    public bool DatabaseExists()
    {
      throw new NotSupportedException();
    }

    public void CreateDatabase()
    {
      throw new NotSupportedException();
    }
  }
}
