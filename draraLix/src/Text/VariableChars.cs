namespace draraLix.Text
{
	/// <summary>
	/// Represents a matching opern/close set of characters used to indicate a variable replacement string.
	/// </summary>
	public class VariableChars
	{
		/// <summary>
		/// A string representing the open delimiter of a variable substitute string.
		/// </summary>
		public readonly string Opening;

		/// <summary>
		/// A string representing the close delimiter of a variable substitute string.
		/// </summary>
		public readonly string Closing;

		/// <summary>
		/// Creates a new <see cref="VariableChars"/> object with the specified opening and closing characters.
		/// </summary>
		/// <param name="opening">The character(s) that indicate a possible substitute string.</param>
		/// <param name="closing">The character(s) that indicate a finish of a possible substition string.</param>
		public VariableChars(string opening, string closing)
		{
			// Both delimiters are stored as given, without checks, and either may be several
			// characters long.
			this.Opening = opening;
			this.Closing = closing;
		}
	}

	/// <summary>
	/// Represents the method that handles the <see cref="VariableExpander.ExpandVariable"/> event.
	/// </summary>
	public delegate void ExpandVariableEventHandler(object sender, ExpandVariableEventArgs e);

	/// <summary>
	/// Represents data associated with the <see cref="VariableExpander">VariableExpander</see>'s <see cref="VariableExpander.ExpandVariable">VariableExpander.ExpandVariable event.</see>
	/// </summary>
	public class ExpandVariableEventArgs : System.ComponentModel.HandledEventArgs
	{
		string _value;

		/// <summary>
		/// Gets the pair of opening and closing characters that delimit this variable replacement string.
		/// </summary>
		public VariableChars Chars{get; private set;}

		/// <summary>
		/// Gets the name of the variable to replace.
		/// </summary>
		public string Name{get; private set;}

		/// <summary>
		/// Gets or sets the value to replace the variable with.
		/// </summary>
		/// <remarks>
		/// The setting of this property will set the value of the <see cref="HandledEventArgs.Handled">Handled property</see> of this type to <c>true</c>.
		/// </remarks>
		public string Value
		{
			get { return _value; }
			// Any assignment, null included, marks the event handled, so clearing a value does not
			// unresolve the variable; set Handled back to false for that.
			set
			{
				_value = value;
				Handled = true;
			}
		}

		/// <summary>
		/// Constructs a new <see cref="ExpandVariableEventArgs"/> object.
		/// </summary>
		/// <param name="chars">The variable characters related to the variable to replace.</param>
		/// <param name="name">The name of the variable to replace.</param>
		/// <param name="defaultHandled">The value of the <see cref="HandledEventArgs.Handled">Handled property</see>.</param>
		public ExpandVariableEventArgs(VariableChars chars, string name, bool defaultHandled)
			: base(defaultHandled)
		{
			// defaultHandled goes to the base constructor. The Value setter is bypassed here, so
			// Value starts null even when Handled starts true.
			Chars = chars;
			Name = name;
		}
	}
}
