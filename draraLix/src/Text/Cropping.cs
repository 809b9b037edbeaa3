namespace draraLix.Text
{
	/// <summary>
	/// The side from which text too long for its width is cut (see <see cref="StringFormatter"/>).
	/// </summary>
	public enum Cropping
	{
		Left,
		Right,
		Both
	}
}
