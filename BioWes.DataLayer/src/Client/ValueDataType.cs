namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Original comments are in ResTVValueType table Code comments
    /// </summary>
    public enum ValueDataType
    {
        /// <summary>
        /// Numbers are explicit; Numeric is 1 here but 2 in Meaning, so never cast one enum to the
        /// other.
        /// </summary>
        Unknown = 0,        
        Numeric = 1,
        SmallText = 2,
        LargeText = 3,
        File = 4,
        ProtocolLink = 5
    }    
}
