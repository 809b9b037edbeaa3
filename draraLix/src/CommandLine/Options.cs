using System;

namespace draraLix.CommandLine
{
	/// <summary>
	/// Denotes the type of function performed by an <see cref="OptionPropertyAttribute"/>-specified
	/// property marked with <see cref="bool"/>-type.
	/// </summary>
	public enum BoolFunction
	{
		/// <summary>
		/// Denotes that when the option is encountered in the command-line, the value
		/// of the <see cref="bool"/> is assigned within the command-line.
		/// </summary>
		Value,

		/// <summary>
		/// Denotes that when the option is encountered in the command-line, the value
		/// of the <see cref="bool"/> is assigned to <c>true</c>.
		/// </summary>
		TrueIfPresent,

		/// <summary>
		/// Denotes that when the option is nencountered in the command-line, the value
		/// of the <see cref="bool"/> is assigned to <c>false</c>.
		/// </summary>
		FalseIfPresent,

		/// <summary>
		/// Denotes that if the value is specified by assignment (ie, with an <c>=value</c>
		/// or leading <c>:</c>), the value is derived from the assignment.  If the value is not
		/// specified by assignment, the value is assigned fo <c>true</c> if the assignment
		/// specifices the <c>/<em>OptionPrefix</em>OptionName</c> or derived from the command-line
		/// directly through <c>=value</c> or <c>:value</c>.  If the <c>boom</c> is specified directly
		/// as <c>-boom</c>, then it becomes <c>false</c>; if it is specified implicitly like
		/// <c>-boom=true</c>, then the command-line derived value is used, so the property takes a value of
		/// <c>true</c>.
		/// </summary>
		/// <example>
		/// If <c>boom</c> is an option that supports this functionality;
		/// <code>
		/// <opt name="boom" brief="A <see cref="bool">boolean</see> value." />
		/// </code>
		/// the call can take the form ``app -boom=value'' or ``app /boom=value'' to get the desired
		/// <c>true</c>-or-<c>false</c> boolean return value.  If only ``-boom'' was specified, then
		/// the property is <c>false</c>.  If application of the command was ``app /+boom=value'', then
		/// the property is <c>true</c>.
		/// </example>
		UsePrefix
	}

	/// <summary>
	/// Defines the types of option requirements that can be specified for a  <see cref="OptionRequirement">OptionRequirement</see>
	/// that applies to this option.
	/// </summary>
	public enum OptionGroupRequirement
	{
		/// <summary>
		/// Indicates the <see cref="OptionGroupRequirement"/> has no means of enforcing
		/// a constraint on any <see cref="Option"/> object belonging to the <c>OptionGroup</c>.
		/// </summary>
		None,

		/// <summary>
		/// At most one <see cref="Option"/> without a
		/// <see cref="Option.WhenModifiedByArgument">WhenModifiedByArgument</see> flag set on an <see cref="Option">Option</see>
		/// object is permitted to exist in the command-line.
		/// </summary>
		AtMostOne,

		/// <summary>
		/// At least one <see cref="Option"/> in the the command-line must exist
		/// that is a member of this <see cref="Option.OptionGroup"/>.
		/// </summary>
		AtLeastOne,

		/// <summary>
		/// Exactly one <see cref="Option"/> in the <see cref="Option.OptionGroup"/> must
		/// exist in the command-line before the command-line can be considered successfully
		/// parsed.
		/// </summary>
		ExactlyOne,

		/// <summary>
		/// All <see cref="Option"/> objects in the <see cref="Option.OptionGroup">OptionGroup</see>
		/// must appear in the command-line for the parse to be considered successful.
		/// </summary>
		All
	}

	/// <summary>
	/// Indicates the style of arguments supported by the parsing engine (which supports
	/// command-line argument styles, response-files, and the less-tested anonymous pipe
	/// inputs) through the <see cref="StringSequence">StringSequence</see> feature.
	/// </summary>
	[Flags]
	public enum OptionStyles
	{
		/// <summary>
		/// Indicates that no styles are permitted for this <see cref="OptionStructure"/>.  
		/// The parsing engine for this <see cref="OptionStructure">OptionStructure</see> should revert to the parsing engine stored in
		/// <see cref="CommandLineParser.Default">CommandLineParser.Default</see>, which is a reference parsing engine.
		/// </summary>
		None = 0x00,

		/// <summary>
		/// Indicates the Windows parsing style, where the <c>/</c> character is used for option prefixing.
		/// </summary>
		Windows = 0x01,

		/// <summary>
		/// Indicates the X11 parsing style, where the <c>--</c> (double dash) prefix is used, terminated
		/// with a new argument.  This is equivalent to the <see cref="Option.Faux">Option.Faux</see> GNU
		/// command-line specification, which prohibits indicators from being anything more than the
		/// presence or absence of the argument.
		/// </summary>
		LongUnix = 0x02,

		/// <summary>
		/// Indicates the commpiler-based (C/C++ compilers, mainly) response-file style, which can specify
		/// arguments in a file separated into a line by three-character <c>|@ </c> prefix sequence.
		/// </summary>
		File = 0x04,

		/// <summary>
		/// Indicates the traditional X11 parsing style, where the <c>-</c> (single dash) prefix is used,
		/// and terminates any argument syntax.
		/// </summary>
		ShortUnix = 0x08,

		/// <summary>
		/// Indicates the usage of the <see cref="Option.OptionPrefixPlus">Option.OptionPrefixPlus</see> property.
		/// </summary>
		Plus = 0x10 | ShortUnix,

		/// <summary>
		/// Indicates the recognition of groups acting as a single option's value.  A group creates the effect
		/// where the parsing engine treats the attached option like its value.  For example, <c>x y z</c> in
		/// after a <c>/grouper</c> option is treated the same way as would be with <c>/grouper=[x y z]</c>.
		/// </summary>
		Group = 0x20 | ShortUnix,

		/// <summary>
		/// Indicates usage of <see cref="OptionStyles.LongUnix">LongUnix</see> and <see cref="OptionStyles.ShortUnix">ShortUnix</see> styles
		/// together.
		/// </summary>
		Unix = LongUnix | ShortUnix,

		/// <summary>
		/// Indicates the usage of all available parsing engine styles at once.
		/// </summary>
		All = 0x3F,

	}
}
