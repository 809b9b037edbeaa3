using System;

namespace draraLix.IO
{
    /// <summary>
    /// Options of <see cref="Path.MakeRelativePathTo"/>.
    /// </summary>
    [Flags]
    public enum MakeRelativeOptions
    {
        None = 0,
        /// <summary>This path is a directory.</summary>
        SrcIsDir = 1,
        /// <summary>The target path is a directory.</summary>
        TargetIsDir = 2,
        /// <summary>Keep the leading ".\" of the result.</summary>
        DotSlash = 4
    }
}
