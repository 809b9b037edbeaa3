namespace draraLix.Data.Csv
{
    /// <summary>
    /// Chooses how the parser reacts to malformed input. The default value, zero, is RaiseEvent
    /// rather than throwing.
    /// </summary>
    public enum ParseErrorAction
    {
        /// <summary>
        /// Raises an event for each error encountered during parsing.
        /// </summary>
        RaiseEvent=0,

        /// <summary>
        /// Advances the parser to the beginning of the next line when a
        /// malformed line is encountered.
        /// </summary>
        AdvanceToNextLine=1,

        /// <summary>
        /// Throws an exception when an error is encountered during parsing.
        /// </summary>
        ThrowException=2
    }
}
