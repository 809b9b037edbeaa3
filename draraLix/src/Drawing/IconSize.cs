namespace draraLix.Drawing
{
    /// <summary>
    /// Size of an icon returned by <see cref="IconHelper.GetAssociatedIcon"/>.
    /// </summary>
    public enum IconSize
    {
        /// <summary>Small icon (usually 16x16).</summary>
        Small,
        /// <summary>Large icon (usually 32x32).</summary>
        Large,
        /// <summary>Shell-sized icon.</summary>
        Shell
    }
}
