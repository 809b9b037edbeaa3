using log4net;
using System.Collections.Generic;
using System.Security.Permissions;
using draraLix.ApplicationFramework4.Resources;
using draraLix.Data.Common;

namespace draraLix.ApplicationFramework4.Patriot
{
    /// <summary>
    /// Encapsulates methods for loading instances of the PatriotIdentity class.
    /// </summary>
    public static class PatriotIdentityLoader
    {
        /// <summary>
        /// This is the function that actually loads the identity using the substituer or the loader.
        /// </summary>
        /// <param name="patriotSetup"></param>
        /// <param name="userId"></param>
        /// <param name="options"></param>
        /// <param name="loader">A function to load the identity using a database user id or name; may return null</param>
        /// <param name="substituer">A function to create an identity using a database user id or name; must not return null</param>
        /// <returns>A populated instance of a PatriotIdentity that may or may not be related to a record in the Patriot user table.</returns>
        private static PatriotIdentity LoadIdentityWorker(PatriotSetup patriotSetup, object userId, PatriotIdentityLoadOptions options, System.Func<PatriotDataLayer, PatriotIdentity> loader, System.Func<PatriotIdentity> substituer)
        {
            // SubstituteAlways skips the database entirely, and every other flag is ignored.
            if ((options & PatriotIdentityLoadOptions.SubstituteAlways) != 0) return substituer();

            DatabaseSetup databaseSetup = (patriotSetup == null) ? null : patriotSetup.Database;
            if (databaseSetup == null)
            {
                // The flags combine: with log and throw both set, the error is logged and then
                // thrown.
                if ((options & PatriotIdentityLoadOptions.LogIfNoDatabase) != 0)
                {
                    _log.Error(Messages.Patriot_DatabaseNotFound);
                }

                if ((options & PatriotIdentityLoadOptions.ThrowIfNoDatabase) != 0)
                {
                    // Throwing comes before substitution, so when both flags are set, substitution
                    // never runs.
                    throw new System.InvalidOperationException(Messages.Patriot_DatabaseNotFound);
                }

                if ((options & PatriotIdentityLoadOptions.SubstituteIfNoDatabase) != 0)
                {
                    return substituer();
                }

                // With no flag set, a missing database yields null quietly.
                return null;
            }

            var patriotDataLayer = new PatriotDataLayer(databaseSetup);

            // The loader may return null; the NotFound flags below decide what happens next.
            var identity = loader(patriotDataLayer);
            if (identity == null)
            {
                if ((options & PatriotIdentityLoadOptions.LogIfNotFound) != 0)
                {
                    // The flags run in the same order as above: log, then throw, then substitute,
                    // then null.
                    _log.ErrorFormat(Messages.Patriot_MissingUserRecord, userId);
                }

                if ((options & PatriotIdentityLoadOptions.ThrowIfNotFound) != 0)
                {
                    throw new KeyNotFoundException(string.Format(Messages.Patriot_MissingUserRecord, userId));
                }

                if ((options & PatriotIdentityLoadOptions.SubstituteIfNotFound) != 0)
                {
                    return substituer();
                }

                return null;
            }

            return identity;
        }

        /// <summary>
        /// Load a Patriot user's attributes from the Patriot database or substitute instead.
        /// </summary>
        /// <param name="patriotSetup">An instance of the Patriot Setup that supplies the database connection information.</param>
        /// <param name="userId">The unique id of the user in the Patriot database.</param>
        /// <param name="options">A bitfield of options that control what action this procedure takes when there is a failure.</param>
        /// <returns>A populated instance of a PatriotIdentity.</returns>
        /// <exception cref="System.ArgumentException">An userId is invalid.</exception>
        /// <exception cref="System.InvalidOperationException">A database instance is not available to load from.</exception>
        /// <exception cref="KeyNotFoundException">A record identified by by <paramref name="userId" /> is not found in the Patriot user table.</exception>
        private static PatriotIdentity LoadIdentityInternal(PatriotSetup patriotSetup, int userId, PatriotIdentityLoadOptions options)
        {
            // Zero and negative ids are rejected before any database access, whatever the options
            // say.
            if (userId <= 0)
            {
                throw new System.ArgumentException(Messages.Patriot_BadUserId);
            }

            // A substitute identity carries only the id and is not tied to a user table row.
            return LoadIdentityWorker(patriotSetup, userId, options, (patriotDataLayer) =>
                {
                    return patriotDataLayer.LoadUserInfo(userId);
                }, 
                () => 
                {
                    return new PatriotIdentity(userId);
                });
        }

