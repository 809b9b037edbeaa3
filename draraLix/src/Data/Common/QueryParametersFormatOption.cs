namespace draraLix.Data.Common
{
    /// <summary>
    /// Selects how parameters are expanded into command text through an IQueryParameterExpander.
    /// None is zero, so by default the command text is left unexpanded.
    /// </summary>
    public enum QueryParametersFormatOption
    {
        /// <summary>
        /// Parameters should not be expanded within command text.
        /// </summary>
        None = 0,

        /// <summary>
        /// Parameter list should be separated by commas with empty space after each comma.
        /// </summary>
        KeyValueList = 1,

        /// <summary>
        /// The values of <see cref="QueryParameter.Value"/> properties
        /// should be inlined in-place of <see cref="QueryParameter.Name"/> parameter tokens.
        /// </summary>
        Inline = 2
    }
}
