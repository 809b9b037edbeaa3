using draraLix.Resources;

using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace draraLix.Security.Cryptography;

/// <summary>
/// Holds hash bytes for one algorithm; with Clear the bytes are the raw input itself rather than a
/// digest.
/// </summary>
public class CryptographicHash : ICloneable, IEquatable<CryptographicHash>
{
	private HashAlgorithmType _algorithmType;
	private HashEncoding _hashEncoding;
	private byte[] _bytes;

	public HashAlgorithmType Algorithm
	{
		get { return _algorithmType; }
	}

	public bool ConstantSize
	{
		// Clear stores input of any length, so only the real algorithms have a fixed size.
		get { return _algorithmType != HashAlgorithmType.Clear; }
	}

	/// <summary>
	/// Size in bits; callers divide by 8 for the byte count.
	/// </summary>
	public int HashSize
	{
		get
		{
			switch (_algorithmType)
			{
			case HashAlgorithmType.Clear:
				throw new InvalidOperationException();
			case HashAlgorithmType.MD5:
				return 128;
			case HashAlgorithmType.SHA1:
				return 160;
			// Other algorithms are measured by creating a provider; an algorithm
			// CreateHashProvider does not map yields null and the using block throws.
			default:
				using (HashAlgorithm h = CreateHashProvider(_algorithmType))
				{
					return h.HashSize;
				}
			}
		}
	}

	private Encoding _inputStringEncoding = Encoding.UTF8;

	public CryptographicHash()
	{
	}

	public CryptographicHash(HashAlgorithmType algorithm)
	{
		Initialize(algorithm);
	}

	public CryptographicHash(string algorithm)
	{
		HashAlgorithmType type = (HashAlgorithmType)Enum.Parse(typeof(HashAlgorithmType), algorithm);
		Initialize(type);
	}

	private void Initialize(HashAlgorithmType algorithmType)
	{
		_algorithmType = algorithmType;
	}

	public void ComputeHash(byte[] data, int offset, int count)
	{
		if (_algorithmType == HashAlgorithmType.Clear)
		{
			_bytes = new byte[count];
			Array.Copy(data, offset, _bytes, 0, count);
			return;
		}

		using (HashAlgorithm algorithm = CreateHashProvider(_algorithmType))
			_bytes = algorithm.ComputeHash(data, offset, count);
	}
	
	public void ComputeHash(byte[] data)
	{
		ComputeHash(data, 0, data.Length);
	}

	public void ComputeHash(string data, Encoding stringEncoding)
	{
		byte[] bufferBytes = stringEncoding.GetBytes(data);
		ComputeHash(bufferBytes, 0, bufferBytes.Length);
	}

	public void ComputeHash(string data)
	{
		ComputeHash(data, _inputStringEncoding);
	}

	public void ComputeHash(Stream stream)
	{
		if (_algorithmType == HashAlgorithmType.Clear)
		{
			if (stream.Length > int.MaxValue)
				throw new NotSupportedException();

			_bytes = new byte[stream.Length];
			// A single Read call is relied on to fill the buffer, and the stream must support
			// Length.
			stream.Read(_bytes, 0, (int)stream.Length);
			return;
		}

		using (HashAlgorithm algorithm = CreateHashProvider(_algorithmType))
			_bytes = algorithm.ComputeHash(stream);
	}

	private static HashAlgorithm CreateHashProvider(HashAlgorithmType algorithm)
	{
		switch (algorithm)
		{
		case HashAlgorithmType.MD5:
			return new MD5CryptoServiceProvider();
		case HashAlgorithmType.SHA1:
			return new SHA1Managed();
		case HashAlgorithmType.SHA256:
			return new SHA256Managed();
		case HashAlgorithmType.SHA384:
			return new SHA384Managed();
		case HashAlgorithmType.SHA512:
			return new SHA512Managed();
		}

		return null;
	}

	public override string ToString()
	{
		return ToString(_hashEncoding);
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;

		CryptographicHash h;
		h = obj as CryptographicHash;
		if (h == null)
			return false;

		return SameHash(this, h);
	}

	/// <summary>
	/// Uses the same bytes Equals compares, so equal hashes always produce equal codes; an unset
	/// hash is computed from empty input first.
	/// </summary>
	public override int GetHashCode()
	{
		EnsureBytes();

		int hash = 0;
		foreach (byte b in _bytes)
			hash = (hash << 5) + hash + b;

		return hash;
	}