        /// <summary>
        /// Load a Patriot user's attributes from the Patriot database or substitute instead.
        /// </summary>
        /// <param name="patriotSetup">An instance of the Patriot Setup that supplies the database connection information.</param>
        /// <param name="userId">The unique id of the user in the Patriot database.</param>
        /// <param name="options">A bitfield of options that control what action this procedure takes when there is a failure.</param>
        /// <returns>A populated instance of a PatriotIdentity.</returns>
        /// <exception cref="System.ArgumentException">An userId is invalid.</exception>
        /// <exception cref="System.InvalidOperationException">A database instance is not available to load from.</exception>
        /// <exception cref="KeyNotFoundException">A record identified by by <paramref name="userId" /> is not found in the Patriot user table.</exception>
        public static PatriotIdentity LoadIdentity(PatriotSetup patriotSetup, int userId, PatriotIdentityLoadOptions options)
        {
            // A null argument throws here, while the overload without a setup turns a missing
            // setup into the NoDatabase path.
            if (patriotSetup == null) throw new System.ArgumentNullException("patriotSetup");

            return LoadIdentityInternal(patriotSetup, userId, options);
        }

        /// <summary>
        /// Load a Patriot user's attributes from the Patriot database or substitute instead.
        /// </summary>
        /// <param name="userId">The unique id of the user in the Patriot database.</param>
        /// <param name="options">A bitfield of options that control what action this procedure takes when there is a failure.</param>
        /// <returns>A populated instance of a PatriotIdentity.</returns>
        /// <exception cref="System.ArgumentException">An userId is invalid.</exception>
        /// <exception cref="System.InvalidOperationException">A database instance is not available to load from.</exception>
        /// <exception cref="KeyNotFoundException">A record identified by by <paramref name="userId" /> is not found in the Patriot user table.</exception>
        public static PatriotIdentity LoadIdentity(int userId, PatriotIdentityLoadOptions options)
        {
            // The NoDatabase options handle a missing shared instance instead of an exception.
            var patriotSetup = PatriotSetup.HasInstance ? PatriotSetup.Instance : null;

            return LoadIdentityInternal(patriotSetup, userId, options);
        }

        /// <summary>
        /// Load a Patriot user's attributes from the Patriot database or substitute instead.
        /// </summary>
        /// <param name="patriotSetup">An instance of the Patriot Setup that supplies the database connection information.</param>
        /// <param name="userName">The name of the user in the Patriot database.</param>
        /// <param name="options">A bitfield of options that control what action this procedure takes when there is a failure.</param>
        /// <returns>A populated instance of a PatriotIdentity.</returns>
        /// <exception cref="System.ArgumentException">An userId is invalid.</exception>
        /// <exception cref="System.InvalidOperationException">A database instance is not available to load from.</exception>
        /// <exception cref="KeyNotFoundException">A record identified by by <paramref name="userName" /> is not found in the Patriot user table.</exception>
        private static PatriotIdentity LoadIdentityInternal(PatriotSetup patriotSetup, string userName, PatriotIdentityLoadOptions options)
        {
            // Only null or empty names are rejected here; a whitespace name reaches the database
            // lookup.
            if (string.IsNullOrEmpty(userName))
            {
                throw new System.ArgumentException(Messages.Patriot_BadUserName);
            }

            return LoadIdentityWorker(patriotSetup, userName, options, (patriotDataLayer) => 
                {
                    return patriotDataLayer.LoadUserInfo(userName);
                },
                () =>
                {
                    return new PatriotIdentity(userName);
                });
        }


        /// <summary>
        /// Load a Patriot user's attributes from the Patriot database or substitute instead.
        /// </summary>
        /// <param name="patriotSetup">An instance of the Patriot Setup that supplies the database connection information.</param>
        /// <param name="userName">The name of the user in the Patriot database.</param>
        /// <param name="options">A bitfield of options that control what action this procedure takes when there is a failure.</param>
        /// <returns>A populated instance of a PatriotIdentity.</returns>
        /// <exception cref="System.ArgumentException">An userId is invalid.</exception>
        /// <exception cref="System.InvalidOperationException">A database instance is not available to load from.</exception>
        /// <exception cref="KeyNotFoundException">A record identified by by <paramref name="userName" /> is not found in the Patriot user table.</exception>
        public static PatriotIdentity LoadIdentity(PatriotSetup patriotSetup, string userName, PatriotIdentityLoadOptions options)
        {
            if (patriotSetup == null) throw new System.ArgumentNullException("patriotSetup");

            return LoadIdentityInternal(patriotSetup, userName, options);
        }

