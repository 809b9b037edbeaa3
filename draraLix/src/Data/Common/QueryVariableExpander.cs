/*
 * Converts between query text with variable markers and ADO.NET-style "@name" placeholders backed
 * by a QueryParameterCollection. QueryVariableExpander replaces each marker with "@name" and adds
 * a parameter, reading an optional ":DbType" and ":Direction" suffix from the marker. The two
 * inverse expanders scan for "@" markers and rewrite only the names found in the collection: one
 * restores the "${name:DbType:Direction}" form, and the other inlines a formatted value.
 * BaseVariableExpander finds the markers through ExpandCore and calls ExpandVariableCore once for
 * each marker.
 */
using System;
using System.Globalization;
using System.Data;
using draraLix.Text;
using draraLix.Data.Resources;

namespace draraLix.Data.Common
{
    /// <summary>
    /// Разворачивает переменные запроса.
    /// </summary>
    public class QueryVariableExpander : BaseVariableExpander
    {
        QueryParameterCollection _parameters;

        public QueryVariableExpander(string commandText, QueryParameterCollection parameters)
            : base(commandText)
        {
            _parameters = parameters;
        }

        protected override string ExpandVariableCore(VariableChars chars, string name)
        {
            // parse: DbType and Direction
            string paramName = name;
            QueryParameter param = new QueryParameter();
            if (name.IndexOf(':') > 0)
            {
                string[] parts = name.Split(':');
                paramName = parts[0];
                DbType dbType;
                // Parsing ignores case, so "int32" is accepted; an unknown type or direction
                // raises FormatException naming both the bad part and the parameter.
                if (Enum.TryParse<DbType>(parts[1], true, out dbType))
                {
                    param.DbType = dbType;
                }
                else
                {
                    throw new FormatException(string.Format(
                        CultureInfo.CurrentCulture, Messages.QueryVariableExpander_BadDbType,
                        parts[1], paramName));
                }
                if (parts.Length > 2)
                {
                    ParameterDirection dir;
                    if(Enum.TryParse<ParameterDirection>(parts[2], true, out dir))
                    {
                        param.Direction = dir;
                    }
                    else
                    {
                        throw new FormatException(string.Format(
                            CultureInfo.CurrentCulture, Messages.QueryVariableExpander_BadParameterDirection,
                            parts[2], paramName));
                    }
                }
            }
            param.ParameterName = paramName;
            // Add is called once for every marker occurrence, so a name that appears twice reaches
            // Add twice.
            _parameters.Add(param);
            return "@" + paramName;
        }

    	public string Expand()
    	{
    		return ExpandCore();
    	}
    }

    internal abstract class QueryVariableInverseExpanderBase: BaseVariableExpander
    {
        QueryParameterCollection _parameters;

        protected abstract string ExpandParameterValue(QueryParameter param);

        protected QueryParameterCollection Parameters
        {
            get
            {
                return _parameters;
            }
        }

        protected QueryVariableInverseExpanderBase(string query, QueryParameterCollection parameters)
            : base(query, new VariableChars[] { new VariableChars("@", string.Empty) })
        {
            _parameters = parameters;
        }

        protected override string ExpandVariableCore(VariableChars chars, string name)
        {
            // The marker runs to the next whitespace, so the name ends at the first character that
            // no parameter name holds, as in "@id," or "@id)"; that rest is kept. A name that is no
            // parameter, as in "@@IDENTITY", stays as written.
            int end = 0;
            while (end < name.Length && (char.IsLetterOrDigit(name[end]) || name[end] == '_'))
                end++;
            int index = Parameters.IndexOf(name.Substring(0, end));
            if (index < 0)
                return null;
            // Example: for the name "id)," where "id" is a parameter, the expanded value is
            // followed by "),", so punctuation after the name is kept.
            return ExpandParameterValue(Parameters[index]) + name.Substring(end);
        }

        public void Expand(System.Text.StringBuilder dst)
        {
            ExpandCore(dst);
        }
    }

    internal sealed class QueryVariableInverseExpander : QueryVariableInverseExpanderBase
    {
        /// <summary>
        /// Static and shared, because each instance writes the same opening and closing text.
        /// </summary>
        static readonly VariableChars _chars = new VariableChars("${", "}");

        public QueryVariableInverseExpander(string query, QueryParameterCollection parameters)
            : base(query, parameters)
        {
        }

        protected override string ExpandParameterValue(QueryParameter param)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(
                param.ParameterName.Length + 10);
            sb.Append(_chars.Opening);
            sb.Append(param.ParameterName);
            // The DbType is written even when only Direction is set, because QueryVariableExpander
            // reads the second part as the type and the third as the direction. Examples: "${id}",
            // "${id:Int32}" and "${id:Int32:Output}".
            if (param.HasDbType || param.IsDirectionSet)
            {
                sb.Append(":");
                sb.Append(param.DbType);
                if (param.IsDirectionSet)
                {
                    sb.Append(":");
                    sb.Append(param.Direction);
                }
            }
            sb.Append(_chars.Closing);
            return sb.ToString();
        }
    }

    internal sealed class QueryVariableInlineExpander : QueryVariableInverseExpanderBase
    {
        SqlQueryFormatOptions _options;

        public QueryVariableInlineExpander(string query, QueryParameterCollection parameters, SqlQueryFormatOptions options)
            : base(query, parameters)
        {
            _options = options;
        }

        /// <summary>
        /// Replaces the marker with the parameter's value as text, formatted according to the
        /// options given to the constructor.
        /// </summary>
        protected override string ExpandParameterValue(QueryParameter param)
        {
            return SqlQuery.FormatParamValueToString(param, _options);
        }
    }
}