	private static bool SameHash(CryptographicHash a, CryptographicHash b)
	{
		// The algorithm is compared first, so identical bytes under different algorithms are
		// unequal.
		if (a._algorithmType != b._algorithmType)
			return false;

		a.EnsureBytes();
		b.EnsureBytes();

		if (a._bytes.Length != b._bytes.Length)
			return false;

		for (int i = 0; i < a._bytes.Length; i++)
		{
			if (a._bytes[i] != b._bytes[i])
				return false;
		}

		return true;
	}

	public bool Equals(CryptographicHash otherHash)
	{
		if (otherHash == null)
			return false;

		return SameHash(this, otherHash);
	}

	public static bool operator ==(CryptographicHash a, CryptographicHash b)
	{
		// Handles both operands being null before the null checks below.
		if (ReferenceEquals(a, b))
			return true;
		if ((object)a == null || (object)b == null)
			return false;

		return SameHash(a, b);
	}

	public static bool operator !=(CryptographicHash a, CryptographicHash b)
	{
		return !(a == b);
	}

	public string ToString(HashEncoding encoding)
	{
		EnsureBytes();

		// Clear content is returned as decoded text, ignoring the requested encoding.
		if (_algorithmType == HashAlgorithmType.Clear)
			return _inputStringEncoding.GetString(_bytes);

		switch (encoding)
		{
		case HashEncoding.BinHex:
		case HashEncoding.BinHexLower:
		case HashEncoding.BinHexUpper:
			return BinHex.Bin2Hex(_bytes, encoding == HashEncoding.BinHexUpper ? LetterCase.Upper : LetterCase.Lower);

		case HashEncoding.Base64:
			return Convert.ToBase64String(_bytes);
		}

		return null;
	}

	public byte[] ToArray()
	{
		EnsureBytes();
		var newArray = new byte[_bytes.Length];
		System.Array.Copy(_bytes, newArray, _bytes.Length);
		return newArray;
	}

	public void ToArray(byte[] array, int offset)
	{
		EnsureBytes();
		System.Array.Copy(_bytes, 0, array, offset, _bytes.Length);
	}

	/// <summary>
	/// Returns the internal array, so writes through it change this hash; ToArray returns a copy.
	/// </summary>
	public byte[] GetBuffer()
	{
		EnsureBytes();
		return _bytes;
	}

	/// <summary>
	/// An empty hash is treated as the hash of zero bytes, so reading from an unset instance never
	/// sees null.
	/// </summary>
	private void EnsureBytes()
	{
		if (_bytes == null)
			ComputeHash(new byte[0], 0, 0);
	}

	public void FromString(string hash)
	{
		FromString(hash, _hashEncoding);
	}

	public void FromString(string hash, HashEncoding encoding)
	{
		if (_algorithmType == HashAlgorithmType.Clear)
		{
			_bytes = _inputStringEncoding.GetBytes(hash);
			return;
		}

		switch (encoding)
		{
		case HashEncoding.BinHex:
			_bytes = BinHex.Hex2Bin(hash);
			break;
		case HashEncoding.BinHexLower:
			_bytes = BinHex.Hex2Bin(hash, LetterCase.Lower);
			break;
		case HashEncoding.BinHexUpper:
			_bytes = BinHex.Hex2Bin(hash, LetterCase.Upper);
			break;
		case HashEncoding.Base64:
			_bytes = Convert.FromBase64String(hash);
			break;
		}

		// For Clear, HashSize throws, which is why Clear returns earlier; an encoding outside the
		// switch leaves previous bytes to be checked here.
		if (_bytes.Length != HashSize / 8)
		{
			_bytes = null;
			throw new FormatException(Messages.Hash_LengthMismatch);
		}
	}

	public void FromArray(byte[] bytes, int offset, int length, bool ownsArray)
	{
		if (length != HashSize / 8)
			throw new ArgumentException(Messages.Hash_LengthMismatch);

		// Adopts the caller's array without copying only when the caller hands over ownership and
		// the whole array is used.
		if (ownsArray && offset == 0 && length == bytes.Length)
			_bytes = bytes;
		else
		{
			_bytes = new byte[length];
			Array.Copy(bytes, offset, _bytes, 0, length);
		}
	}

	public void FromArray(byte[] bytes, int offset, int length)
	{
		FromArray(bytes, offset, length, false);
	}

	public void FromArray(byte[] bytes)
	{
		FromArray(bytes, 0, bytes.Length, false);
	}

	public object Clone()
	{
		CryptographicHash hashClone = new();

		// Each copy gets its own encoding and byte array, so changing the copy does not affect the
		// original.
		hashClone._inputStringEncoding = (Encoding)_inputStringEncoding.Clone();
		hashClone._algorithmType = _algorithmType;
		hashClone._hashEncoding = _hashEncoding;

		if (_bytes != null)
			hashClone._bytes = (byte[])_bytes.Clone();

		return hashClone;
	}
}
