namespace BioWes.DataLayer.Client.Connection
{
    /// <summary>
    /// Dojde k povereni authorizace; uzivatel neexistuje.
    /// </summary>
    public class NoUserException : DataLayerException
    {
        #region Construction

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public NoUserException() : base(Resources.Messages.DataLayer_UserLoggedInRequired)
        { }
        #endregion
    }
}
