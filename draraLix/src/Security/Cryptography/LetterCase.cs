namespace draraLix.Security.Cryptography;

/// <summary>
/// Letter case of hexadecimal digits (see <see cref="BinHex"/>).
/// </summary>
public enum LetterCase
{
	Lower,
	Upper
}
