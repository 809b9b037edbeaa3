using System;
using System.Globalization;
using System.Text;

using draraLix.Resources;

namespace draraLix.Security.Cryptography;

public static class BinHex
{
	public static string Bin2Hex(byte[] bytes, LetterCase letterCase)
	{
		// Each byte always yields exactly two characters, e.g. 10 becomes "0a" or "0A".
		string format = (letterCase == LetterCase.Lower) ? "x2" : "X2";
		StringBuilder sb = new(bytes.Length * 2);
		for (int i = 0; i < bytes.Length; i++)
			sb.Append(bytes[i].ToString(format, NumberFormatInfo.InvariantInfo));
		return sb.ToString();
	}

	public static string Bin2Hex(byte[] bytes)
	{
		return Bin2Hex(bytes, LetterCase.Lower);
	}

	public static byte[] Hex2Bin(string s, LetterCase letterCase)
	{
		int hexLen = s.Length;

		// Because two nibbles form a byte, the input length must have an even number of characters
		if ((hexLen & 1) != 0)
			throw new FormatException(Messages.BinHex_InvalidFormat);

		hexLen /= 2;

		byte[] bytes = new byte[hexLen];
		for (int i = 0; i < hexLen; i++)
			bytes[i] = (byte)((Hex2Bin(s[2 * i], letterCase) << 4) | (Hex2Bin(s[(2 * i) + 1], letterCase)));
		return bytes;
	}

	public static byte[] Hex2Bin(string s)
	{
		// Casting -1 to LetterCase means either case is accepted; it is not a named member.
		return Hex2Bin(s, (LetterCase)(-1));
	}

	public static byte Hex2Bin(char c, LetterCase letterCase)
	{
		if (c >= '0' && c <= '9')
			return (byte)(c - '0');
		if (c >= 'a' && c <= 'f' && (letterCase == (LetterCase)(-1) || letterCase == LetterCase.Lower))
			return (byte)((c - 'a') + 10);
		if (c >= 'A' && c <= 'F' && (letterCase == (LetterCase)(-1) || letterCase == LetterCase.Upper))
			return (byte)((c - 'A') + 10);
		throw new FormatException(Messages.BinHex_InvalidFormat);
	}

	public static byte Hex2Bin(char c)
	{
		return Hex2Bin(c, (LetterCase)(-1));
	}
}
