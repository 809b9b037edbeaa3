namespace draraLix.IO
{
    /// <summary>
    /// The <see cref="System.IO.FileInfo"/> property that <see cref="FileInfoComparer"/> orders by.
    /// </summary>
    public enum FileInfoComparison
    {
        Name,
        Extension,
        Size,
        CreateTime,
        LastAccessTime,
        LastWriteTime
    }
}
