namespace draraLix.Security.Checksums;

/// <summary>
/// Initial register value of a <see cref="Crc16Ccitt"/>; each member's value is the register value itself.
/// </summary>
public enum Crc16CcitType : ushort
{
	Zeros = 0x0000,
	NonZero1 = 0xffff,
	NonZero2 = 0x1D0F
}
