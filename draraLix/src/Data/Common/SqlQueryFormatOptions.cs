/*
 * Holds the switches and strings SqlQuery uses to render itself as text: which parts to write, how
 * the parameter list looks and how long values may get.
 */
namespace draraLix.Data.Common
{
  public sealed class SqlQueryFormatOptions
  {
    DatabaseFormatOption _databaseFormat;
    CommandTypeFormatOption _commandType;
    CommandTextFormatOption _commandText;
    QueryParametersFormatOption _parameters;

    public DatabaseFormatOption DatabaseFormat
    {
      get { return _databaseFormat; }
      set { _databaseFormat = value; }
    }

    public CommandTypeFormatOption CommandType
    {
      get { return _commandType; }
      set { _commandType = value; }
    }

    public CommandTextFormatOption CommandText
    {
      get { return _commandText; }
      set
      {
        _commandText = value;
        // Inline command text and inline parameters go together, so each setter also sets the
        // other; moving one away from inline leaves the other as it was.
        if (_commandText == CommandTextFormatOption.InlineParameters)
        {
          _parameters = QueryParametersFormatOption.Inline;
        }
      }
    }

    public QueryParametersFormatOption Parameters
    {
      get { return _parameters; }
      set
      {
        _parameters = value;
        if (_parameters == QueryParametersFormatOption.Inline)
        {
          _commandText = CommandTextFormatOption.InlineParameters;
        }
      }
    }

    public bool HideSecurityInformation { get; set; }

    /// <summary>
    /// When null, SqlQuery uses its own part delimiter.
    /// </summary>
    public string QueryPartDelimiter { get; set; }

    public string ParameterListOpeningString { get; set; }

    public string ParameterListClosingString { get; set; }

    public string ParameterListDelimiter { get; set; }

    public string ParameterFormat { get; set; }

    /// <summary>
    /// When null, unset parameters are formatted from their current value instead of being shown as
    /// a placeholder.
    /// </summary>
    public string UnsetParameterString { get; set; }

    public int MaximumParameterValueLength { get; set; }

    public string Ellipsis { get; set; }

    public SqlQueryFormatOptions()
    {
      HideSecurityInformation = true;
      CommandText = CommandTextFormatOption.Executable;

      ParameterListOpeningString = " (";
      ParameterListClosingString = ")";
      ParameterListDelimiter = ", ";
      ParameterFormat = "@{0}={1}";
      // A value of 0 disables truncation of parameter values.
      MaximumParameterValueLength = 0;
      
      Ellipsis = "...";
    }
  }
}