        /// <summary>
        /// Load a Patriot user's attributes from the Patriot database or substitute instead.
        /// </summary>
        /// <param name="userName">The name of the user in the Patriot database.</param>
        /// <param name="options">A bitfield of options that control what action this procedure takes when there is a failure.</param>
        /// <returns>A populated instance of a PatriotIdentity.</returns>
        /// <exception cref="System.ArgumentException">An userId is invalid.</exception>
        /// <exception cref="System.InvalidOperationException">A database instance is not available to load from.</exception>
        /// <exception cref="KeyNotFoundException">A record identified by by <paramref name="userName" /> is not found in the Patriot user table.</exception>
        public static PatriotIdentity LoadIdentity(string userName, PatriotIdentityLoadOptions options)
        {
            // The NoDatabase options handle a missing shared instance instead of an exception.
            var patriotSetup = PatriotSetup.HasInstance ? PatriotSetup.Instance : null;

            return LoadIdentityInternal(patriotSetup, userName, options);
        }

        /// <summary>
        /// Loads collection of all users contained in the Patriot user table.
        /// </summary>
        /// <returns>A collection of Patritot user identities.</returns>
        [PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "User Manager")]
        public static IList<PatriotIdentity> LoadIdentityList()
        {
            if (!PatriotSetup.HasInstance)
            {
                throw new System.InvalidOperationException(Messages.Patriot_DatabaseNotFound);
            }

            return LoadIdentityList(PatriotSetup.Instance);
        }

        /// <summary>
        /// Loads collection of all users contained in the Patriot user table.
        /// </summary>
        /// <returns>A collection of Patritot user identities.</returns>
        [PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "User Manager")]
        public static IList<PatriotIdentity> LoadIdentityList(PatriotSetup patriotSetup)
        {
            if (patriotSetup == null)
            {
                throw new System.ArgumentNullException("patriotSetup");
            }

            IList<PatriotIdentity> result;
            // Like the parameterless overload, this one demands the user manager role.
            PatriotDataLayer patriotDataLayer = new PatriotDataLayer(patriotSetup.Database);
            result = patriotDataLayer.LoadAllUserInfos();
            return result;
        }

        /// <summary>
        /// Creates a new instance of a PatriotIdentity that references the Patriot database that has been registered
        /// with the Application Framework.
        /// </summary>
        /// <param name="userName">The string enumerating the user's logon name.</param>
        /// <param name="password">The string enumerating the user's plain text password.</param>
        /// <returns>An instance of a fully populated Patriot identity.</returns>
        /// <exception cref="System.InvalidOperationException">The Patriot database has not been properly configured.</exception>
        /// <exception cref="System.ArgumentException"><paramref name="userName"/> is empty.</exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="password"/> is null.</exception>
        [PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "User Manager")]
        public static PatriotIdentity CreateNewIdentity(string userName, string password)
        {
            // Whitespace-only names are rejected here, a stricter rule than the loaders apply.
            if (string.IsNullOrWhiteSpace(userName))
            {
                throw new System.ArgumentException(Messages.UserManager_NameEmpty);
            }

            if (password == null)
            {
                throw new System.ArgumentNullException("password");
            }

            var connectionInfo = PatriotSetup.HasInstance ? PatriotSetup.Instance.Database : null;
            if (connectionInfo == null)
            {
                throw new System.InvalidOperationException(Messages.Patriot_DatabaseNotFound);
            }

            // The identity is built in memory with the plain-text password; this call saves
            // nothing.
            var newIdentity = new PatriotIdentity(connectionInfo, userName, password);

            return newIdentity;
        }

        /// <summary>
        /// Creates a new instance of a Patriot identity that has not been initialized.
        /// </summary>
        /// <returns>A default initialized instance of a Patriot identity.</returns>
        [PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "User Manager")]
        public static PatriotIdentity CreateNewIdentity()
        {
            var connectionInfo = PatriotSetup.HasInstance ? PatriotSetup.Instance.Database : null;
            if (connectionInfo == null)
            {
                throw new System.InvalidOperationException(Messages.Patriot_DatabaseNotFound);
            }

            var newIdentity = new PatriotIdentity(connectionInfo);

            return newIdentity;
        }

        private static readonly ILog _log = LogManager.GetLogger(typeof(PatriotIdentityLoader));
    }
}
