using System;
using draraLix.ApplicationFramework4;
using log4net;
using BioWes.DataLayer.Client.Access;
using BioWes.DataLayer.Client.Authentication;
using BioWes.DataLayer.Transactions;
using BioWes.DataLayer.Logs;
using draraLix.Data.Common;
using System.Data.SqlClient;
using System.Data.Common;
using System.Security;

namespace BioWes.DataLayer.Client.Connection
{
    /// <summary>
    /// Centralni uloziste.
    /// </summary>
    public class CentralStorageConnection : MsSqlStorageConnection
    {
        private BioWesPrincipal _currentUser; // current user

        #region Overrides

        private ILog _log = LogManager.GetLogger(typeof(CentralStorageConnection));
        /// <summary>
        /// Loger.
        /// </summary>
        protected override ILog Log
        {
            get { return _log; }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="appFramework">AppFramework, na ktere se operace zakladaji.</param>
        /// <param name="serverInstance">Jmeno instance SQLServeru</param>
        /// <param name="databaseName">Jmeno DB na instanci.</param>
        /// <param name="user">Uživatelské jméno.</param>
        /// <param name="password">Heslo.</param>
        public CentralStorageConnection(IAppFramework appFramework, string serverInstance, string databaseName, string user, string password) : base(appFramework, serverInstance, databaseName, user, password)
        { }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="appFramework">AppFramework, na ktere se operace zakladaji.</param>
        /// <param name="dbSetup">Nastaveni databaze pro pripojeni.</param>
        /// <exception cref="ArgumentNullException">appFramework nebo dbSetup je null.</exception>
        public CentralStorageConnection(IAppFramework appFramework, DatabaseSetup dbSetup) : base(appFramework, dbSetup)
        { }

        #endregion

        internal void SetCurrentUser(BioWesPrincipal currentUser)
        {
            _currentUser = currentUser;
        }

        internal override BioWesPrincipal CurrentUser
        {
            get
            {
                return _currentUser;
            }
        }

    }
}
