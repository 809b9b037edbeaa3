/*
 * Declares a contract that maps a database name string to its DatabaseSetup.
 */
namespace draraLix.Data.Common
{
    public interface IDatabaseSetupResolver
    {
        DatabaseSetup ResolveDatabaseSetup(string database);
    }
}
