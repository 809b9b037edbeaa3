namespace draraLix.Security.Cryptography;

/// <summary>
/// Algorithm of a <see cref="CryptographicHash"/>; the names are also read from configuration.
/// </summary>
public enum HashAlgorithmType
{
	/// <summary>No hash: the input bytes are kept as they are.</summary>
	Clear,
	MD5,
	SHA1,
	SHA256,
	SHA384,
	SHA512
}
