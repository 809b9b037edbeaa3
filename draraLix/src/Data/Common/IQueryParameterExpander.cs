namespace draraLix.Data.Common
{
    /// <summary>
    /// Expands a query <see cref="QueryParameter"/> one by one.
    /// Used in conjunction with <see cref="QueryParametersFormatOption"/> enumeration.
    /// </summary>
    public interface IQueryParameterExpander
    {
        /// <summary>
        /// Expands the parameters of the query according to the implementation strategy.
        /// </summary>
        /// <param name="commandText">Command text to expand with parameters.</param>
        /// <param name="parameters">Query parameters to expand.</param>
        /// <returns>Expanded command text</returns>
        string ExpandParameters(string commandText, QueryParameterCollection parameters);
    }
}
