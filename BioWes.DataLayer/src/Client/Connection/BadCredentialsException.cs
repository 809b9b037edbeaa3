using System;

namespace BioWes.DataLayer.Client.Connection
{
    /// <summary>
    /// Prihlasovaci jmeno nebo heslo je chybne.
    /// </summary>
    public class BadCredentialsException : Exception
    {
        #region Overrides of Exception

        ///<summary>
        /// Lokalizovana zprava hlavicky vyjimky.
        ///</summary>
        ///<filterpriority>1</filterpriority>
        public override string Message
        {
            get
            {
                // Always returns the localized resource text. The constructor takes no message, so
                // every instance reports the same text.
                return BioWes.DataLayer.Resources.Messages.BadCredentialsException_Message;
            }
        }

        #endregion
        #region Construction

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public BadCredentialsException() : base()
        { }
        #endregion
    }
}
