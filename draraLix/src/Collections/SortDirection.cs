namespace draraLix.Collections
{
	/// <summary>
	/// Represens the types of sorting available.  
	/// </summary>
	public enum SortDirection
	{
		/// <summary>
		/// Ascending sort.
		/// </summary>
		Ascending,

		/// <summary>
		/// Descending sort.
		/// </summary>
		Descending
	}
}
