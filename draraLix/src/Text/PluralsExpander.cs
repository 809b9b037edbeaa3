using System;
using System.Globalization;
using System.Resources;
using draraLix.Resources;

namespace draraLix.Text
{
  /// <summary>
  /// Provides a definition for custom string formatting.
  /// </summary>
  public class PluralsExpander : IFormatProvider, ICustomFormatter
  {
    private IFormatProvider _fallbackProvider;

    /// <summary>
    /// Built from CurrentCulture when the type initializes, so later culture changes do not reach
    /// Instance.
    /// </summary>
    private static PluralsExpander _instance = new PluralsExpander();

    public static PluralsExpander Instance
    {
      get
      {
        return _instance;
      }
    }

    public PluralsExpander(IFormatProvider fallbackProvider)
    {
      _fallbackProvider = fallbackProvider;
    }

    private PluralsExpander() : this (CultureInfo.CurrentCulture) {}

    /// <summary>
    /// Returns an object that provides formatting services for the specified type. 
    /// </summary>
    /// <param name="formatType">An object that specifies the type of format object to return.</param>
    /// <returns>returns an instance of the object specified by <paramref name="formatType"/>, 
    /// if the <see cref="T:System.IFormatProvider"/> implementation can supply that type of object; otherwise, <see langword="null"/>.
    /// </returns>
    public object GetFormat(Type formatType)
    {
      // Only ICustomFormatter is served, so string.Format sends every item through Format.
      if (formatType == typeof(ICustomFormatter))
        return this;
      return null;
    }

    /// <summary>
    /// Converts the value of a specified object to an equivalent string representation using specified format and culture-specific formatting information.
    /// </summary>
    /// <param name="format">A format string containing formatting specifications.</param>
    /// <param name="arg">An object to format.</param>
    /// <param name="formatProvider">An <see cref="T:System.IFormatProvider"/> that supplies culture-specific formatting information.</param>
    /// <returns>The string representation of the value of <paramref name="arg"/>, formatted as specified by <paramref name="format"/>
    /// and <paramref name="formatProvider"/>.</returns>
    public string Format(string format, object arg, IFormatProvider formatProvider)
    {
      string result = string.Empty;

      // A leading '!' selects a plural choice in the shape text|n|text|n|text. It may begin with a
      // number giving the first text's threshold, which otherwise is 0.
      if (!string.IsNullOrEmpty(format) && format[0] == '!')
      {
        long convertedValue = 0;
        // A null argument counts as 0.
        if (arg != null)
        {
          try
          {
            convertedValue = Convert.ToInt64(arg);
          }
          catch (Exception ex)
          {
            // Conversion failures become FormatException; any other exception propagates
            // unchanged.
            if (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
              throw new FormatException(Messages.PluralsExpander_InvalidFormatString, ex);
            throw;
          }
        }

        string[] parts = format.Substring(1).Split('|');
        if (parts.Length > 0)
        {
          long compareValue = 0;
          int jumpValue = 0;
          // NumberStyles.None allows no sign or spaces, so thresholds are non-negative and a
          // leading "-1" is read as text.
          if (long.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out compareValue))
            jumpValue = 1;

          // Texts and thresholds must alternate and end with a text. The part count, plus one for
          // an implicit leading threshold, must therefore be odd.
          if (((parts.Length + jumpValue) & 1) == 0)
            throw new FormatException(Messages.PluralsExpander_InvalidFormatString);

          while (jumpValue < parts.Length)
          {
            // A value below this threshold takes the previous text, or the first text if there is
            // none. With "!none|1|one|2|many": 0 gives none, 1 gives one, 7 gives many and -3
            // gives none.
            if (convertedValue < compareValue)
            {
              if (jumpValue - 2 >= 0)
              {
                result = parts[jumpValue - 2];
                break;
              }
              result = parts[jumpValue];
              break;
            }
            // Stops on an exact match or at the last text, so values past the last threshold take
            // the last text.
            if (convertedValue == compareValue || jumpValue + 2 >= parts.Length)
            {
              result = parts[jumpValue];
              break;
            }
            else
            {
              if (jumpValue + 1 < parts.Length)
              {
                // A non-numeric threshold makes long.Parse throw FormatException.
                compareValue = long.Parse(parts[jumpValue + 1], NumberStyles.None, CultureInfo.InvariantCulture);
              }
              jumpValue += 2;
            }
          }
        }
      }
      else
      {
        IFormattable formattable = arg as IFormattable;
        if (formattable != null)
        {
          // Non-plural formats use the fallback provider, not the formatProvider argument.
          result = formattable.ToString(format, _fallbackProvider);
        }
        else if (arg != null)
        {
          result = arg.ToString();
        }
      }

      return result;
    }
  }
}
