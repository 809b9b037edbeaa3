/*
 * Authenticates user names and passwords against a fixed list of users read from the "users"
 * section of the security configuration group when the provider is constructed. Loading turns each
 * configured entry into a principal, which pairs an identity with a stored hash parsed in the
 * section's password format, and keys it by user name. AuthenticateUser hashes the supplied
 * password with the current format and returns the stored principal if the hash matches, otherwise
 * null. These principals have no roles and no logon history, and they do nothing on logon or
 * logoff.
 */
using System;
using System.Collections.Generic;
using draraLix.ApplicationFramework4.Configuration;
using draraLix.Data;
using draraLix.Resources;
using draraLix.Security.Cryptography;

namespace draraLix.ApplicationFramework4.Security.Users {
    public class SimpleAuthenticationProvider : IAuthenticationProvider {

        #region private interface
        private HashAlgorithmType _passwordFormat;
        private Dictionary<string, SimplePrincipal> _users;
        #endregion

        #region public interface
        public HashAlgorithmType PasswordFormat {
            get { return _passwordFormat; }
            set { _passwordFormat = value; }
        }

        /// <summary>
        /// The framework argument is not used; this overload only runs the same loading as the
        /// parameterless constructor.
        /// </summary>
        public SimpleAuthenticationProvider(IAppFramework framework)
            : this() {
            // do nothing; don't hold a stupid reference
        }

        public SimpleAuthenticationProvider() {
            LoadUsers();
        }
        #endregion

        #region helpers
        /// <summary>
        /// If the security group or its "users" section is missing, _users stays null and every
        /// authentication attempt returns null.
        /// </summary>
        private void LoadUsers() {
            UsersSection usersSection = null;
            SecuritySectionGroup securityGroup = SecuritySectionGroup.GetGroup();
            if (securityGroup != null)
                usersSection = securityGroup.Sections["users"] as UsersSection;
            if (usersSection != null)
                LoadUsers(usersSection);
        }

        private void LoadUsers(UsersSection usersSection) {
            _passwordFormat = usersSection.PasswordFormat;
            // Dictionary.Add throws on a duplicate user name, and lookups compare names
            // case-sensitively with the default string comparer.
            _users = new Dictionary<string, SimplePrincipal>(usersSection.Users.Count);
            foreach (UserElement element in usersSection.Users) {
                SimpleIdentity identity = new SimpleIdentity(element.UserName);
                // Every stored hash is parsed with the one section-wide format, so all entries
                // must use the same algorithm.
                CryptographicHash passwordHash = new CryptographicHash(_passwordFormat);
                passwordHash.FromString(element.PasswordHash);
                SimplePrincipal principal = new SimplePrincipal(identity, passwordHash);
                _users.Add(element.UserName, principal);
            }
        }
        #endregion

        #region IAuthenticationProvider Members

        /// <summary>
        /// The supplied password is hashed with the current PasswordFormat, which matches the
        /// stored hashes only while it equals the format they were loaded with. When users are
        /// loaded, a null userName makes TryGetValue throw.
        /// </summary>
        public Principal.IFrameworkPrincipal AuthenticateUser(string userName, string password) {
            SimplePrincipal principal = null;
            if (_users != null && _users.TryGetValue(userName, out principal)) {
                CryptographicHash hash = new CryptographicHash(_passwordFormat);
                hash.ComputeHash(password);
                if (!hash.Equals(principal.PasswordHash))
                    principal = null;
            }
            return principal;
        }

        #endregion
    }

    internal sealed class SimpleIdentity  : System.Security.Principal.IIdentity{

        private string _name;

        internal SimpleIdentity(string name) {
            _name = name;
        }

        #region IIdentity members

        public string AuthenticationType {
            get { return "Simple"; }
        }

        /// <summary>
        /// This returns true no matter whether a password check has passed.
        /// </summary>
        public bool IsAuthenticated {
            get { return true; }
        }

        public string Name {
            get { return _name; }
        }

        #endregion

        #region overrides

        public override string ToString() {
            return _name ;
        }
        #endregion
    }

    internal sealed class SimplePrincipal : Principal.IFrameworkPrincipal {

        private SimpleIdentity _identity;
        private CryptographicHash _password;

        internal CryptographicHash PasswordHash {
            get { return _password; }
        }

        internal SimplePrincipal(SimpleIdentity identity, CryptographicHash password) {
            _identity = identity;
            _password = password;
        }

        #region IDraraLixPrincipal members

        public void OnLogon() {
            // do nothing
        }

        public void OnLogoff() {
            // do nothing
        }

        public DateTime LastLogonDate {
            get { return DateTime.MinValue; }
        }

        public string LastLogonAddress {
            get { return string.Empty; }
        }

        public System.Security.Principal.IIdentity Identity {
            get { return _identity ; }
        }

        public bool IsInRole(string role) {
            return false;
        }
        #endregion


        #region overrides

        public override string ToString() {
            return _identity.ToString ();
        }
        #endregion
    }

}
