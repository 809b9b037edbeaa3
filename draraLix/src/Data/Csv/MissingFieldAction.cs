namespace draraLix.Data.Csv
{
    /// <summary>
    /// Chooses what the parser does when a record has fewer fields than expected. Zero, the
    /// default, is ParseError.
    /// </summary>
    public enum MissingFieldAction
    {
        /// <summary>
        /// The parser should simulate a parsing error.
        /// </summary>
        ParseError = 0,

        /// <summary>
        /// Replace the missing fields with empty value.
        /// </summary>
        ReplaceByEmpty = 1,

        /// <summary>
        /// Replace the missing data with null.
        /// </summary>
        ReplaceByNull = 2
    }
}
