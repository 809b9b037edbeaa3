namespace draraLix.Text
{
	/// <summary>
	/// How <see cref="StringFormatter.WordWrap(string, int, WordWrappingMethod)"/> breaks lines.
	/// </summary>
	public enum WordWrappingMethod
	{
		/// <summary>Fills each line as far as it goes.</summary>
		Greedy,
		/// <summary>Balances the lines so the raggedness is smallest.</summary>
		Optimal
	}
}
