// Stand-in for Microsoft SQL Server, written for this project's own SQL only; it is not a SQL Server.
// This file: the SQL types the stand-in knows and their TDS 7.4 wire form (TYPE_INFO, values, tokens).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    enum K { Int, SmallInt, TinyInt, BigInt, Bit, Float, Real, Decimal, Money, DateTime, NVarChar, VarBinary, Guid }

    /// <summary>A declared SQL Server type: kind, length (-1 = max), precision and scale.</summary>
    sealed class SqlType
    {
        public K Kind; public int Length; public byte Precision, Scale;
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public SqlType(K kind, int length = 0, byte precision = 38, byte scale = 0) { Kind = kind; Length = length; Precision = precision; Scale = scale; }

        public static readonly SqlType Int = new(K.Int), BigInt = new(K.BigInt), Float = new(K.Float), DateTime = new(K.DateTime),
            NVarChar = new(K.NVarChar, 4000), VarBinary = new(K.VarBinary, 8000), Identity = new(K.Decimal, 0, 38, 0);

        public bool IsLarge => Length == -1;
        public bool IsChar => Kind == K.NVarChar;

        /// <summary>Parses a declared type such as "nvarchar(128)", "decimal(18,2)", "varbinary(max)" or "int".</summary>
        public static SqlType Parse(string decl)
        {
            if (string.IsNullOrWhiteSpace(decl)) return null;
            string d = decl.Trim().ToLowerInvariant();
            int lp = d.IndexOf('(');
            string name = (lp < 0 ? d : d.Substring(0, lp)).Trim().Split(' ')[0];
            string[] args = lp < 0 ? new string[0] : d.Substring(lp + 1).TrimEnd(')', ' ').Split(',');
            int len = 0;
            if (args.Length > 0) { string a = args[0].Trim(); len = a == "max" ? -1 : int.TryParse(a, NumberStyles.Integer, Inv, out int n) ? n : 0; }
            switch (name)
            {
                case "int": case "integer": return new SqlType(K.Int);
                case "smallint": return new SqlType(K.SmallInt);
                case "tinyint": return new SqlType(K.TinyInt);
                case "bigint": return new SqlType(K.BigInt);
                case "bit": case "boolean": return new SqlType(K.Bit);
                case "float": case "double": return args.Length > 0 && len > 0 && len <= 24 ? new SqlType(K.Real) : new SqlType(K.Float);
                case "real": return new SqlType(K.Real);
                case "decimal": case "numeric": case "dec":
                    return new SqlType(K.Decimal, 0, (byte)(args.Length > 0 && len > 0 ? Math.Min(len, 38) : 18), (byte)(args.Length > 1 ? int.Parse(args[1].Trim(), Inv) : 0));
                case "money": case "smallmoney": return new SqlType(K.Money);
                case "datetime": case "datetime2": case "smalldatetime": case "date": case "datetimeoffset": case "time": return new SqlType(K.DateTime);
                case "nvarchar": case "varchar": case "nchar": case "char": case "character": case "sysname": case "text":
                case "ntext": case "xml": case "clob":
                    return new SqlType(K.NVarChar, name.EndsWith("text") || name == "xml" || name == "clob" ? -1 : name == "sysname" ? 128 : len == 0 ? 4000 : len);
                case "varbinary": case "binary": case "image": case "blob": case "timestamp": case "rowversion":
                    return new SqlType(K.VarBinary, name == "image" || name == "blob" ? -1 : len == 0 ? 8000 : len);
                case "uniqueidentifier": return new SqlType(K.Guid);
                default: return null;
            }
        }

        /// <summary>The type a value read from SQLite (or a CLR value) has when nothing declares one.</summary>
        public static SqlType OfValue(object v) => v switch
        {
            long l => l >= int.MinValue && l <= int.MaxValue ? Int : BigInt,
            int or short or byte => Int,
            double or float => Float,
            byte[] => VarBinary,
            decimal => new SqlType(K.Decimal, 0, 38, 10),
            bool => new SqlType(K.Bit),
            System.DateTime => DateTime,
            Guid => new SqlType(K.Guid),
            _ => NVarChar,
        };

        /// <summary>Converts a SQLite or CLR value to the CLR value of this type (DBNull for NULL).</summary>
        public object Convert(object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            switch (Kind)
            {
                case K.Int: return checked((int)ToLong(v));
                case K.SmallInt: return checked((short)ToLong(v));
                case K.TinyInt: return checked((byte)ToLong(v));
                case K.BigInt: return ToLong(v);
                case K.Bit: return v is bool b ? b : v is string s ? (s.Trim() == "1" || s.Trim().Equals("true", StringComparison.OrdinalIgnoreCase)) : ToDouble(v) != 0;
                case K.Float: return ToDouble(v);
                case K.Real: return (float)ToDouble(v);
                case K.Decimal: case K.Money:
                    decimal m = v is double d ? (decimal)d : v is string ds ? decimal.Parse(ds, NumberStyles.Float, Inv) : v is bool bb ? (bb ? 1 : 0) : System.Convert.ToDecimal(v, Inv);
                    return Kind == K.Money ? Math.Round(m, 4) : Math.Round(m, Math.Min((int)Scale, 28));
                case K.DateTime:
                    if (v is System.DateTime dt) return dt;
                    return System.DateTime.Parse(v.ToString(), Inv, DateTimeStyles.None);
                case K.NVarChar:
                    return v switch
                    {
                        string s2 => s2,
                        System.DateTime dt2 => dt2.ToString(DateFormat, Inv),
                        byte[] bytes => Encoding.Unicode.GetString(bytes),
                        bool b2 => b2 ? "1" : "0",
                        double d2 => d2.ToString("R", Inv),
                        _ => System.Convert.ToString(v, Inv),
                    };
                case K.VarBinary: return v is byte[] ? v : v is string s3 ? Encoding.Unicode.GetBytes(s3) : BitConverter.GetBytes(ToLong(v));
                case K.Guid: return v is Guid ? v : v is byte[] g && g.Length == 16 ? new Guid(g) : Guid.Parse(v.ToString());
            }
            return v;
        }

        static long ToLong(object v) => v switch
        {
            long l => l, int i => i, short s => s, byte b => b, bool bo => bo ? 1 : 0,
            double d => (long)Math.Truncate(d), float f => (long)Math.Truncate(f), decimal m => (long)decimal.Truncate(m),
            string s => s.Contains('.') || s.Contains('e') || s.Contains('E') ? (long)decimal.Truncate(decimal.Parse(s, NumberStyles.Float, Inv)) : long.Parse(s.Trim(), Inv),
            _ => System.Convert.ToInt64(v, Inv),
        };

        static double ToDouble(object v) => v is string s ? double.Parse(s, NumberStyles.Float, Inv) : v is bool b ? (b ? 1 : 0) : System.Convert.ToDouble(v, Inv);

        /// <summary>The value as SQLite stores it: datetimes as sortable ISO text, bits as 0/1, decimals as REAL.</summary>
        public static object ToSqlite(object v) => v switch
        {
            null => DBNull.Value,
            bool b => b ? 1L : 0L,
            System.DateTime d => d.ToString(DateFormat, Inv),
            decimal m => (double)m,
            Guid g => g.ToString("D").ToUpperInvariant(),
            float f => (double)f,
            _ => v,
        };
    }

    /// <summary>Reads a client message (little-endian TDS fields) from a byte array.</summary>
    sealed class TdsReader
    {
        readonly byte[] b; public int Pos; public int End => b.Length;
        public TdsReader(byte[] data, int pos) { b = data; Pos = pos; }
        public byte U8() => b[Pos++];
        public int U16() { int v = b[Pos] | b[Pos + 1] << 8; Pos += 2; return v; }
        public int I32() { int v = BitConverter.ToInt32(b, Pos); Pos += 4; return v; }
        public uint U32() { uint v = BitConverter.ToUInt32(b, Pos); Pos += 4; return v; }
        public ulong U64() { ulong v = BitConverter.ToUInt64(b, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(b, Pos, r, 0, n); Pos += n; return r; }
        public string UStr(int chars) { string s = Encoding.Unicode.GetString(b, Pos, chars * 2); Pos += chars * 2; return s; }
        public string BVarChar() => UStr(U8());

        byte[] Plp()
        {
            ulong total = U64();
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (uint n; (n = U32()) != 0;) ms.Write(Bytes((int)n));
            return ms.ToArray();
        }

        static readonly DateTime Base1900 = new(1900, 1, 1);

        /// <summary>Reads TYPE_INFO and the value of one RPC parameter.</summary>
        public (SqlType, object) TypedValue()
        {
            byte t = U8();
            int len, scale;
            switch (t)
            {
                case 0x26: len = U8(); return (len switch { 1 => new SqlType(K.TinyInt), 2 => new SqlType(K.SmallInt), 8 => SqlType.BigInt, _ => SqlType.Int }, FixedValue(t, U8()));
                case 0x68: U8(); return (new SqlType(K.Bit), FixedValue(t, U8()));
                case 0x6D: len = U8(); return (len == 4 ? new SqlType(K.Real) : SqlType.Float, FixedValue(t, U8()));
                case 0x6E: U8(); return (new SqlType(K.Money), FixedValue(t, U8()));
                case 0x6F: U8(); return (SqlType.DateTime, FixedValue(t, U8()));
                case 0x24: U8(); return (new SqlType(K.Guid), FixedValue(t, U8()));
                case 0x6A: case 0x6C:
                    {
                        U8(); byte p = U8(), s = U8(); len = U8();
                        if (len == 0) return (new SqlType(K.Decimal, 0, p, s), DBNull.Value);
                        bool pos = U8() == 1; var mag = new BigInteger(Bytes(len - 1), isUnsigned: true);
                        decimal m = (decimal)mag; for (int i = 0; i < s; i++) m /= 10;
                        return (new SqlType(K.Decimal, 0, p, s), pos ? m : -m);
                    }
                case 0x28: len = U8(); return (SqlType.DateTime, len == 0 ? DBNull.Value : new DateTime(1, 1, 1).AddDays(Int3()));
                case 0x29: case 0x2A: case 0x2B:
                    {
                        scale = U8(); len = U8();
                        if (len == 0) return (SqlType.DateTime, DBNull.Value);
                        int tlen = t == 0x29 ? len : t == 0x2A ? len - 3 : len - 5;
                        ulong units = 0; for (int i = 0; i < tlen; i++) units |= (ulong)U8() << (8 * i);
                        long ticks = (long)units; for (int i = scale; i < 7; i++) ticks *= 10;
                        DateTime d = t == 0x29 ? Base1900 : new DateTime(1, 1, 1).AddDays(Int3());
                        d = d.AddTicks(ticks);
                        if (t == 0x2B) d = d.AddMinutes((short)U16());
                        return (SqlType.DateTime, d);
                    }
                case 0xA5: case 0xAD: case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                    {
                        int max = U16();
                        bool chr = t != 0xA5 && t != 0xAD, wide = t == 0xE7 || t == 0xEF;
                        if (chr) Bytes(5);
                        byte[] data;
                        if (max == 0xFFFF) data = Plp(); else { len = U16(); data = len == 0xFFFF ? null : Bytes(len); }
                        var st = new SqlType(chr ? K.NVarChar : K.VarBinary, max == 0xFFFF ? -1 : wide ? max / 2 : max);
                        if (data == null) return (st, DBNull.Value);
                        return (st, !chr ? data : wide ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data));
                    }
                case 0x23: case 0x63: case 0x22:
                    {
                        I32(); if (t != 0x22) Bytes(5);
                        len = I32(); byte[] data = len == -1 ? null : Bytes(len);
                        var st = new SqlType(t == 0x22 ? K.VarBinary : K.NVarChar, -1);
                        if (data == null) return (st, DBNull.Value);
                        return (st, t == 0x22 ? data : t == 0x63 ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data));
                    }
                case 0xF1:
                    {
                        if (U8() == 1) { BVarChar(); BVarChar(); UStr(U16()); }
                        byte[] data = Plp();
                        return (new SqlType(K.NVarChar, -1), data == null ? DBNull.Value : Encoding.Unicode.GetString(data));
                    }
                case 0x30: return (new SqlType(K.TinyInt), FixedValue(0x26, 1));
                case 0x32: return (new SqlType(K.Bit), FixedValue(0x68, 1));
                case 0x34: return (new SqlType(K.SmallInt), FixedValue(0x26, 2));
                case 0x38: return (SqlType.Int, FixedValue(0x26, 4));
                case 0x7F: return (SqlType.BigInt, FixedValue(0x26, 8));
                case 0x3B: return (new SqlType(K.Real), FixedValue(0x6D, 4));
                case 0x3E: return (SqlType.Float, FixedValue(0x6D, 8));
                case 0x3C: return (new SqlType(K.Money), FixedValue(0x6E, 8));
                case 0x7A: return (new SqlType(K.Money), FixedValue(0x6E, 4));
                case 0x3D: return (SqlType.DateTime, FixedValue(0x6F, 8));
                case 0x3A: return (SqlType.DateTime, FixedValue(0x6F, 4));
                case 0x1F: return (SqlType.NVarChar, DBNull.Value);
            }
            throw new SqlError(8016, $"The stand-in does not support parameter type 0x{t:X2}.");
        }

        int Int3() { int v = b[Pos] | b[Pos + 1] << 8 | b[Pos + 2] << 16; Pos += 3; return v; }

        object FixedValue(byte t, int len)
        {
            if (len == 0) return DBNull.Value;
            switch (t)
            {
                case 0x26: return len switch { 1 => U8(), 2 => (short)U16(), 4 => I32(), _ => (object)(long)U64() };
                case 0x68: return U8() != 0;
                case 0x6D: if (len == 4) { float f = BitConverter.ToSingle(Bytes(4)); return f; } return BitConverter.ToDouble(Bytes(8));
                case 0x6E: if (len == 4) return I32() / 10000m; { long hi = I32(); long lo = U32(); return (hi << 32 | lo) / 10000m; }
                case 0x6F:
                    if (len == 4) { int days = U16(), mins = U16(); return Base1900.AddDays(days).AddMinutes(mins); }
                    { int days = I32(); uint ticks = U32(); return Base1900.AddDays(days).AddTicks((long)Math.Round(ticks * 10000000.0 / 300)); }
                case 0x24: return new Guid(Bytes(16));
            }
            throw new InvalidOperationException();
        }
    }

    /// <summary>Builds the token stream of one server response.</summary>
    sealed class TokenWriter
    {
        public readonly MemoryStream Ms = new();
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // Latin1 general, case-insensitive
        public static byte[] CollationBytes => Collation;
        int lastDone = -1;

        public void U8(int v) => Ms.WriteByte((byte)v);
        public void U16(int v) { U8(v); U8(v >> 8); }
        public void I32(int v) => Ms.Write(BitConverter.GetBytes(v));
        public void I64(long v) => Ms.Write(BitConverter.GetBytes(v));
        public void Bytes(byte[] b) => Ms.Write(b);
        public void BVarChar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        public const int DoneMore = 0x1, DoneError = 0x2, DoneInXact = 0x4, DoneCount = 0x10, DoneAttn = 0x20;
        public const int CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;

        public void Done(byte token, int status, int curCmd, long count)
        {
            lastDone = (int)Ms.Position;
            U8(token); U16(status); U16(curCmd); I64(count);
        }

        /// <summary>Ends a batch response: the last DONE loses its MORE bit, or a final DONE is added.</summary>
        public void FinishBatch(int extraStatus = 0)
        {
            var buf = Ms.GetBuffer();
            if (extraStatus == 0 && lastDone >= 0 && buf[lastDone] == 0xFD && lastDone + 13 == Ms.Length) buf[lastDone + 1] &= unchecked((byte)~DoneMore);
            else Done(0xFD, extraStatus, 0, 0);
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            U8(0xE3); U16(1 + 2 + newValue.Length + oldValue.Length); U8(type);
            U8(newValue.Length); Bytes(newValue); U8(oldValue.Length); Bytes(oldValue);
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            U8(0xE3); U16(1 + 2 + 2 * (newValue.Length + oldValue.Length)); U8(type); BVarChar(newValue); BVarChar(oldValue);
        }

        public void Error(int number, int cls, string message, string proc = "", bool info = false)
        {
            string server = "stand-in";
            U8(info ? 0xAB : 0xAA);
            U16(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * server.Length + 1 + 2 * proc.Length + 4);
            I32(number); U8(1); U8(cls); UsVarChar(message); BVarChar(server); BVarChar(proc); I32(1);
        }

        public void LoginAck(string progName)
        {
            U8(0xAD); U16(1 + 4 + 1 + 2 * progName.Length + 4);
            U8(1); Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); BVarChar(progName); Bytes(new byte[] { 12, 0, 0x0F, 0xA0 });
        }

        public void ReturnStatus(int v) { U8(0x79); I32(v); }

        public void TypeInfo(SqlType t, bool plp)
        {
            switch (t.Kind)
            {
                case K.Int: U8(0x26); U8(4); break;
                case K.SmallInt: U8(0x26); U8(2); break;
                case K.TinyInt: U8(0x26); U8(1); break;
                case K.BigInt: U8(0x26); U8(8); break;
                case K.Bit: U8(0x68); U8(1); break;
                case K.Float: U8(0x6D); U8(8); break;
                case K.Real: U8(0x6D); U8(4); break;
                case K.Decimal: U8(0x6C); U8(17); U8(t.Precision); U8(t.Scale); break;
                case K.Money: U8(0x6E); U8(8); break;
                case K.DateTime: U8(0x6F); U8(8); break;
                case K.NVarChar: U8(0xE7); U16(plp ? 0xFFFF : 8000); Bytes(Collation); break;
                case K.VarBinary: U8(0xA5); U16(plp ? 0xFFFF : 8000); break;
                case K.Guid: U8(0x24); U8(16); break;
            }
        }

        static readonly DateTime Base1900 = new(1900, 1, 1);

        public void Value(SqlType t, bool plp, object v)
        {
            bool isNull = v == null || v is DBNull;
            if (t.Kind == K.NVarChar || t.Kind == K.VarBinary)
            {
                if (isNull) { if (plp) I64(-1); else U16(0xFFFF); return; }
                byte[] data = t.Kind == K.NVarChar ? Encoding.Unicode.GetBytes((string)v) : (byte[])v;
                if (!plp) { U16(data.Length); Bytes(data); return; }
                I64(data.Length);
                if (data.Length > 0) { I32(data.Length); Bytes(data); }
                I32(0);
                return;
            }
            if (isNull) { U8(0); return; }
            switch (t.Kind)
            {
                case K.Int: U8(4); I32((int)v); break;
                case K.SmallInt: U8(2); U16((short)v); break;
                case K.TinyInt: U8(1); U8((byte)v); break;
                case K.BigInt: U8(8); I64((long)v); break;
                case K.Bit: U8(1); U8((bool)v ? 1 : 0); break;
                case K.Float: U8(8); Bytes(BitConverter.GetBytes((double)v)); break;
                case K.Real: U8(4); Bytes(BitConverter.GetBytes((float)v)); break;
                case K.Decimal:
                    {
                        decimal m = Math.Round((decimal)v, Math.Min((int)t.Scale, 28));
                        int[] bits = decimal.GetBits(m);
                        var mant = new BigInteger((uint)bits[0]) | new BigInteger((uint)bits[1]) << 32 | new BigInteger((uint)bits[2]) << 64;
                        for (int i = (bits[3] >> 16) & 0xFF; i < t.Scale; i++) mant *= 10;
                        var mb = new byte[16]; mant.TryWriteBytes(mb, out _, isUnsigned: true);
                        U8(17); U8(m < 0 ? 0 : 1); Bytes(mb);
                        break;
                    }
                case K.Money: { long m = (long)Math.Round((decimal)v * 10000m); U8(8); I32((int)(m >> 32)); I32((int)(m & 0xFFFFFFFF)); break; }
                case K.DateTime:
                    {
                        var d = (DateTime)v;
                        int days = (int)Math.Floor((d - Base1900).TotalDays);
                        long ticks = (long)Math.Round((d - Base1900.AddDays(days)).Ticks * 300.0 / 10000000);
                        if (ticks >= 25920000) { days++; ticks = 0; }
                        U8(8); I32(days); I32((int)ticks);
                        break;
                    }
                case K.Guid: U8(16); Bytes(((Guid)v).ToByteArray()); break;
            }
        }

        public void ColMetadata(IList<(string Name, SqlType Type, bool Plp)> cols)
        {
            U8(0x81); U16(cols.Count);
            foreach (var c in cols) { I32(0); U16(0x0009); TypeInfo(c.Type, c.Plp); BVarChar(c.Name); }
        }

        public void ReturnValue(int ordinal, string name, SqlType t, object v)
        {
            bool plp = t.IsLarge || (v is string s && s.Length > 4000) || (v is byte[] b && b.Length > 8000);
            U8(0xAC); U16(ordinal); BVarChar(name); U8(1); I32(0); U16(0x0009);
            TypeInfo(t, plp); Value(t, plp, t.Convert(v));
        }
    }

    /// <summary>An error returned to the client as an ERROR token (SqlException on its side).</summary>
    sealed class SqlError : Exception
    {
        public readonly int Number;
        public SqlError(int number, string message) : base(message) { Number = number; }
    }
}
