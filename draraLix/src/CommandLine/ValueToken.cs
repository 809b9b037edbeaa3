/*
 * Wraps a command-line value as a Token of the ValueToken kind and also keeps the raw text for
 * Value.
 */
using draraLix.CommandLine;

namespace draraLix.CommandLine
{
	class ValueToken : Token
	{

		private string mValue;


		public ValueToken (string value) : base (Token.TokenTypes.ValueToken, value)
		{
			this.mValue = value;
		}

		public string Value {
			get { return this.mValue; }
		}

	} //eof class
} //eof namespace
