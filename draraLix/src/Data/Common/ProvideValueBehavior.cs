namespace draraLix.Data.Common
{
    /// <summary>
    /// Controls where a provided value comes from. Unset is zero, so a default-initialized field
    /// inherits from the context.
    /// </summary>
    public enum ProvideValueBehavior
    {
        /// <summary>
        /// Default behavior: inherit the value from the context (usually, connection).
        /// </summary>
        Unset = 0,

        /// <summary>
        /// Override the value provided by the underlying driver or by source code with the value from
        /// the configured context configuration (such as web.config).
        /// </summary>
        Force = 1,

        /// <summary>
        /// Reset the value to the one provided by the underlying driver or by source code.
        /// Use <see cref="Unset"/> to keep the current value unchanged.
        /// </summary>
        Reset = 2,

        /// <summary>
        /// Fill only the values that are still unset (same as <see cref="Unset"/>).
        /// </summary>
        IfNecessary = Unset
    }
}
