namespace draraLix.Text
{
	/// <summary>
	/// One column of <see cref="StringFormatter.FormatInColumns"/>.
	/// </summary>
	public struct ColumnInfo
	{
		/// <summary>
		/// Creates a top-aligned, left-aligned column wrapped with <see cref="WordWrappingMethod.Optimal"/>.
		/// </summary>
		public ColumnInfo(int width, string content)
			: this(width, content, Alignment.Left, VerticalAlignment.Top, WordWrappingMethod.Optimal)
		{
		}

		public ColumnInfo(int width, string content, Alignment alignment, VerticalAlignment verticalAlignment, WordWrappingMethod wordWrappingMethod)
		{
			Width = width;
			Content = content;
			Alignment = alignment;
			VerticalAlignment = verticalAlignment;
			WordWrappingMethod = wordWrappingMethod;
		}

		/// <summary>Gets the text of the column.</summary>
		public string Content { get; private set; }

		/// <summary>Gets the width of the column in characters.</summary>
		public int Width { get; private set; }

		public Alignment Alignment { get; private set; }

		public VerticalAlignment VerticalAlignment { get; private set; }

		public WordWrappingMethod WordWrappingMethod { get; private set; }
	}
}
