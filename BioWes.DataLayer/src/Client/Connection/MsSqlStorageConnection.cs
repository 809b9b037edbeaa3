/*
 * Connects the protocol storage to a SQL Server database and answers its access questions. Either
 * constructor ends with a DatabaseSetup and an IdentitySerializer whose IdentityLoader reads from
 * that same setup. HasRightsForProperty and GetAccessLevel handle ProtocolTemplate and Protocol
 * objects by asking a DatabaseCommunicator for the access of CurrentUser, which is taken from the
 * framework's user manager. SelectLastIdentity reads @@IDENTITY through a TransactionManager, so
 * that it sees the insert made on the shared connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using draraLix.ApplicationFramework4;
using draraLix.Data.Common;
using BioWes.DataLayer.Client.Access;
using BioWes.DataLayer.Client.Authentication;
using BioWes.DataLayer.Logs;
using BioWes.DataLayer.Transactions;
using log4net;

namespace BioWes.DataLayer.Client.Connection
{
    /// <summary>
    /// Connection to SqlExpress database.
    /// </summary>
    public class MsSqlStorageConnection : ProtocolStorageConnection
    {
        /// <summary>
        /// Subclasses replace Log with their own logger; this field backs only this class's
        /// version.
        /// </summary>
        private ILog _log = LogManager.GetLogger(typeof (MsSqlStorageConnection));
        /// <summary>
        /// Loger.
        /// </summary>
        protected virtual ILog Log
        {
            get { return _log; }
        }

        internal IAppFramework AppFramework { get; private set; }

        #region Construction

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="appFramework">AppFramework, na kterem se operace zakladaji.</param>
        /// <param name="serverInstance">Jmeno instance SQLServeru</param>
        /// <param name="databaseName">Jmeno DB na instanci.</param>
        /// <param name="user">Uživatelské jméno.</param>
        /// <param name="password">Heslo.</param>
        public MsSqlStorageConnection(IAppFramework appFramework, string serverInstance,
                                         string databaseName, string user, string password)
        {
            AppFramework = appFramework;

            // The four values are added to the connection string exactly as passed.
            DatabaseSetup = new DatabaseSetup("SQL_DATABASE", DatabaseType.MsSql);
            DatabaseSetup.ConnectionString.Add("Server", serverInstance);
            DatabaseSetup.ConnectionString.Add("Initial Catalog", databaseName);
            DatabaseSetup.ConnectionString.Add("User ID", user);
            DatabaseSetup.ConnectionString.Add("Password", password);

            // The serializer is built only after DatabaseSetup is complete, so identity lookups
            // use the same database as this connection.
            IdentitySerializer = new IdentitySerializer(new IdentityLoader(DatabaseSetup));
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="appFramework">AppFramework, na ktere se operace zakladaji.</param>
        /// <param name="dbSetup">Nastaveni databaze pro pripojeni.</param>
        /// <exception cref="ArgumentNullException">appFramework nebo dbSetup je null.</exception>
        public MsSqlStorageConnection(IAppFramework appFramework, DatabaseSetup dbSetup)
        {
            AppFramework = appFramework;
            DatabaseSetup = dbSetup;
            IdentitySerializer = new IdentitySerializer(new IdentityLoader(DatabaseSetup));
        }

        #endregion

        /// <summary>
        /// Access is granted when the object is public and the request is N0 or L1, or when the
        /// user's access map has an entry for the object whose Permission is at or above the
        /// request. Every other case logs a warning and returns false.
        /// </summary>
        internal override bool HasRightsForProperty(DatabaseCommunicator communicator, object obj, string propertyName,
            Permission requiredPermission)
        {
            if (obj is ProtocolTemplate)
            {
                ProtocolTemplate template = obj as ProtocolTemplate;
                // Public objects skip the map only for N0 and L1 requests; any other requested
                // permission is always checked against the map.
                if ((requiredPermission == Permission.N0) || (requiredPermission == Permission.L1))
                {
                    if (template.IsPublic)
                    {
                        // template je public, takze pozadovany pristup povol
                        return true;
                    }
                }

                // overime existenci mapy
                Dictionary<int, AccessLevel> map = communicator.GetAccessMapToProtocolTemplatesForUser(CurrentUser);
                // The comparison follows the order of the Permission enum: an entry whose value is
                // lower than requiredPermission is denied here, while a missing entry is denied
                // below, and both log the same message.
                if (map.ContainsKey(template.Id))
                {
                    Permission test = map[template.Id].Permission;
                    if (test >= requiredPermission)
                    {
                        // existuje mapa a je vetsi nez pozadovana - pro pristup mater
                        return true;
                    }
                    Log.Warn(string.Format(Resources.Messages.LocalStorageConnection_AccessDenied,
                        "ProtocolTemplate", propertyName, requiredPermission));
                    return false;

                }
                Log.Warn(string.Format(Resources.Messages.LocalStorageConnection_AccessDenied, "ProtocolTemplate",
                    propertyName,
                    requiredPermission));
                return false;
            }
            if (obj is Protocol)
            {
                Protocol protocol = obj as Protocol;
                if ((requiredPermission == Permission.N0) || (requiredPermission == Permission.L1))
                {
                    if (protocol.IsPublic)
                    {
                        // protocol je public, takze pozadovany pristup povol
                        return true;
                    }
                }

                // overime existenci mapy
                Dictionary<int, AccessLevel> map = communicator.GetAccessMapToProtocolsForUser(CurrentUser);
                // Same rule as for templates, using the protocol access map and the protocol's Id.
                if (map.ContainsKey(protocol.Id))
                {
                    Permission test = map[protocol.Id].Permission;
                    if (test >= requiredPermission)
                    {
                        // existuje mapa a je vetsi nez pozadovana - pro pristup mater
                        return true;
                    }
                    Log.Warn(string.Format(Resources.Messages.LocalStorageConnection_AccessDenied, "Protocol",
                        propertyName, requiredPermission));
                    return false;

                }
                Log.Warn(string.Format(Resources.Messages.LocalStorageConnection_AccessDenied, "Protocol",
                    propertyName,
                    requiredPermission));
                return false;
            }
            // nejde o zadny ze znamych dilcich datovych objektu
            Log.Warn(string.Format(Resources.Messages.LocalStorageConnection_AccessDenied, obj.GetType(),
                propertyName,
                requiredPermission));
            // Objects of any other type are denied; a null obj passes both type checks and makes
            // the GetType call in the warning above throw NullReferenceException.
            return false;
        }

        /// <summary>
        /// Delegates to the communicator for templates and protocols; any other object gets N0 with
        /// an empty string.
        /// </summary>
        internal override AccessLevel GetAccessLevel(DatabaseCommunicator communicator, object obj)
        {
            if (obj is ProtocolTemplate)
            {
                ProtocolTemplate template = obj as ProtocolTemplate;
                AccessLevel accessLevel = communicator.GetAccessLevelToProtocolTemplateForUser(template, CurrentUser);
                return accessLevel;
            }
            else if (obj is Protocol)
            {
                Protocol protocol = obj as Protocol;
                return communicator.GetAccessLevelToProtocolForUser(protocol, CurrentUser);
            }
            return new AccessLevel((int)Permission.N0, String.Empty);
        }

        #region SelectIdentity

        /// <summary>
        /// Selektuje posledni identitu, tj. vyraze select @@identity.
        /// </summary>
        /// <param name="manager">TransactionManager pro sdileni spojeni/prikazu.</param>
        /// <returns>Posledni identita.</returns>
        /// <exception cref="IdentityNotFoundException">Pokud behem selektu nevrati zadny radek.</exception>
        /// <exception cref="ArgumentNullException">Pokud se identita rovna DBNull.</exception>
        /// <exception cref="DataLayerException">Pokud selhal dotres do DB.</exception>
        public override decimal SelectLastIdentity(TransactionManager manager)
        {
            // @@IDENTITY gives the last identity value generated on the current connection in any
            // scope, so this query must run on the connection that performed the insert.
            const string lastIdentity = "select @@IDENTITY";

            Log4NetLogger.Instance.LogDebug(lastIdentity, typeof(LocalStorageConnection));

            try
            {
                // The command gets no connection of its own here; it is executed through manager
                // together with DatabaseSetup.
                using (DbCommand dbCommand = DatabaseSetup.Factory.CreateCommand())
                {
                    dbCommand.CommandText = lastIdentity;
                    dbCommand.CommandType = System.Data.CommandType.Text;

                    using (DbDataReader dataReader = manager.ExecuteReader(dbCommand, DatabaseSetup))
                    {
                        if (dataReader.HasRows)
                        {
                            dataReader.Read();

                            // @@IDENTITY is NULL when no identity value has been generated on the
                            // connection; that case and an empty result both throw
                            // IdentityNotFoundException.
                            if (dataReader[0] is System.DBNull)
                            {
                                throw new IdentityNotFoundException();
                            }
                            else
                            {
                                // SQL Server returns @@IDENTITY as numeric(38,0), which the reader
                                // delivers as decimal, so this cast matches.
                                decimal ret = (decimal) dataReader[0];
                                return ret;
                            }
                        }
                        else
                        {
                            throw new IdentityNotFoundException();
                        }
                    }
                }
            }
            catch (SqlException )
            {
                // SqlException is rethrown as it is, without logging or wrapping.
                throw;
            }
            catch (Exception ex)
            {
                // Every other exception, including the IdentityNotFoundException thrown inside the
                // try, is logged and rethrown as DataLayerException with the original as its inner
                // exception.
                Log4NetLogger.Instance.LogError(ex.ToString(), typeof(LocalStorageConnection));

                throw new DataLayerException(Resources.Messages.DataLayer_GeneralDatabaseException, ex);
            }
        }
        #endregion

        /// <summary>
        /// Null when the framework's current user is not a BioWesPrincipal, including when it is
        /// null.
        /// </summary>
        internal override BioWesPrincipal CurrentUser
        {
            get
            {
                return AppFramework.UserManager.CurrentUser as BioWesPrincipal;
            }
        }
    }
}
