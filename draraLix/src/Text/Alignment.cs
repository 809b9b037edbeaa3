namespace draraLix.Text
{
	/// <summary>
	/// Horizontal alignment of text within a width (see <see cref="StringFormatter"/>).
	/// </summary>
	public enum Alignment
	{
		Left,
		Right,
		Center,
		/// <summary>Spaces between words are widened so the line fills the width.</summary>
		Justified
	}
}
