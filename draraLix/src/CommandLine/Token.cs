namespace draraLix.CommandLine
{
	/// <summary>
	/// Base of the tokens read from a command line; it keeps the token's type and its text.
	/// </summary>
	class Token
	{
		/// <summary>
		/// Kinds of token.
		/// </summary>
		public enum TokenTypes
		{
			ValueToken
		}

		private readonly TokenTypes mTokenType;
		private readonly string mText;

		protected Token (TokenTypes tokenType, string text)
		{
			this.mTokenType = tokenType;
			this.mText = text;
		}

		public TokenTypes TokenType {
			get { return this.mTokenType; }
		}

		public string Text {
			get { return this.mText; }
		}
	} //eof class
} //eof namespace
