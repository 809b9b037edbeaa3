/*
 * Turns a Guid into SQL literal text, either quoted in braces for selects or wrapped in a CAST to
 * UNIQUEIDENTIFIER for updates.
 */
using System;

namespace BioWes.DataLayer
{
    /// <summary>
    /// Helper class for GUID operations.
    /// </summary>
    class GuidHelper
    {
        public static string SqlGuidSelect(Guid guid)
        {
            // The default ToString gives 32 hex digits in hyphenated groups with no braces, so the
            // braces and quotes are added here.
            string guidString = guid.ToString();

            guidString = "'{" + guidString + "}'";

            return guidString;
        }

        public static string SqlGuidUpdate(Guid guid)
        {
            string guidString = guid.ToString();

            // Example: a Guid whose text is "00000000-0000-0000-0000-000000000001" becomes
            // CAST('00000000-0000-0000-0000-000000000001' AS UNIQUEIDENTIFIER).
            guidString = "CAST('" + guidString + "' AS UNIQUEIDENTIFIER)";

            return guidString;
        }
    }
}
