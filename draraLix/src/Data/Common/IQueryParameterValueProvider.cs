namespace draraLix.Data.Common
{
    /// <summary>
    /// Supplies default values for query parameters from a backing store; callers use the value
    /// only when TryGetParameterValue returns true.
    /// </summary>
    public interface IQueryParameterValueProvider
    {
        /// <summary>
        /// Tries to get the default value for the <paramref name="parameter"/>.
        /// </summary>
        /// <param name="parameter">Parameter to get default value for.</param>
        /// <param name="value">Default value of the parameter if it was configured.</param>
        /// <returns>
        /// True if the <paramref name="parameter"/> has a default value set in a backing store;
        /// false otherwise.
        /// </returns>
        bool TryGetParameterValue(QueryParameter parameter, out object value);
    }
}
