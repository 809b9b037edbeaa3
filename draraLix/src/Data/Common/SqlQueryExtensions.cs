using log4net;

namespace draraLix.Data.Common
{
    /// <summary>
    /// Metody rozšiřující možnosti SqlQuery.
    /// </summary>
    public static class SqlQueryExtensions
    {
        /// <summary>
        /// Zaloguje příkaz prievel se stringem DEBUG
        /// </summary>
        /// <param name="log">Loger.</param>
        /// <param name="query">Query</param>
        public static void Debug(this ILog log, SqlQuery query)
        {
            // Every level formats the query through ToLogString before passing it on. The string
            // is built even when log4net has that level disabled.
            log.Debug(query.ToLogString());
        }

        /// <summary>
        /// Zaloguje příkaz prievel se stringem INFO
        /// </summary>
        /// <param name="log">Loger.</param>
        /// <param name="query">Query</param>
        public static void Info(this ILog log, SqlQuery query)
        {
            // Same as Debug, logged at INFO level.
            log.Info(query.ToLogString());
        }

        /// <summary>
        /// Zaloguje příkaz prievel se stringem WARN
        /// </summary>
        /// <param name="log">Loger.</param>
        /// <param name="query">Query</param>
        public static void Warn(this ILog log, SqlQuery query)
        {
            // Same as Debug, logged at WARN level.
            log.Warn(query.ToLogString());
        }

        /// <summary>
        /// Zaloguje příkaz prievel se stringem ERROR
        /// </summary>
        /// <param name="log">Loger.</param>
        /// <param name="query">Query</param>
        public static void Error(this ILog log, SqlQuery query)
        {
            // Same as Debug, logged at ERROR level.
            log.Error(query.ToLogString());
        }

        /// <summary>
        /// Zaloguje příkaz prievel se stringem FATAL
        /// </summary>
        /// <param name="log">Loger.</param>
        /// <param name="query">Query</param>
        public static void Fatal(this ILog log, SqlQuery query)
        {
            // Same as Debug, logged at FATAL level.
            log.Fatal(query.ToLogString());
        }
    }
}
