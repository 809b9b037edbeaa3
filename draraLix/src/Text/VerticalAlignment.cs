namespace draraLix.Text
{
	/// <summary>
	/// Vertical alignment of a column within the tallest column (see <see cref="StringFormatter.FormatInColumns"/>).
	/// </summary>
	public enum VerticalAlignment
	{
		Top,
		Middle,
		Bottom
	}
}
