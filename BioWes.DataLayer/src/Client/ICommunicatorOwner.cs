namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Classes linked to BioWes database and executing BioWes database operations
    /// must implement this interface.
    /// </summary>
    internal interface ICommunicatorOwner
    {
        /// <summary>
        /// Gives the DatabaseCommunicator that carries out database operations for this object.
        /// </summary>
        DatabaseCommunicator Communicator { get; }
    }
}
