/*
 * Represents a SQL command together with its target database and parameters, and runs it through
 * ADO.NET. A query can be given as one string of up to three delimited parts (database, command
 * type and command text), which ParseQuery splits and resolves before handing the text to the
 * parameter expander along with Parameters; the Query property formats the same shape back.
 * CreateCommand, ExecuteReader and ExecuteScalar first check that a database is set and that every
 * input parameter has a value, then build a provider command from the database's factory. ToString
 * and ToLogString render the query for display through SqlQueryFormatOptions.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Collections.Generic;

namespace draraLix.Data.Common
{
  /// <summary>
  /// Encapsulates a SQL query against a Database, including the parameters needed.
  /// </summary>
  public sealed class SqlQuery
  {
    const char _defaultQuerySplitChar = '#';
    const string NULL_VALUE = "NULL";
    const string QUOTE_DELIMITER = "'";
    /// <summary>
    /// Current delimiter between query parts; it survives resets, so a delimiter set through
    /// QueryPartDelimiter or a backslash prefix applies to later parses and to formatting.
    /// </summary>
    char _querySplitChar = _defaultQuerySplitChar;
    
    DatabaseSetup _database;
    CommandType _commandType;
    string _commandText;
    IQueryParameterExpander _parameterExpander;
    IDatabaseSetupResolver _databaseSetupResolver;
    static IDatabaseSetupResolver _defaultDatabaseSetupResolver;
    QueryParameterCollection _parameters;

    static SqlQuery()
    {
      // The default resolver comes from the database list in configuration; without that section
      // it stays null, and named databases then resolve only through a resolver assigned in code.
      DatabaseSetupListSection section = DatabaseSetupListSection.GetSection();
      if (section != null)
      {
        IDictionary<string, DatabaseSetup> dict = section.Databases;
        _defaultDatabaseSetupResolver = new DictionaryDatabaseSetupResolver(dict);
      }
    }

    public SqlQuery()
    {
      ResetQuery();
    }

    public SqlQuery(string query)
    {
      ParseQuery(query);
    }

    public SqlQuery(DatabaseSetup database)
    {
      _database = database;
      ResetQuery();
    }

    public SqlQuery(DatabaseSetup database, string query)
      : this(database)
    {
      // The _database set by the chained constructor survives parsing unless the string itself
      // names a database.
      ParseQuery(query);
    }

    public SqlQuery(DatabaseSetup database, string query, params QueryParameter[] parameters)
      : this(database, query)
    {
      // Parameters are merged after parsing because ParseQuery clears the collection; each given
      // parameter replaces one of the same name or is appended.
      SetParameters(parameters);
    }

    public SqlQuery(string query, params QueryParameter[] parameters)
      : this(query)
    {
      SetParameters(parameters);
    }

    void ParseQuery(string query)
    {
      char splitChar = _querySplitChar;
      ResetQuery();
      _querySplitChar = splitChar;
      if (!String.IsNullOrEmpty(query))
      {
        // A leading backslash makes the next character the delimiter: for \|Main|Text|SELECT 1 the
        // delimiter becomes | and Main|Text|SELECT 1 is what gets split.
        if (query[0] == '\\' && query.Length > 1)
        {
          _querySplitChar = query[1];
          query = query.Substring(2);
        }

        string[] queryItems = query.Split(new char[] { _querySplitChar });
        // Parts are read from the end: one part is command text only, two add a command type,
        // three add a database. Command text that itself contains the delimiter yields extra
        // parts, and more than three parts is a FormatException.
        if (queryItems.Length < 1 || queryItems.Length > 3)
        {
          throw new FormatException(Resources.Messages.SqlQuery_InvalidFormat);
        }

        _commandType = CommandType.Text;
        // Example with the default delimiter: Main#StoredProcedure#GetUsers gives database Main,
        // CommandType.StoredProcedure and command text GetUsers.
        _commandText = queryItems[queryItems.Length - 1];
        if (queryItems.Length > 1)
        {
          _commandType = GetCommandType(queryItems[queryItems.Length - 2]);
          if (queryItems.Length > 2)
          {
            _database = GetDatabase(queryItems[queryItems.Length - 3]);
          }
        }

        ProcessCommandText();
      }
    }

    void ResetQuery()
    {
      _commandType = CommandType.Text;
      _commandText = String.Empty;
      // Restores the default delimiter; ParseQuery keeps the current delimiter across this reset.
      _querySplitChar = _defaultQuerySplitChar;
    }

    CommandType GetCommandType(string s)
    {
      CommandType commandType = CommandType.Text;
      // An empty part means Text, which Format relies on when it writes two delimiters in a row;
      // any other value is matched to a CommandType name case-insensitively.
      if (!String.IsNullOrEmpty(s) &&
        !Enum.TryParse<CommandType>(s, true, out commandType))
      {
        throw new FormatException(String.Format(
          System.Globalization.CultureInfo.CurrentCulture,
          Resources.Messages.SqlQuery_InvalidCommandType, s));
      }
      return commandType;
    }

    DatabaseSetup GetDatabase(string s)
    {
      DatabaseSetup setup = null;
      // Only one resolver is consulted: an instance resolver, when set, hides the static default
      // even when it finds nothing.
      IDatabaseSetupResolver resolver = _databaseSetupResolver ?? _defaultDatabaseSetupResolver;
      if (resolver != null)
      {
        setup = resolver.ResolveDatabaseSetup(s);
      }
      if (setup == null)
      {
        // An unresolved part containing '=' is taken as an inline setup string for
        // DatabaseSetup.FromString; a plain unknown name is a FormatException.
        if (s.IndexOf('=') >= 0)
        {
          setup = DatabaseSetup.FromString(s);
        }
        else
        {
          throw new FormatException(String.Format(
            System.Globalization.CultureInfo.CurrentCulture,
            Resources.Messages.SqlQuery_DatabaseNameNotResolved, s));
        }
      }
      return setup;
    }

    void ProcessCommandText()
    {
      QueryParameterCollection parameters = Parameters;
      // The collection is emptied before the expander receives it together with the text, so
      // parameters from a previous parse do not carry over.
      parameters.Clear();

      IQueryParameterExpander expander = ParameterExpander;
      _commandText = expander.ExpandParameters(_commandText, parameters);
    }

    void SetParameters(QueryParameter[] parameters)
    {
      if (parameters != null && parameters.Length > 0)
      {
        QueryParameterCollection collection = Parameters;
        for (int i = 0; i < parameters.Length; i++)
        {
          // Matching by name keeps one entry per name: an existing entry is overwritten in place
          // and keeps its position.
          int index = collection.IndexOf(parameters[i].ParameterName);
          if (index >= 0)
          {
            collection[index] = parameters[i];
          }
          else
          {
            collection.Add(parameters[i]);
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the <b>DatabaseSetup</b> containing the Database where
    /// the SQL Query will be executed.
    /// </summary>
    public DatabaseSetup Database
    {
      get { return _database; }
      set { _database = value; }
    }

    /// <summary>
    /// Gets or sets the <b>CommandType</b> of the SQL Query.
    /// </summary>
    public CommandType CommandType
    {
      get { return _commandType; }
      set { _commandType = value; }
    }

    /// <summary>
    /// Gets or sets the text of the query.
    /// </summary>
    public string CommandText
    {
      get { return _commandText; }
      set { _commandText = value; }
    }

    /// <summary>
    /// Gets or sets the character used to delimit query parts.
    /// </summary>
    public char QueryPartDelimiter
    {
      get { return _querySplitChar; }
      set { _querySplitChar = value; }
    }

    /// <summary>
    /// Gets or sets a string representing the entire query, including the database
    /// and all database parameters.
    /// </summary>
    public string Query
    {
      // The getter uses the parsable options: alias preferred, command type only when it is not
      // Text, inverse-expanded text and security information kept, so its output has the shape the
      // setter parses.
      get { return ToString(_parsableFormatOptions); }
      set { ParseQuery(value); }
    }

    /// <summary>
    /// Gets or sets the expander that will be used to expand parameters in the
    /// commandText to the corresponding parameters.
    /// </summary>
    public IQueryParameterExpander ParameterExpander
    {
      get
      {
        if (_parameterExpander == null)
        {
          _parameterExpander = new QueryParameterExpander();
        }
        return _parameterExpander;
      }
      set
      {
        _parameterExpander = value;
      }
    }

    /// <summary>
    /// Gets or sets the database setup resolver that will be used in the
    /// <see cref="SqlQuery.Query"/> property to resolve named data sources.
    /// </summary>
    public IDatabaseSetupResolver DatabaseSetupResolver
    {
      get { return _databaseSetupResolver; }
      set { _databaseSetupResolver = value; }
    }

    /// <summary>
    /// Gets or sets the database setup resolver that will be used in the
    /// <see cref="SqlQuery.Query"/> property to resolve named data sources.
    /// </summary>
    public static IDatabaseSetupResolver DefaultDatabaseSetupResolver
    {
      get { return _defaultDatabaseSetupResolver; }
      set { _defaultDatabaseSetupResolver = value; }
    }

    /// <summary>
    /// Gets the parameters used to execute this SQL Query.
    /// </summary>
    public QueryParameterCollection Parameters
    {
      get
      {
        if (_parameters == null)
        {
          // The collection is created on first use and keeps a reference back to this query for
          // ProvideValues.
          _parameters = new QueryParameterCollection(this);
        }
        return _parameters;
      }
    }

    static SqlQueryFormatOptions __defaultFormatOptions;
    static SqlQueryFormatOptions _defaultFormatOptions
    {
      get
      {
        if (__defaultFormatOptions == null)
        {
          __defaultFormatOptions = new SqlQueryFormatOptions();
        }
        return __defaultFormatOptions;
      }
    }

    static SqlQueryFormatOptions __parsableFormatOptions;
    static SqlQueryFormatOptions _parsableFormatOptions
    {
      get
      {
        if (__parsableFormatOptions == null)
        {
          __parsableFormatOptions = new SqlQueryFormatOptions();
          __parsableFormatOptions.DatabaseFormat = DatabaseFormatOption.PreferAlias;
          __parsableFormatOptions.CommandType = CommandTypeFormatOption.Default;
          __parsableFormatOptions.CommandText = CommandTextFormatOption.Parsable;
          __parsableFormatOptions.HideSecurityInformation = false;
        }
        return __parsableFormatOptions;
      }
    }

    static SqlQueryFormatOptions _logFormatOptions;
    /// <summary>
    /// Gets or sets options to be used by default in the <see cref="ToLogString"/>
    /// method.
    /// </summary>
    public static SqlQueryFormatOptions LogFormatOptions
    {
      get
      {
        if (_logFormatOptions == null)
        {
          _logFormatOptions = new SqlQueryFormatOptions();
          _logFormatOptions.Parameters = QueryParametersFormatOption.KeyValueList;
          // Log output lists parameters as name/value pairs and cuts each value after 20
          // characters.
          _logFormatOptions.MaximumParameterValueLength = 20;
        }
        return _logFormatOptions;
      }
    }

    /// <summary>
    /// Returns a new string representing the query, parameters and the resolved
    /// database.
    /// </summary>
    /// <returns>A new string.</returns>
    public override string ToString()
    {
      return ToString((SqlQueryFormatOptions)null);
    }

    /// <summary>
    /// Returns a new string representing the query, parameters and the resolved
    /// database. The string is specialized for logging use.
    /// </summary>
    /// <returns>A new string.</returns>
    public string ToLogString()
    {
      return ToString(LogFormatOptions);
    }

    public string ToString(SqlQueryFormatOptions options)
    {
      if (options == null)
      {
        options = _defaultFormatOptions;
      }
      StringBuilder sb = new StringBuilder();
      Format(sb, options);
      return sb.ToString();
    }

    void Format(StringBuilder s, SqlQueryFormatOptions options)
    {
      int count = 0;
      string delimiter = options.QueryPartDelimiter;
      if (delimiter == null)
      {
        // With no delimiter in the options, the query's own delimiter is used, the same one
        // ParseQuery splits on.
        delimiter = new String(_querySplitChar, 1);
      }

      /* Database */
      if (options.DatabaseFormat != DatabaseFormatOption.None)
      {
        if (_database != null)
        {
          if (options.DatabaseFormat == DatabaseFormatOption.PreferAlias && !String.IsNullOrEmpty(_database.Name))
          {
            s.Append(_database.Name);
          }
          else
          {
            s.Append(_database.ToString(options.HideSecurityInformation ? DatabaseSetupStringFormat.RemoveSecurityInformation : DatabaseSetupStringFormat.Default));
          }
          // count records how many parts have been written and decides where delimiters go.
          count++;
        }
      }

      /* CommandType */
      if (options.CommandType != CommandTypeFormatOption.None)
      {
        // The delimiter is written even when the command type is then skipped: with Default
        // options, database Main and a Text command SELECT 1, the output is Main##SELECT 1, whose
        // empty middle part parses back as Text. Without a database nothing precedes the text.
        if (count > 0)
        {
          s.Append(delimiter);
        }
        if (options.CommandType != CommandTypeFormatOption.Default || _commandType != CommandType.Text)
        {
          s.Append(_commandType);
          count++;
        }
      }

      /* CommandText */
      if (options.CommandText != CommandTextFormatOption.None)
      {
        if (count > 0)
        {
          s.Append(delimiter);
        }
        switch (options.CommandText)
        {
          case CommandTextFormatOption.Executable:
            s.Append(_commandText);
            break;
          case CommandTextFormatOption.InlineParameters:
            new QueryVariableInlineExpander(_commandText, _parameters, options).Expand(s);
            break;
          case CommandTextFormatOption.Parsable:
            new QueryVariableInverseExpander(_commandText, _parameters).Expand(s);
            break;
        }
        count++;
      }

      /* Parameters */
      if (options.Parameters == QueryParametersFormatOption.KeyValueList && _parameters != null && _parameters.Count > 0)
      {
        string paramsDelimiter = options.ParameterListOpeningString;
        if (count == 0)
        {
          // When the list is the only output, it opens without the leading space, so " (" becomes
          // "(".
          paramsDelimiter = paramsDelimiter.Trim();
        }
        s.Append(paramsDelimiter);
        for (int i = 0; i < _parameters.Count; i++)
        {
          if (i > 0)
          {
            s.Append(options.ParameterListDelimiter);
          }

          QueryParameter param = _parameters[i];
          string value;
          // An unset parameter shows UnsetParameterString when one is configured; otherwise its
          // current value is formatted anyway.
          if (param.IsValueSet || options.UnsetParameterString == null)
          {
            value = FormatParamValueToString(param, options);
          }
          else
          {
            value = options.UnsetParameterString;
          }
          // ParameterFormat receives the name, value and DbType as {0}, {1} and {2}; the default
          // format prints @id=5.
          s.AppendFormat(options.ParameterFormat, param.ParameterName, value, param.DbType);
        }
        s.Append(options.ParameterListClosingString);
      }
    }

    internal static string FormatParamValueToString(QueryParameter param, SqlQueryFormatOptions options)
    {
      if (param.IsNull)
      {
        // A null parameter is written as the bare word NULL, without quotes.
        return NULL_VALUE;
      }
      StringBuilder paramValueSb = new StringBuilder();
      bool isString = param.IsString;
      if (isString)
      {
        paramValueSb.Append(QUOTE_DELIMITER);
      }
      string paramValue = param.Value.ToString();
      if (isString)
      {
        // Single quotes inside strings are doubled, as in SQL literals, before any truncation.
        paramValue = paramValue.Replace(QUOTE_DELIMITER, QUOTE_DELIMITER + QUOTE_DELIMITER);
      }

      // Example: with a limit of 20, the 26-letter string abcdefghijklmnopqrstuvwxyz becomes
      // 'abcdefghijklmnopqrst...'; a limit of 0 means no cut.
      bool needsEllipsis = (options.MaximumParameterValueLength > 0 && paramValue.Length > options.MaximumParameterValueLength);
      if (needsEllipsis)
      {
        paramValue = paramValue.Substring(0, options.MaximumParameterValueLength);
      }
      paramValueSb.Append(paramValue);
      if (needsEllipsis)
      {
        paramValueSb.Append(options.Ellipsis);
      }
      if (isString)
      {
        paramValueSb.Append(QUOTE_DELIMITER);
      }
      return paramValueSb.ToString();
    }

    internal void Parameters_ProvideValues(IQueryParameterValueProvider provider, bool force)
    {
      for (int i = 0; i < _parameters.Count; i++)
      {
        QueryParameter qp = _parameters[i];
        // With force, existing values are overwritten; otherwise only unset parameters are offered
        // to the provider. A parameter the provider has no value for keeps its current state.
        if (force || !qp.IsValueSet)
        {
          object value;
          if (provider.TryGetParameterValue(qp, out value))
          {
            qp.SetValueCoerce(value);
          }
        }
      }
    }

    void NeedsDatabaseSetup()
    {
      // Every public execution method checks this first; the internal WithDatabase variants take
      // the database from their caller instead.
      if (_database == null)
      {
        throw new InvalidOperationException(Resources.Messages.SqlQuery_DatabaseNotSetup);
      }
    }

    void NeedParameters()
    {
      CheckAllParametersHaveValue();
    }

    bool DoAllParametersHaveValue(StringBuilder unsetParameters)
    {
      bool hasValue = true;
      int unsetCount = 0;
      QueryParameterCollection parameters = Parameters;
      for (int i = 0; i < parameters.Count; i++)
      {
        QueryParameter parameter = parameters[i];
        // Parameters for which IsInput is false are not checked.
        if (!parameter.IsValueSet && parameter.IsInput)
        {
          hasValue = false;
          // With a null builder the first gap ends the scan; otherwise all missing names are
          // collected and joined with commas, for example a, b.
          if (unsetParameters == null)
          {
            break;
          }
          if (unsetCount > 0)
          {
            unsetParameters.Append(", ");
          }
          unsetParameters.Append(parameter.ParameterName);
          unsetCount++;
        }
      }
      return hasValue;
    }

    void CheckAllParametersHaveValue()
    {
      StringBuilder unset = new StringBuilder();
      if (!DoAllParametersHaveValue(unset))
      {
        throw new InvalidOperationException(String.Format(
          System.Globalization.CultureInfo.CurrentCulture,
          Resources.Messages.SqlQuery_ParametersNotSet,
          unset));
      }
    }

    /// <summary>
    /// Creates a <b>DbCommand</b> object using the <b>SqlQuery</b> data.
    /// </summary>
    /// <returns>A new <b>DbCommand</b>.</returns>
    public DbCommand CreateCommand()
    {
      NeedsDatabaseSetup();
      return CreateCommandWithDatabase(_database);
    }

    internal DbCommand CreateCommandWithDatabase(DatabaseSetup database)
    {
      DbCommand cmd = null;
      // Parameters are checked before any provider object exists, so a missing value leaves
      // nothing to clean up.
      NeedParameters();

      try
      {
        cmd = database.Factory.CreateCommand();
        cmd.CommandType = _commandType;
        cmd.CommandText = _commandText;
        // Provider-specific parameters are created from the command itself; if any step throws,
        // the half-built command is disposed before the exception is rethrown.
        Parameters.CopyTo(cmd);
      }
      catch
      {
        if (cmd != null)
        {
          cmd.Dispose();
        }
        throw;
      }

      return cmd;
    }

    public DbDataReader ExecuteReader()
    {
      NeedsDatabaseSetup();
      return ExecuteReaderWithDatabase(_database);
    }

    internal DbDataReader ExecuteReaderWithDatabase(DatabaseSetup database)
    {
      using (DbCommand cmd = CreateCommandWithDatabase(database))
      {
        DbConnection cn = database.OpenConnection();
        try
        {
          cmd.Connection = cn;
          // CloseConnection hands the connection to the reader, so closing the reader closes it;
          // the connection is disposed here only when execution fails.
          return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }
        catch
        {
          cn.Dispose();
          throw;
        }
      }
    }

    public object ExecuteScalar()
    {
      NeedsDatabaseSetup();
      return ExecuteScalarWithDatabase(_database);
    }

    internal object ExecuteScalarWithDatabase(DatabaseSetup database)
    {
      using (DbCommand cmd = CreateCommandWithDatabase(database))
      {
        using (DbConnection cn = database.OpenConnection())
        {
          cmd.Connection = cn;
          // Unlike the reader path, both the connection and the command are disposed as soon as
          // the scalar is returned.
          return cmd.ExecuteScalar();
        }
      }
    }
  }
}
