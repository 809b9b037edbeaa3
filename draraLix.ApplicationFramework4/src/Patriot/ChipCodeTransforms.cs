namespace draraLix.ApplicationFramework4.Patriot {
    /// <summary>
    /// Describes a type that transforms chip codes.
    /// </summary>
    public abstract class ChipCodeTransform {
        /// <summary>
        /// Transforms the specified chip code.
        /// </summary>
        /// <param name="chipCode">The chip code to transform.</param>
        /// <returns>The chip code after the transformation.</returns>
        public abstract byte[] Transform(byte[] chipCode);
    }

    class ChipCodeIdentityTransform : ChipCodeTransform {
        public override byte[] Transform(byte[] chipCode) {
            return chipCode;
        }
    }

    /// <summary>
    /// A chip code transform that swaps byte nibbles.
    /// </summary>
    public class ChipCodeNibbleTransform : ChipCodeTransform {
        /// <summary>
        /// Within each nibble, bits are reversed: bit 0 swaps with 3 and bit 1 with 2. Nibbles keep
        /// their position. Example: 0x12 becomes 0x84. A null input returns null.
        /// </summary>
        public override byte[] Transform(byte[] chipCode) {
            if (chipCode == null) {
                return null;
            } else {
                byte[] ret = new byte[chipCode.Length];
                for (int i = 0; i < chipCode.Length; i++) {
                    byte b = chipCode[i];
                    ret[i] = (byte)(
                        ((b >> 3) & 0x11) |
                        ((b >> 1) & 0x22) |
                        ((b << 1) & 0x44) |
                        ((b << 3) & 0x88));
                }
                return ret;
            }
        }
    }

    /// <summary>
    /// A chip code transform used by Zware.
    /// </summary>
    public class ChipCodeZwareTransform : ChipCodeTransform {
        public override byte[] Transform(byte[] chipCode) {
            // Only 5-byte codes are accepted. Any other length, or null, gives null.
            if (chipCode == null || chipCode.Length != 5) {
                return null;
            } else {
                byte[] ret = new byte[4];
                for (int i = 0; i < 4; i++) {
                    // The first byte is skipped, and the remaining four get the same per-nibble
                    // bit reversal as ChipCodeNibbleTransform.
                    byte b = chipCode[i + 1]; // shifted by 1
                    ret[i] = (byte)(
                        ((b >> 3) & 0x11) |
                        ((b >> 1) & 0x22) |
                        ((b << 1) & 0x44) |
                        ((b << 3) & 0x88));
                }
                return ret;
            }
        }
    }
}
