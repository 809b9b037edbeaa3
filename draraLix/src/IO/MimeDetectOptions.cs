using System;

namespace draraLix.IO
{
    /// <summary>
    /// Fallbacks of <see cref="Path.GetMimeType(MimeDetectOptions)"/> when the system knows no MIME type.
    /// </summary>
    [Flags]
    public enum MimeDetectOptions
    {
        None = 0,
        /// <summary>Guess the type from well-known extensions.</summary>
        ExtensionGuess = 1,
        /// <summary>Return "application/unknown" rather than null.</summary>
        UseApplicationUnknown = 2,
        Default = ExtensionGuess | UseApplicationUnknown
    }
}
