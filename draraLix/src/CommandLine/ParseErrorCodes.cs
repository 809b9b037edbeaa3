using System;

namespace draraLix.CommandLine
{
	/// <summary>
	/// Specifies codes that may be included in the <see cref="CommandLineParserException.ErrorCode">ErrorCode</see> property of a <see cref="CommandLineParserException"/> object.
	/// </summary>
	public enum ParseErrorCodes
	{
		/// <summary>
		/// Specifies that a quote was found at the beginning of a command-line, but is missing a terminating quote.
		/// </summary>
		/// <example>
		/// In the following command-line, 
		/// <code>
		/// Demo.exe  /String=&quot;This is a string.
		/// </code>
		/// there is a missing quote at the end of "This is a string." This error is corrected in the following example:
		/// <code>
		/// Demo.exe  /String=&quot;This is a string.&quot;
		/// </code>
		/// </example>
		MissingClosingQuote,

		/// <summary>
		/// Specifies that an option has whitespace or no other characters following the option prefix.
		/// </summary>
		/// <example>
		/// In the following command-line,
		/// <code>
		/// Demo.exe /=value
		/// </code>
		/// the <c>/</c> option prefix is (according to the <see cref="OptionStyles.Windows">OptionStyles.Windows</see> option parsing
		/// style) is followed by an <c>=</c> assignment character parsing characters, meaning the option property
		/// name is missing.  The error can be corrected in the following example:
		/// <code>
		/// Demo.exe /Property=value
		/// </code>
		/// </example>
		EmptyOptionName,

		/// <summary>
		/// Specifies that a command-line option was found without a corresponding <see cref="Option"/> in the command-line schema.
		/// </summary>
		/// <example>
		/// In the following command-line, assuming that the command-line schema does not contain an option named <c>parms</c>, 
		/// <code>
		/// Demo.exe /parms=value
		/// </code>
		/// the application binary is aware of an option named <c>parameters</c> or a short name <c>p</c>.  The error
		/// may be corrected in the following example:
		/// <code>
		/// Demo.exe /parameters=value
		/// </code>
		/// </example>
		UnknownOption,

		/// <summary>
		/// Specifies an option is <see cref="Option.Cardinality">required</see> in the <see cref="CommandLine">CommandLine</see> schema, but is
		/// missing in the command-line.
		/// </summary>
		/// <example>
		/// In the following command-line, assuming a required parametometric option named <c>property</c> exists in the <see cref="CommandLine">CommandLine</see>, 
		/// <code>
		/// Demo.exe
		/// </code>
		/// there is a required option named <c>property</c> that must be specified in the command-line for the application
		/// to work properly.  The error is corrected in the following example:
		/// <code>
		/// Demo.exe /property=value
		/// </code>
		/// </example>
		MissingRequiredOption,

		/// <summary>
		/// Specifies an option was found in the <see cref="CommandLine">CommandLine</see> has a <see cref="Option.ValueCardinality"/> of <see cref="DataCardinality.None"/> or
		/// states that assigned options are always prohibited, but only to assign a value with the assignment character.
		/// </summary>
		/// <example>
		/// In the following command-line, assuming that there is an option titled <c>/Prohibited</c> in the <see cref="CommandLine">CommandLine</see> object, 
		/// that the option is not <see cref="Option.Flag">flagged</see>, and that the option's <see cref="Option.ValueCardinality"/> of <see cref="DataCardinality.None"/>, 
		/// or <see cref="OptionPresence.Prohibited">OptionPresence.Prohibited</see>, 
		/// <code>
		/// Demo.exe /Prohibited=Value
		/// </code>
		/// the option is not permitted to have a value, but a value is specified.  This error can be resolved with the following command-line:
		/// <code>
		/// Demo.exe /prohibited
		/// </code>
		/// </example>
		UnexpectedAssignment,

		/// <summary>
		/// Specifies that the amount of one or more items in a <see cref="CommandLine"/> object violated their mutual presence or relative
		/// presence.
		/// </summary>
		IllegalCardinality,

		/// <summary>
		/// Specifies that an option was found in the command-line, the option exists in the schema, but it was missing a value.
		/// </summary>
		/// <example>
		/// In the following command-line, assuming that the command-line schema contains an option named <c>value</c> that must have a value associated, 
		/// <code>
		/// Demo.exe /value
		/// </code>
		/// the application expects a value with the option.  The error can be corrected with the following example:
		/// <code>
		/// Demo.exe /value=value
		/// </code>
		/// </example>
		/// <remarks>
		/// Options that require a value must be followed by the characters <see cref="Option.AssignmentCharacters">CommandLineParser.Default.AssignmentCharacters</see>.  By default,
		/// they are <c>:</c> and <c>=</c>.  When quoting a string, the characters <see cref="Option.QuotationCharacters">CommandLineParser.Default.QuotationCharacters</see> must surround
		/// the full contents of the quote.  This means the argument <c>example="value"</c> is acceptable but <c>example=va"lu"e</c> is not.
		/// </remarks>
		MissingValue,

