namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Original comment are in T1_TV_VALUETYPE table comments
    /// </summary>
    public enum Meaning
    {
        /// <summary>
        /// Declaration order sets the numbers, SmallText is 0, unlike ValueDataType.
        /// </summary>
        SmallText,
        LargeText,
        Numeric,
        File,
        ProtocolLink
    }
}
