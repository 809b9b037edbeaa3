using System.Data.Common;

namespace draraLix.Data.Common
{
    /// <summary>
    /// Builds up the specifics of connecting to a type of RDBMS
    /// for use with <see cref="DatabaseSetup"/> class.
    /// </summary>
    public interface IDatabaseSetupBuilder
    {
        /// <summary>
        /// Gets the kind of database management system this instance supports.
        /// </summary>
        DatabaseType Type { get; }

        /// <summary>
        /// Gets the <see cref="DbProviderFactory"/> that provides infrastructure classes needed to interface
        /// with the RDBMS identified by <see cref="Type"/> property.
        /// </summary>
        DbProviderFactory Factory { get; }

        /// <summary>
        /// Gets the instance of connection string builder for the database type supported by this class.
        /// </summary>
        DbConnectionStringBuilder ConnectionStringBuilder { get; }

        /// <summary>
        /// Sets database parameter by its name on <see cref="ConnectionStringBuilder"/>.
        /// When possible, the method should use <see cref="DbConnectionStringBuilder.this[string]"/> indexer,
        /// but it could also use reflection for the properties specific to the particular database type.
        /// Use this method to support ORM tools that accept configurable database parameters.
        /// </summary>
        /// <param name="name">Name of the connection string parameter.</param>
        /// <param name="value">Value of the parameter.</param>
        void SetProperty(string name, object value);

        /// <summary>
        /// Gets the property of the connection string by its <paramref name="name"/>.
        /// This method should be overridden on the specific database strategy when the properties
        /// of the connection string are not present on core DbConnectionStringBuilder class.
        /// </summary>
        /// <param name="name">Name of the parameter to retrieve.</param>
        /// <returns>Value of the property of the connection string.</returns>
        object GetProperty(string name);

        /// <summary>
        /// Creates a database constraint statement used for checking whether a table exists.
        /// </summary>
        /// <param name="tableName">Name of the table to check for existence.</param>
        /// <returns>An instance of <see cref="DbCommand"/> with Text property set to the correct statement for
        /// the <see cref="Type"/> of the database.</returns>
        DbCommand CreateTableExistsCommand(string tableName);

        /// <summary>
        /// Creates a database constraint statement used for checking whether a trigger exists.
        /// </summary>
        /// <param name="triggerName">Name of the trigger to check for existence.</param>
        /// <returns>An instance of <see cref="DbCommand"/> with Text property set to the correct statement for
        /// the <see cref="Type"/> of the database.</returns>
        DbCommand CreateTriggerExistsCommand(string triggerName);

        /// <summary>
        /// Creates a database constraint statement used for checking whether a stored procedure exists.
        /// </summary>
        /// <param name="procedureName">Name of the stored procedure to check for existence.</param>
        /// <returns>An instance of <see cref="DbCommand"/> with Text property set to the correct statement for
        /// the <see cref="Type"/> of the database.</returns>
        DbCommand CreateStoredProcedureExistsCommand(string procedureName);

        /// <summary>
        /// Drops the database entirely. Dangerous!! Use with extreme caution!!
        /// </summary>
        void DropDatabase();
    }
}