		/// <summary>
		/// Specifies an option was found in the <see cref="CommandLine">CommandLine</see> has a <see cref="Option.ValueCardinality"/> of <see cref="DataCardinality.Zero"/> or
		/// states that indicators are always prohibited, but is marked as an indicator anyway.
		/// </summary>
		/// <example>
		/// In the following command-line, assuming that there is an option titled <c>/Indicated</c> in the <see cref="CommandLine">CommandLine</see> object, 
		/// that the option is not <see cref="Option.Flag">flagged</see>, and that the option's <see cref="Option.ValueCardinality"/> of <see cref="DataCardinality.Zero"/> or
		/// that the option has been given a <see cref="Option.BooleanFunction">BooleanFunction</see> of <see cref="BoolFunction.UsePrefix">UsePrefix</see>
		/// that prohibits the the prefix
		/// <code>
		/// Demo.exe +value
		/// </code>
		/// the option must not be marked as an indicator, but is.  This error can be resolved with the following command-line:
		/// <code>
		/// Demo.exe -value
		/// </code>
		/// </example>
		AssignmentToNonValueOption,

		/// <summary>
		/// Specifies that an option is prohibited from being specified through additional criteria. <code>Demo.exe /prohibited /mymode</code>
		/// can be used to resolve this error.
		/// </summary>
		///<example>
		/// In the following command-line, assuming <c>/Prohibited</c> is prohibited by <c>/MyMode</c>,
		/// <code>
		/// Demo.exe /Prohibited
		/// </code>
		/// the option is included, but the requisite option <c>/MyMode</c> is missing, so the option is prohibited.
		/// </example>
		OptionProhibited,

		/// <summary>
		/// Thrown when a value specified in the command-line is derived from a 32-bit or 64-bit signed integer master tracking type,
		/// and the value specified is too large to fit within the property.
		/// </summary>
		/// <example>
		/// In the following command-line, assuming that the bounds for the integer property <c>/Min100Max255</c> is set at a permitted
		/// range of 100-255 by its attribute type,
		/// <code>
		/// Demo.exe /Min100Max255=1
		/// </code>
		/// the application has defined the above constraint that the limit is positive on the greater bound and the value is too
		/// small to be valid.  This error can be corrected with the following command-line:
		/// <code>
		/// Demo.exe /Min100Max255=120
		/// </code>
		/// </example>
		/// <seealso cref="OptionPropertyAttribute">The OptionPropertyAttribute Class</seealso>
		Overflow,

		/// <summary>
		/// Thrown when a value specified in the commande-line is outside the range of permitted specifications, like for enumerator
		/// formats, older formats with more specific constraints, or <see cref="DateTime"/> formats.
		/// </summary>
		/// <example>
		/// In the following command-line, 
		/// <code>
		/// Demo.exe /DateTime=today
		/// </code>
		/// the application must resolve the <c>today</c> string as an ISO 8061 date for the <c>/DateTime</c> property, but that
		/// the string is improperly-formatted as an ISO 8601 date.  This error may be resolved with the following command-line:
		/// <code>
		/// Demo.exe /DateTime=2008-02-20
		/// </code>
		/// </example>
		InvalidFormat,

		/// <summary>
		/// Thrown when a filename specified in the command-line does not exist when <see cref="FileFlags.ValidateFileExists"/> is used
		/// to specify a <see cref="FileType"/> in use.
		/// </summary>
		/// <example>
		/// In the following command-line,
		/// <code>
		/// Demo.exe /filename=nonexistanttextfile.txt
		/// </code>
		/// the application is expecting an input file name that exists within the schema in the <see cref="Option.FileFlags">FileFlags</see> value for the
		/// <c>/filename</c> option.  This error can be corrected with the following command-line:
		/// <code>
		/// Demo.exe /filename=usethisfile.txt
		/// </code>
		/// </example>
		FileNotFound,

		/// <summary>
		/// Thrown when a property has been specified within a schema that requires explicit list of values that was not within
		/// the set provided in the property attribute of the master command-line schema, CommandLine option values were not in the
		/// specified set that is permitted by the application for a given option, or when a ranged value like <see cref="short.MinValue">short.MinValue</see>
		/// to <see cref="short.MaxValue">short.MaxValue</see> was used instead of the specified range from <c>0</c> to <c>60</c>.
		/// </summary>
		/// <example>
		/// In the following command-line, assuming that the default command-line schema defines there is a property named <c>Protocol</c> with a range
		/// of string values, 
		/// <code>
		/// Demo.exe /Protocol=ReallyFast
		/// </code>
		/// the option value is not within the given set of values the property is permitted to take.  This error may be corrected
		/// in the following command-line:
		/// <code>
		/// Demo.exe /Protocol=Fast
		/// </code>
		/// </example>
		InvalidValue,

		/// <summary>
		/// Thrown when an unknown parsing error occurs because something internally went wrong during the parsing process.
		/// </summary>
		UnknownError
	}
}
