using System;
using System.IO;
using System.Security.Cryptography;

using draraLix.Resources;

namespace draraLix.Security.Checksums;


/// <summary>
/// Base class for checksum calculation
/// </summary>
public abstract class Checksum
{
	#region Properties
	/// <summary>
	/// Gets checksum result.
	/// </summary>
	public abstract long Result { get; }

	/// <summary>
	/// Gets the checksum size in bytes.
	/// </summary>
	public abstract int ChecksumSize { get; }
	#endregion

	#region Methods
	/// <summary>
	/// Resets result.
	/// </summary>
	public abstract void Reset();

	/// <summary>
	/// Updates checksum with a byte value.
	/// </summary>
	/// <param name="data">Byte value</param>
	public abstract void Update(byte data);

	/// <summary>
	/// Ensures that all internal buffers have been processed.
	/// </summary>
	public abstract void Flush();

	/// <summary>
	/// Updates the checksum with by processing an array of bytes.
	/// </summary>
	/// <param name="data">Array of bytes</param>
	/// <param name="index">Offset of first byte to include in calculation</param>
	/// <param name="length">Number of bytes to include</param>
	public virtual void Update(byte[] data, int index, int length)
	{
		// Walks [index, index + length); callers must keep that range inside the array, and a
		// length of zero or less leaves the checksum unchanged.
		for (int i = index; i < index + length; i++)
		{
			Update(data[i]);
		}
	}

	/// <summary>
	/// Updates the checksum with by processing an array of bytes.
	/// </summary>
	/// <param name="data">Array of bytes</param>
	/// <param name="length">Number of bytes to include, starting from the first element</param>
	public void Update(byte[] data, int length)
	{
		Update(data, 0, length);
	}

	/// <summary>
	/// Updates the checksum with by processing an array of bytes.
	/// </summary>
	/// <param name="data">Array of bytes</param>
	public void Update(byte[] data)
	{
		Update(data, 0, data.Length);
	}

	/// <summary>
	/// Updates the checksum by processing a stream.
	/// </summary>
	/// <param name="stream">Stream</param>
	/// <param name="length">Number of bytes to include. Specify -1 to process whole stream</param>
	protected virtual void UpdateStream(Stream stream, int length)
	{
		// A length of zero reads nothing; -1 (only reachable through the stream overload without a
		// length) never reaches zero in the countdown, so the loop runs to end of stream.
		if (length == 0)
			return;

		while (true)
		{
			int value = stream.ReadByte();
			if (value == -1)
				break;

			Update((byte)value);
			// Only a positive length is counted down; a stream that ends early stops the loop
			// without an error, leaving fewer bytes processed than requested.
			if (length > 0)
			{
				length--;
				if (length == 0)
					break;
			}
		}
	}

	/// <summary>
	/// Updates the checksum by processing a stream.
	/// </summary>
	/// <param name="stream">Stream</param>
	/// <param name="length">Number of bytes to include. Specify -1 to process whole stream</param>
	public void Update(Stream stream, int length)
	{
		if (stream == null)
			throw new ArgumentNullException("stream");
		// Rejects -1 here, so the whole-stream mode is only reachable through Update(Stream).
		if (length < 0)
			throw new ArgumentOutOfRangeException("length");

		UpdateStream(stream, length);
	}

	/// <summary>
	/// Updates the checksum by processing a stream.
	/// </summary>
	/// <param name="stream">Stream</param>
	public void Update(Stream stream)
	{
		if (stream == null)
			throw new ArgumentNullException("stream");

		UpdateStream(stream, -1);
	}
	#endregion
}

/// <summary>
/// CRC-16 with CCITT polynomial 0x1021
/// </summary>
public class Crc16Ccitt : Checksum
{
	#region Constants
	/// <summary>
	/// 4129 is 0x1021, the CCITT polynomial named on the class.
	/// </summary>
	private const ushort Poly = 4129;
	#endregion

	#region Fields
	private ushort _initValue;
	private static readonly ushort[] _table;
	private ushort _result;
	#endregion

	#region Constructor, Destructor, Initialization
	/// <summary>
	/// Builds a 256-entry lookup table once per process so each byte costs one table lookup instead
	/// of eight shift steps.
	/// </summary>
	static Crc16Ccitt()
	{
		_table = new ushort[256];
		for (ushort i = 0; i < _table.Length; i++)
		{
			ushort remainder = 0;
			// The table index is placed in the high byte because this CRC processes bits most
			// significant first.
			ushort b = (ushort)(i << 8);
			for (int bit = 0; bit < 8; bit++)
			{
				// Tests the top bit before shifting; when it is set, the shifted-out bit is
				// cancelled by XORing in the polynomial.
				if (((remainder ^ b) & (1 << 15)) != 0)
				{
					remainder = (ushort)((remainder << 1) ^ Poly);
				}
				else
				{
					remainder = (ushort)(remainder << 1);
				}
				b <<= 1;
			}
			_table[i] = remainder;
		}
	}

	/// <summary>
	/// Initializes a <see cref="Crc16Ccitt"/> instance.
	/// </summary>
	/// <param name="type"><see cref="Crc16CcitType"/> initialization value
	/// </param>
	public Crc16Ccitt(Crc16CcitType type)
	{
		// The enum value itself is the starting register value, so each enum member must fit in 16
		// bits.
		_initValue = (ushort)type;
		Reset();
	}
	#endregion

	#region Methods
	private static ushort CrcCore(ushort initial, byte data)
	{
		// The high byte of the register combined with the input byte selects the table entry, and
		// the low byte moves up; for example, with register 0 and data 0 the result is _table[0],
		// which is 0.
		return (ushort)((initial << 8) ^ _table[((initial >> 8) ^ (0xff & data))]);
	}

	public override void Update(byte data)
	{
		_result = CrcCore(_result, data);
	}

	/// <summary>
	/// Resets internal result.
	/// </summary>
	public override void Reset()
	{
		_result = _initValue;
	}

	#endregion

	#region Properties

	/// <summary>
	/// Gets small integer result
	/// </summary>
	[CLSCompliant(false)]
	public ushort ResultUInt16
	{
		get { return _result; }
	}

	/// <summary>
	/// Gets the checksum size in bytes.
	/// </summary>
	public override int ChecksumSize
	{
		get { return 2; }
	}

	/// <summary>
	/// Gets the result.
	/// </summary>
	public override long Result
	{
		get { return _result; }
	}
	#endregion

	public override void Flush()
	{
		// Nothing to do
	}
}
