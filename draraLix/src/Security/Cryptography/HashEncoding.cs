namespace draraLix.Security.Cryptography;

/// <summary>
/// Text form of a <see cref="CryptographicHash"/>.
/// </summary>
public enum HashEncoding
{
	/// <summary>Hexadecimal digits; lower case when written, either case when read.</summary>
	BinHex,
	BinHexLower,
	BinHexUpper,
	Base64
}
