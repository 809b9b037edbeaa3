using System;

namespace draraLix.Data.Csv
{
    /// <summary>
    /// Flags of the quoting kinds to trim. All combines both bits, so a HasFlag check for either
    /// one is true for All.
    /// </summary>
    [Flags]
    public enum ValueTrimmingOptions
    {
        /// <summary>
        /// No trim needed.
        /// </summary>
        None = 0,

        /// <summary>
        /// Only trim unquoted fields.
        /// </summary>
        UnquotedOnly = 0x1,

        /// <summary>
        /// Only trim quoted fields.
        /// </summary>
        QuotedOnly = 0x2,

        /// <summary>
        /// Trim white space in all fields.
        /// </summary>
        All = UnquotedOnly | QuotedOnly
    }
}
