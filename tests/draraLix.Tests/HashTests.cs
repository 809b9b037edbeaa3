using System;
using System.IO;
using System.Text;
using draraLix.Security.Checksums;
using draraLix.Security.Cryptography;
using Xunit;

namespace draraLix.Tests
{
    public class HashTests
    {
        [Theory]
        [InlineData(HashAlgorithmType.MD5, "900150983cd24fb0d6963f7d28e17f72")]
        [InlineData(HashAlgorithmType.SHA1, "a9993e364706816aba3e25717850c26c9cd0d89d")]
        [InlineData(HashAlgorithmType.SHA256, "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad")]
        [InlineData(HashAlgorithmType.SHA384, "cb00753f45a35e8bb5a03d699ac65007272c32ab0eded1631a8b605a43ff5bed8086072ba1e7cc2358baeca134c825a7")]
        [InlineData(HashAlgorithmType.SHA512, "ddaf35a193617abacc417349ae20413112e6fa4e89a97ea20a9eeee64b55d39a2192992a274fc1a836ba3c23a3feebbd454d4423643ce80e2a9ac94fa54ca49f")]
        public void HashesMatchKnownDigestsAndRoundTripThroughText(HashAlgorithmType algorithm, string hex)
        {
            var hash = new CryptographicHash(algorithm.ToString());
            hash.ComputeHash("abc");
            Assert.Equal(hex, hash.ToString(HashEncoding.BinHex));
            Assert.Equal(hex.ToUpperInvariant(), hash.ToString(HashEncoding.BinHexUpper));
            Assert.Equal(hex.Length * 4, hash.HashSize);

            var stored = new CryptographicHash(algorithm);
            stored.FromString(hash.ToString(HashEncoding.Base64), HashEncoding.Base64);
            Assert.True(stored == hash);
            var streamed = new CryptographicHash(algorithm);
            streamed.ComputeHash(new MemoryStream(Encoding.UTF8.GetBytes("abc")));
            Assert.Equal(hash, streamed);
            Assert.Equal(hash.GetHashCode(), streamed.GetHashCode());
        }

        [Fact]
        public void ClearKeepsTheTextAndHashTextIsChecked()
        {
            var clear = new CryptographicHash(HashAlgorithmType.Clear);
            clear.ComputeHash("heslo");
            Assert.Equal("heslo", clear.ToString(HashEncoding.Base64));
            Assert.False(clear.ConstantSize);
            Assert.Throws<InvalidOperationException>(() => clear.HashSize);

            var md5 = new CryptographicHash(HashAlgorithmType.MD5);
            Assert.Equal("kAFQmDzST7DWlj99KOF/cg==", Convert.ToBase64String(BinHex.Hex2Bin("900150983CD24fb0d6963f7d28e17f72")));
            Assert.Throws<FormatException>(() => md5.FromString("0011", HashEncoding.BinHex));
            Assert.Throws<FormatException>(() => md5.FromString("900150983cd24fb0d6963f7d28e17f72", HashEncoding.BinHexUpper));
            Assert.Throws<FormatException>(() => BinHex.Hex2Bin("abc"));
            Assert.Throws<FormatException>(() => BinHex.Hex2Bin("zz"));
            Assert.Throws<ArgumentException>(() => md5.FromArray(new byte[15]));

            md5.FromString("900150983cd24fb0d6963f7d28e17f72");
            var sha1 = new CryptographicHash(HashAlgorithmType.SHA1);
            sha1.FromArray(new byte[20]);
            var copy = (CryptographicHash)md5.Clone();
            Assert.Equal(md5, copy);
            copy.GetBuffer()[0] = 0;
            Assert.NotEqual(md5, copy);
            Assert.False(md5.Equals(sha1));
        }

        [Theory]
        [InlineData(Crc16CcitType.NonZero1, 0x29B1)]
        [InlineData(Crc16CcitType.Zeros, 0x31C3)]
        [InlineData(Crc16CcitType.NonZero2, 0xE5CC)]
        public void Crc16CcittMatchesItsCheckValues(Crc16CcitType type, int check)
        {
            var crc = new Crc16Ccitt(type);
            crc.Update(Encoding.ASCII.GetBytes("123456789"));
            Assert.Equal(check, crc.Result);
            crc.Reset();
            crc.Update(new MemoryStream(Encoding.ASCII.GetBytes("123456789xyz")), 9);
            Assert.Equal((ushort)check, crc.ResultUInt16);
            crc.Reset();
            crc.Update(new MemoryStream(Encoding.ASCII.GetBytes("123456789")));
            Assert.Equal(check, crc.Result);
        }
    }
}
