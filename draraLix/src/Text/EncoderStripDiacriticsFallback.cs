using System;
using System.Text;
using draraLix.Resources;

namespace draraLix.Text
{
  /// <summary>
  /// Provides encoding fallback which replaces characters not available in the target encodings (ASCII, etc.)
  /// with equivalent ASCII character sequence which does not have any national characters (diacritics).
  /// </summary>
  public sealed class EncoderStripDiacriticsFallback : EncoderFallback
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="EncoderStripDiacriticsFallback"/> class.
    /// </summary>
    public EncoderStripDiacriticsFallback()
    {
    }

    /// <summary>
    /// Returns EncoderStripDiacriticsFallback's buffer object.
    /// </summary>
    /// <returns>Created EncoderStripDiacriticsFallback's buffer object.</returns>
    public override EncoderFallbackBuffer CreateFallbackBuffer()
    {
      // The buffer keeps the state of a single fallback, so each request gets a new one.
      return new EncoderStripDiacriticsFallbackBuffer();
    }

    /// <summary>
    /// Gets maximum count of replacement characters.
    /// </summary>
    /// <value>Max replacement characters count which may be needed.</value>
    public override int MaxCharCount
    {
      get { return 1; }
    }
  }

  internal class EncoderStripDiacriticsFallbackBuffer : EncoderFallbackBuffer
  {
    private string _stripped;
    /// <summary>
    /// Both start at -1: nothing is pending and the index sits before the first character.
    /// </summary>
    private int _fallbackCount = -1;
    private int _fallbackIndex = -1;

    /// <summary>
    /// Initializes a new instance of the <see cref="EncoderStripDiacriticsFallbackBuffer"/> class.
    /// </summary>
    internal EncoderStripDiacriticsFallbackBuffer()
    {
    }

    /// <summary>
    /// Falls back the high surrogate and low surrogate characters to the same characters without diacritics.
    /// </summary>
    /// <param name="charUnknownHigh">unknown high surrogate character.</param>
    /// <param name="charUnknownLow">unknown low surrogate character.</param>
    /// <param name="index">index of the unknown character.</param>
    /// <returns>True if fallback succeeds.</returns>
    public override bool Fallback(char charUnknownHigh, char charUnknownLow, int index)
    {
      if (!char.IsHighSurrogate(charUnknownHigh))
        throw new ArgumentException("charUnknownHigh");
      if (!char.IsLowSurrogate(charUnknownLow))
        throw new ArgumentException("charUnknownLow");

      // Check if recursive if already doing fallback.
      if (_fallbackCount >= 1)
        throw new ArgumentException(Messages.EncoderFallback_RecursiveFallback, "chars");

      // A surrogate pair is stripped as one two-character string, so it is never split.
      return Fallback(new string(new[] { charUnknownHigh, charUnknownLow }));
    }

    /// <summary>
    /// Falls back the unknown character to the same character without diacritics.
    /// </summary>
    /// <param name="charUnknown">unknown character.</param>
    /// <param name="index">index of the unknown character</param>
    /// <returns>True if fallback succeeds.</returns>
    public override bool Fallback(char charUnknown, int index)
    {
      // Check if recursive if already doing fallback.
      if (_fallbackCount >= 1)
        throw new ArgumentException(Messages.EncoderFallback_RecursiveFallback, "chars");

      return Fallback(new string(charUnknown, 1));
    }

    private bool Fallback(string s)
    {
      // For example, "é" becomes "e" and supplies one replacement character. A character that
      // stripping leaves unchanged returns false, so no replacement is supplied for it.
      _stripped = s.StripDiacritics();
      if (_stripped.Equals(s))
        return false;
      _fallbackCount = _stripped.Length;
      _fallbackIndex = -1;
      // A character that strips to nothing, such as a lone combining mark, also returns false.
      return _fallbackCount != 0;
    }

    /// <summary>
    /// Get the next character in the fallback buffer.
    /// </summary>
    /// <returns>return the next character.</returns>
    public override char GetNextChar()
    {
      _fallbackCount--;
      _fallbackIndex++;
      // Past the end this returns '\0' and the count keeps falling below -1 on further calls.
      return _fallbackCount < 0 ? '\0' : _stripped[_fallbackIndex];
    }

    /// <summary>
    /// Go back to the previous character in the fallback buffer.
    /// </summary>
    /// <returns>return true if moving back succeeds.</returns>
    public override bool MovePrevious()
    {
      // Allows stepping back over one read past the end (count -1), but never before the first
      // character.
      if (_fallbackCount >= -1 && _fallbackIndex >= 0)
      {
        _fallbackIndex--;
        _fallbackCount++;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Gets number of chars waiting to be processed.
    /// </summary>
    /// <value>number of chars</value>
    public override int Remaining
    {
      get
      {
        // Negative counts mean nothing is pending.
        return _fallbackCount < 0 ? 0 : _fallbackCount;
      }
    }

    /// <summary>
    /// Reset the fallback buffer.
    /// </summary>
    public override void Reset()
    {
      // Drops any pending replacement: Remaining becomes 0 and GetNextChar returns '\0'.
      _fallbackCount = -1;
      _fallbackIndex = 0;
    }
  }
}
