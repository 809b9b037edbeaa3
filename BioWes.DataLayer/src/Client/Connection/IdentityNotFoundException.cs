namespace BioWes.DataLayer.Client.Connection
{
    /// <summary>
    /// Posledni identita nebyla nalezena.
    /// </summary>
    public class IdentityNotFoundException : DataLayerException
    {
        #region Construction

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public IdentityNotFoundException() : base(Resources.Messages.ProtocolStorageConnection_IdentityNotFound)
        { }
        #endregion
    }
}
