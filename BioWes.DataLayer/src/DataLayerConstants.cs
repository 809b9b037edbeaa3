namespace BioWes.DataLayer
{
    /// <summary>
    /// Internal Constants
    /// </summary>
    class DataLayerConstants
    {
        /// <summary>
        /// Must match the alias in the respective odbc settings
        /// </summary>
        public const string LocalDatabaseAlias    = "SQL_DATABASE";

        /// <summary>
        /// Must match the alias in the respective odbc settings
        /// </summary>
        public const string PersonalDatabaseAlias = "CE_DATABASE";
 
    }
}
