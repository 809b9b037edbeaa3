using System;
using BioWes.DataLayer.Client.Access;
using BioWes.DataLayer.Client.Authentication;
using BioWes.DataLayer.Transactions;
using draraLix.Data.Common;

namespace BioWes.DataLayer.Client.Connection
{
    /// <summary>
    /// Uloziste dat protokolu.
    /// </summary>
    public abstract class ProtocolStorageConnection
    {
        private DatabaseSetup _databaseSetup;
        private IdentitySerializer _identitySerializer;

        private BioWesPrincipal _currentUser =
            new BioWesPrincipal(new BioWesSubstituteIdentity("default.user@protocols.example",-1));

        #region Properties
        public DatabaseSetup DatabaseSetup
        {
            get
            {
                return _databaseSetup;
            }
            set
            {
                _databaseSetup = value;
            }
        }

        internal IdentitySerializer IdentitySerializer
        {
            get
            {
                return _identitySerializer;
            }

            set
            {
                _identitySerializer = value;
            }
        }

        internal virtual BioWesPrincipal CurrentUser
        {
            get
            {
                return _currentUser;
            }
        }

        #endregion
        #region Construction
        /// <summary>
        /// Konstruktor.
        /// </summary>
        protected ProtocolStorageConnection()
        { }
        #endregion
        #region Methods
        internal abstract bool HasRightsForProperty(DatabaseCommunicator communicator, object obj, string propertyName, Permission requiredPermission);
        internal abstract AccessLevel GetAccessLevel(DatabaseCommunicator communicator, object obj);

        /// <summary>
        /// Selektuje posledni identitu, tj. vyraze select @@identity.
        /// </summary>
        /// <param name="manager">TransactionManager pro sdileni spojeni/prikazu.</param>
        /// <returns>Posledni identita.</returns>
        /// <exception cref="IdentityNotFoundException">Pokud behem selektu nevrati zadny radek.</exception>
        /// <exception cref="ArgumentNullException">Pokud se identita rovna DBNull.</exception>
        /// <exception cref="DataLayerException">Pokud selhal dotres do DB.</exception>
        public abstract decimal SelectLastIdentity(TransactionManager manager);
        #endregion

        /// <summary>Where this storage writes the contents of new files (its "DATABASE" interface), set when it is opened.</summary>
        internal FileInterface PrimaryFileInterface { get; set; }
    }
}
