using draraLix.Data.Common;

namespace draraLix.Data.Provider
{
    /// <summary>
    /// The database type codes of the Patriot MODULES.MODULE_DB_TYPE column (a smallint). The
    /// column holds <see cref="DatabaseType"/> values, so each code is the value of its member.
    /// </summary>
    public static class DatabaseProviderType
    {
        public const short MySql = (short)DatabaseType.MySql;

        public const short SqlServer = (short)DatabaseType.MsSql;

        public const short MsSqlCe = (short)DatabaseType.MsSqlCe;
    }
}
