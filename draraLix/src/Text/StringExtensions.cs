using System;
using System.Text;
using System.Globalization;

namespace draraLix.Text
{
  public static class StringExtensions
  {
    /// <summary>
    /// Strips the diacritics from the specified string.
    /// </summary>
    /// <param name="stIn">String to be processed.</param>
    /// <returns>String with removed diacritics</returns>
    public static string StripDiacritics(this string stIn)
    {
      // FormD splits a letter from its combining marks, e.g. "é" into "e" plus an acute mark, so
      // dropping NonSpacingMark removes the accent.
      String stFormD = stIn.Normalize(NormalizationForm.FormD);
      StringBuilder sb = new StringBuilder();

      for (int ich = 0; ich < stFormD.Length; ich++)
      {
        UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(stFormD[ich]);
        if (uc != UnicodeCategory.NonSpacingMark)
        {
          sb.Append(stFormD[ich]);
        }
      }

      // Recomposes what is left. Letters with no decomposition, such as "ø" or "ł", stay
      // unchanged.
      return (sb.ToString().Normalize(NormalizationForm.FormC));
    }

    /// <summary>
    /// Determines whether specified string contains particular string value.
    /// </summary>
    /// <param name="s">The source string.</param>
    /// <param name="value">String value to find in <paramref name="s"/>.</param>
    /// <param name="comparisonType">Comparison type to use when searching for <paramref name="value"/> in <paramref name="s"/>.</param>
    /// <returns>Whether <paramref name="s"/> contains <paramref name="value"/>.</returns>
    public static bool Contains(this string s, string value, StringComparison comparisonType)
    {
      // An empty value always matches, since IndexOf returns 0 for it.
      return s.IndexOf(value, comparisonType) >= 0;
    }
  }
}
