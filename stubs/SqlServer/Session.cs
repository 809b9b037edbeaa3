// Stand-in for Microsoft SQL Server, written for this project's own SQL only; it is not a SQL Server.
// This file: one client connection: TDS packets, PRELOGIN (no encryption), LOGIN7, SQL batches,
// RPC (sp_executesql and stored procedures), transaction manager requests and ATTENTION.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    sealed partial class Session
    {
        readonly TcpClient client; readonly Stream net; readonly int spid;
        int packetSize = 4096; byte packetId; string initialDb;

        public Session(TcpClient c, int id) { client = c; net = c.GetStream(); spid = id; }

        public void Run()
        {
            try
            {
                var msg = Read();
                if (msg.Data == null || msg.Type != 0x12) return;
                Prelogin();
                msg = Read();
                if (msg.Data == null || msg.Type != 0x10 || !Login(msg.Data)) return;
                while ((msg = Read()).Data != null)
                {
                    if ((msg.Status & 0x18) != 0) Reset((msg.Status & 0x10) != 0);
                    Out = new TokenWriter(); ProcDepth = 0;
                    switch (msg.Type)
                    {
                        case 0x01: Request(() => RunText(Encoding.Unicode.GetString(msg.Data, Headers(msg.Data), msg.Data.Length - Headers(msg.Data)), null), false); break;
                        case 0x03: Request(() => Rpc(msg.Data), true); break;
                        case 0x0E: Request(() => TransactionManager(msg.Data), false); break;
                        case 0x06: Out.Done(0xFD, TokenWriter.DoneAttn, 0, 0); break;
                        default: return;
                    }
                    Send(Out.Ms);
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (Exception e) { Console.Error.WriteLine("session " + spid + ": " + e); }
            finally
            {
                try { if (TxActive) Scalar("ROLLBACK"); } catch (Exception) { }
                Conn?.Dispose();
                Databases.Use(Db, null);
                client.Close();
            }
        }

        /// <summary>Runs one request; any error ends it with an ERROR token and a DONE carrying the error bit.</summary>
        void Request(Action body, bool rpc)
        {
            SqlError err = null;
            try { body(); }
            catch (SqlError e) { err = e; }
            catch (SqliteException e) { err = Map(e); }
            catch (Exception e) { err = new SqlError(50000, e.Message); }
            if (err != null)
            {
                Out.Error(err.Number, 16, err.Message);
                CheckTxAfterError();
                if (rpc) Out.Done(0xFE, TokenWriter.DoneError, 0, 0); else Out.FinishBatch(TokenWriter.DoneError);
            }
            else if (!rpc) Out.FinishBatch();
        }

        static int Headers(byte[] d) { int n = d.Length >= 4 ? BitConverter.ToInt32(d, 0) : 0; return n >= 4 && n <= d.Length ? n : 0; }

        (byte Type, byte Status, byte[] Data) Read()
        {
            var ms = new MemoryStream(); var h = new byte[8]; byte type = 0, status = 0; bool first = true;
            while (true)
            {
                if (!Fill(h)) return (0, 0, null);
                int len = h[2] << 8 | h[3];
                var body = new byte[Math.Max(0, len - 8)];
                if (!Fill(body)) return (0, 0, null);
                if (first) { type = h[0]; status = h[1]; first = false; }
                ms.Write(body);
                if ((h[1] & 0x01) != 0) return (type, status, ms.ToArray());
            }
        }

        bool Fill(byte[] b)
        {
            for (int o = 0; o < b.Length;) { int n = net.Read(b, o, b.Length - o); if (n <= 0) return false; o += n; }
            return true;
        }

        void Send(MemoryStream ms)
        {
            byte[] data = ms.ToArray(); int max = packetSize - 8, off = 0;
            do
            {
                int n = Math.Min(max, data.Length - off);
                var p = new byte[n + 8];
                p[0] = 0x04; p[1] = (byte)(off + n >= data.Length ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
                p[4] = (byte)(spid >> 8); p[5] = (byte)spid; p[6] = packetId++;
                Array.Copy(data, off, p, 8, n);
                net.Write(p, 0, p.Length);
                off += n;
            } while (off < data.Length);
            net.Flush();
        }

        void Prelogin()
        {
            var opts = new (byte Token, byte[] Data)[] { (0, new byte[] { 12, 0, 0x0F, 0xA0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (4, new byte[] { 0 }) };
            var ms = new MemoryStream(); int off = opts.Length * 5 + 1;
            foreach (var o in opts) { ms.WriteByte(o.Token); ms.WriteByte((byte)(off >> 8)); ms.WriteByte((byte)off); ms.WriteByte(0); ms.WriteByte((byte)o.Data.Length); off += o.Data.Length; }
            ms.WriteByte(0xFF);
            foreach (var o in opts) ms.Write(o.Data);
            Send(ms);
        }

        bool Login(byte[] d)
        {
            string Str(int at) => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, at), BitConverter.ToUInt16(d, at + 2) * 2);
            int size = BitConverter.ToInt32(d, 8);
            string user = Str(40), db = Str(68);
            if (db == "") db = "master";
            Out = new TokenWriter();
            if (!Databases.Exists(db))
            {
                Out.Error(4060, 11, $"Cannot open database \"{db}\" requested by the login. The login failed.");
                Out.Error(18456, 14, $"Login failed for user '{user}'.");
                Out.Done(0xFD, TokenWriter.DoneError, 0, 0);
                Send(Out.Ms);
                return false;
            }
            OpenDb(db);
            initialDb = db;
            int negotiated = size < 512 || size > 32767 ? 4096 : size;
            Out.EnvChange(1, db, "master");
            Out.EnvChange(7, TokenWriter.CollationBytes, Array.Empty<byte>());
            Out.EnvChange(2, "us_english", "");
            Out.LoginAck("Microsoft SQL Server");
            Out.EnvChange(4, negotiated.ToString(), "4096");
            Out.Done(0xFD, 0, 0, 0);
            Send(Out.Ms);
            packetSize = negotiated;
            return true;
        }

        /// <summary>A pooled connection handed out again: end its transaction, go back to its first database.</summary>
        void Reset(bool keepTransaction)
        {
            NoCount = false; LastIdentity = null;
            if (keepTransaction && TranCount > 0) return;
            if (TranCount > 0) { TranCount = 0; if (TxActive) { TxActive = false; Scalar("ROLLBACK"); } }
            if (Databases.Exists(initialDb)) OpenDb(initialDb);
        }

        void TransactionManager(byte[] d)
        {
            var r = new TdsReader(d, Headers(d));
            int request = r.U16();
            switch (request)
            {
                case 5: BeginTran(); break;
                case 7: case 8:
                    r.Bytes(r.U8());
                    bool beginNew = r.Pos < r.End && (r.U8() & 1) != 0;
                    if (request == 7) CommitTran(); else RollbackTran(true);
                    if (beginNew) BeginTran();
                    break;
                default: throw new SqlError(8509, $"The stand-in does not support transaction manager request {request}.");
            }
        }

        void Rpc(byte[] d)
        {
            var r = new TdsReader(d, Headers(d));
            int nameLen = r.U16();
            string proc;
            if (nameLen == 0xFFFF)
            {
                int id = r.U16();
                proc = id == 10 ? "sp_executesql" : throw new SqlError(2812, $"The stand-in does not support system procedure id {id}.");
            }
            else proc = r.UStr(nameLen);
            r.U16();
            var args = new List<Arg>();
            while (r.Pos < r.End && d[r.Pos] != 0x80 && d[r.Pos] != 0xFF)
            {
                string name = r.BVarChar(); byte status = r.U8();
                var (type, value) = r.TypedValue();
                args.Add(new Arg { Name = name.Length == 0 ? null : name.TrimStart('@'), Type = type, Value = value, Output = (status & 1) != 0, IsDefault = (status & 2) != 0 });
            }
            var names = args.ConvertAll(a => a.Name);
            int i = 0;
            string bare = proc.Replace("[", "").Replace("]", "");
            bare = bare.Substring(bare.LastIndexOf('.') + 1);
            int result = bare.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) ? ExecuteSql(args) : CallProc(bare, args);
            Out.ReturnStatus(result);
            foreach (var a in args)
            {
                if (a.Output) Out.ReturnValue(i, "@" + (names[i] ?? a.Name), a.Type, a.Value);
                i++;
            }
            Out.Done(0xFE, 0, 0, 0);
        }
    }
}
