using System;
using System.Security.Principal;
using draraLix.ApplicationFramework4.Security.Principal;

namespace BioWes.DataLayer.Client.Authentication
{
    /// <summary>
    /// Principal pro BioWES.
    /// </summary>
    internal sealed class BioWesPrincipal : IFrameworkPrincipal, IPrincipal, IFormattable
    {
        /// <summary>
        /// May be null; ToString then returns an empty string, and Identity hands the null back
        /// unchanged.
        /// </summary>
        private BaseBioWesIdentity _identity;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="identity">Identita v principalu.</param>
        public BioWesPrincipal(BaseBioWesIdentity identity)
        {
            _identity = identity;
        }

        #region IFrameworkPrincipal members.

        /// <summary>
        /// On login.
        /// </summary>
        public void OnLogon()
        {
        }

        /// <summary>
        /// On logoff.
        /// </summary>
        public void OnLogoff()
        {
        }

        /// <summary>
        /// Datum posledniho loginu.
        /// </summary>
        public DateTime LastLogonDate
        {
            get
            {
                // DateTime.MinValue stands for "no last logon recorded", because this principal
                // keeps no logon history.
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// IP posledniho loginu.
        /// </summary>
        public string LastLogonAddress
        {
            get
            {
                // An empty string means no logon address is recorded.
                return String.Empty;
            }
        }
        #endregion
        #region IPrincipal members.

        /// <summary>
        /// Identita v principalu.
        /// </summary>
        public IIdentity Identity
        {
            get
            {
                return _identity;
            }
        }

        /// <summary>
        /// Vrati true, pokud je aktualni principal/uzivatel clenem dane role.
        /// </summary>
        /// <remarks>NOT IMPLEMENTED!!!.</remarks>
        /// <param name="role">Nazev role.</param>
        /// <returns>True, pokud je uzivatel clenem role subject. Jinak false.</returns>
        /// <exception cref="NotImplementedException">Method is not implemented!!!!.</exception>
        public bool IsInRole(string role)
        {
            // NOT IMPLEMENTED.
            throw new NotImplementedException();
        }
        #endregion
        #region IFormattable members.

        /// <summary>
        /// Vraci reprezentaci jako string; vyuziva implementaci Identity.
        /// </summary>
        /// <param name="format">Format</param>
        /// <param name="formatProvider">Format Provider</param>
        /// <returns>Identita jako string.</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // A null identity yields an empty string instead of throwing.
            if (_identity != null)
            {
                // The format string and provider reach the identity only when it implements
                // IFormattable. Otherwise both are ignored and its plain ToString is used.
                IFormattable formattable = _identity as IFormattable;
                if (formattable != null)
                {
                    return formattable.ToString(format, formatProvider);
                }
                return _identity.ToString();
            }

            return String.Empty;
        }
        #endregion
    }
}
