using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using draraLix.Resources;

namespace draraLix.Text
{
  /// <summary>
  /// Provides construction of strings with variables.
  /// </summary>
  public class BaseVariableExpander
  {
    /// <summary>
    /// Default syntax is ${name}; the array is shared by all instances and never modified.
    /// </summary>
    private static readonly VariableChars[] _standardChars =
      {
        new VariableChars("${", "}")
      };

    private string _s;

    /// <summary>
    /// Gets or sets the source string.
    /// </summary>
    /// <value>
    /// The source string.
    /// </value>
    public string SourceString
    {
      get { return _s; }
      protected set { _s = value; }
    }

    private IEnumerable<VariableChars> _chars;

    /// <summary>
    /// Gets custom chars used for expanding the variables.
    /// </summary>
    /// <value>
    /// Custom chars used for expanding the variables.
    /// </value>
    public IEnumerable<VariableChars> Chars
    {
      get
      {
        return _chars;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BaseVariableExpander"/> class.
    /// </summary>
    public BaseVariableExpander(string s, IEnumerable<VariableChars> chars)
    {
      _s = s;
      // Copied into a list, so later changes to the caller's sequence do not affect expansion.
      _chars = new List<VariableChars>(chars);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BaseVariableExpander"/> class.
    /// </summary>
    /// <param name="s">The path string containing variables.</param>
    public BaseVariableExpander(string s)
    {
      _s = s;
      _chars = _standardChars;
    }

    /// <summary>
    /// Leaves the source string unset; a derived class must assign SourceString before calling
    /// ExpandCore, which reads its length.
    /// </summary>
    protected BaseVariableExpander(IEnumerable<VariableChars> chars)
    {
      _chars = new List<VariableChars>(chars);
    }

    protected BaseVariableExpander()
    {
      _chars = _standardChars;
    }

    /// <summary>
    /// Returns path with expanded variables.
    /// </summary>
    /// <returns>Path with expanded variables.</returns>
    protected string ExpandCore()
    {
      StringBuilder sb = new StringBuilder(_s.Length);
      ExpandCore(sb);
      return sb.ToString();
    }

    protected void ExpandCore(StringBuilder dst)
    {
      using (var opening = _chars.GetEnumerator())
      {
        for (int startIndex = 0; startIndex < _s.Length; startIndex++)
        {
          bool found = false;
          // Reset restarts the search through the openings at each position. It works because
          // _chars is always an array or a List.
          opening.Reset();
          // The first matching opening wins, so an opening must come before any shorter opening
          // that is its prefix.
          while (!found && opening.MoveNext())
          {
            string currentOpening = opening.Current.Opening;
            if (startIndex + currentOpening.Length <= _s.Length)
            {
              int i;
              for (i = 0; i < currentOpening.Length; i++)
              {
                if (_s[startIndex + i] != currentOpening[i])
                  break;
              }
              if (i == currentOpening.Length)
              {
                // The search starts after the opening, so the name excludes both delimiters; in
                // "a${HOME}/b" the name is HOME.
                int endIndex = FindClosing(_s, opening.Current.Closing, startIndex + currentOpening.Length);
                if (endIndex >= 0)
                {
                  string envVarName = _s.Substring(startIndex + currentOpening.Length, endIndex - startIndex - currentOpening.Length);
                  string expandedVar = ExpandVariableCore(opening.Current, envVarName);
                  // Undefined variables (null) and openings with no closing fall through and are
                  // copied one character at a time, so "${NOPE}" stays as written.
                  if (expandedVar != null)
                  {
                    // endIndex points at the closing; for "}" the loop increment then moves past
                    // it.
                    startIndex = endIndex;
                    // With an empty closing the name ends at whitespace. Stepping back one keeps
                    // that whitespace character in the output.
                    if (opening.Current.Closing.Length == 0)
                      startIndex--;
                    found = true;
                    dst.Append(expandedVar);
                  }
                }
              }
            }
          }
          if (!found) 
            dst.Append(_s[startIndex]);
        }
      }
    }

    private int FindClosing(string s, string closing, int startIndex)
    {
      int endIndex = -1;
      if (closing.Length == 0)
      {
        for (int i = startIndex; i < s.Length; i++)
        {
          if (char.IsWhiteSpace(s[i]))
          {
            endIndex = i;
            break;
          }
        }
        if (endIndex < 0)
          endIndex = s.Length;
      }
      else
        endIndex = s.IndexOf(closing, startIndex);
      return endIndex;
    }

    protected virtual string ExpandVariableCore(VariableChars chars, string name)
    {
      // Derived expanders override this to resolve their own names; returning null leaves the
      // reference unexpanded.
      return ExpandEnvironmentVariable(name);
    }

    private static string ExpandEnvironmentVariable(string name)
    {
      // Returns null for an undefined variable, which keeps the reference literal.
      return Environment.GetEnvironmentVariable(name);
    }

    /// <summary>
    /// Expands ${var} environment variables in specified string.
    /// </summary>
    /// <param name="s">The string to be expanded.</param>
    /// <returns>The string with expanded environment variables.</returns>
    public static string ExpandEnvironmentVariables(string s) 
    {
      BaseVariableExpander builder = new BaseVariableExpander(s);
      return builder.ExpandCore();
    }
  }
}
