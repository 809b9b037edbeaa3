using System.IO;
using draraLix.Data.Common;
using Xunit;

namespace draraLix.Tests
{
    /// <summary>One stand-in for every test class that talks to SQL Server.</summary>
    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerStandIn> { }

    static class Aliases
    {
        /// <summary>
        /// The program's way to aim a configured alias at a server known only at run time: the setup
        /// in the cached databaseList section is changed in place, and every reader of the list sees it.
        /// </summary>
        public static DatabaseSetup Point(string alias, string dataSource)
        {
            DatabaseSetup setup = DatabaseSetupListSection.GetSection(true).Databases[alias];
            setup["Data Source"] = dataSource;
            return setup;
        }

        /// <summary>Points the alias at the stand-in and makes its database there once, with the scripts given.</summary>
        public static DatabaseSetup Ensure(SqlServerStandIn server, string alias, params string[] scripts)
        {
            DatabaseSetup setup = Point(alias, server.DataSource);
            if (!setup.DatabaseCreator.DatabaseExists())
                server.CreateDatabase(setup.DatabaseName, scripts);
            return setup;
        }

        public static int Count(this DatabaseSetup setup, string table) =>
            System.Convert.ToInt32(setup.ExecuteScalar("SELECT COUNT(*) FROM " + table));
    }
}
