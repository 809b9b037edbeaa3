using System;
using System.Security;

using draraLix.Data.Common;
using draraLix.ApplicationFramework4.Security.Users;
using draraLix.ApplicationFramework4.Security.Principal;
using draraLix.ApplicationFramework4.Resources;

namespace draraLix.ApplicationFramework4.Patriot
{
    /// <summary>
    /// Verifies user name and password against credentials stored in the database.
    /// </summary>
    public class PatriotAuthenticationProvider : IAuthenticationProvider
    {
        DatabaseSetup _databaseSetup;
        IAppFramework _appFramework;

        /// <summary>
        /// Attempts to authenticate the given user with the given password.
        /// </summary>
        /// <param name="userName">String user name.</param>
        /// <param name="password">String password (case-sensitive).</param>
        /// <returns>If authenticated, returns non-null PatriotIdentity object.</returns>
        public IFrameworkPrincipal AuthenticateUser(string userName, string password)
        {
            PatriotIdentity identity = null;

            // The password is hashed before the lookup, and the data layer receives only the hash,
            // never the plain password.
            draraLix.Security.Cryptography.CryptographicHash hash = PatriotSetup.CreatePasswordHash();
            hash.ComputeHash(password);

            PatriotDataLayer dataLayer = new PatriotDataLayer(_databaseSetup);
            identity = dataLayer.LoadUserInfo(userName, hash);
            if (identity == null)
            {
                // Every failed lookup ends here as null, with no reason given to the caller.
                return null;
            }
            else if (identity.Blocked)
            {
                // Blocked status is checked only on an identity the lookup returned, so no
                // exception is thrown when LoadUserInfo yields null.
                throw new SecurityException(Messages.PatriotAuthenticationProvider_UserBlocked);
            }
            return new PatriotPrincipal(identity);
        }

        /// <summary>
        /// Initializes a new instance of the PatriotAuthenticationProvider class.
        /// </summary>
        /// <param name="appFramework"></param>
        public PatriotAuthenticationProvider(IAppFramework appFramework)
        {
            _appFramework = appFramework;
            // The database is looked up once here by PatriotSetup.DatabaseAlias, not on each
            // authentication call.
            _databaseSetup = _appFramework.DatabaseList[PatriotSetup.DatabaseAlias];
        }
    }
}
