// Stand-in for Microsoft SQL Server, written for this project's own SQL only; it is not a SQL Server.
// It listens on a loopback port, speaks enough TDS 7.4 for System.Data.SqlClient (as Mono ships it)
// and keeps each database in one SQLite file in the data folder.
// Usage: dotnet SqlServer.dll --port 14330 --data /tmp/sqldata
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 14330; string data = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
            }
            if (data == null) { Console.Error.WriteLine("usage: SqlServer --port PORT --data FOLDER"); return 2; }
            Databases.Dir = Path.GetFullPath(data);
            Directory.CreateDirectory(Databases.Dir);
            if (!Databases.Exists("master")) Databases.Create("master");
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"listening on 127.0.0.1:{port}");
            Console.Out.Flush();
            for (int id = 51; ; id++)
            {
                var c = listener.AcceptTcpClient();
                c.NoDelay = true;
                var s = new Session(c, id);
                new Thread(s.Run) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>The database files: one SQLite file per database name (names are case-insensitive).</summary>
    static class Databases
    {
        public static string Dir;
        static readonly object Gate = new();

        static readonly Dictionary<string, int> Sessions = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>A session moves from one database to another (null: none); DROP and RESTORE need a database no session uses.</summary>
        public static void Use(string from, string to)
        {
            lock (Sessions)
            {
                if (from != null && Sessions.TryGetValue(from, out int n)) { if (n > 1) Sessions[from] = n - 1; else Sessions.Remove(from); }
                if (to != null) Sessions[to] = Sessions.TryGetValue(to, out int m) ? m + 1 : 1;
            }
        }

        /// <summary>Other sessions may still be closing (their client has just let go): they get two seconds.</summary>
        public static bool InUse(string name)
        {
            for (int i = 0; i < 20; i++, Thread.Sleep(100))
                lock (Sessions) if (!Sessions.ContainsKey(name)) return false;
            return true;
        }

        public static string PathOf(string name) => Path.Combine(Dir, name.ToLowerInvariant() + ".db");

        public static bool Exists(string name) =>
            !string.IsNullOrEmpty(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && !name.StartsWith(".") && File.Exists(PathOf(name));

        public static string[] List() => Directory.GetFiles(Dir, "*.db").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n == "master" ? "" : n).ToArray();

        public static SqliteConnection Open(string name, bool create) => OpenFile(PathOf(name), create);

        static SqliteConnection OpenFile(string path, bool create)
        {
            var c = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = path, Mode = create ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite,
                Pooling = false, ForeignKeys = true, DefaultTimeout = 30,
            }.ToString());
            c.Open();
            SQLitePCL.raw.sqlite3_busy_timeout(c.Handle, 30000);
            return c;
        }

        public static void Create(string name)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.StartsWith("."))
                throw new SqlError(1801, $"The stand-in cannot use '{name}' as a database name.");
            lock (Gate)
            {
                using var c = OpenFile(PathOf(name), true);
                using var cmd = c.CreateCommand();
                cmd.CommandText = "PRAGMA journal_mode=WAL; "
                    + "CREATE TABLE IF NOT EXISTS __procs (name TEXT COLLATE NOCASE PRIMARY KEY, definition TEXT NOT NULL); "
                    + "CREATE TABLE IF NOT EXISTS __coltypes (tbl TEXT COLLATE NOCASE, col TEXT COLLATE NOCASE, type TEXT, PRIMARY KEY (tbl, col));";
                cmd.ExecuteNonQuery();
            }
        }

        public static void Drop(string name)
        {
            lock (Gate)
                foreach (var suffix in new[] { "", "-wal", "-shm" }) File.Delete(PathOf(name) + suffix);
        }

        /// <summary>BACKUP and RESTORE: a consistent copy of one SQLite file into another.</summary>
        public static void Copy(string from, string to)
        {
            lock (Gate)
            {
                using var src = OpenFile(from, false);
                using var dst = OpenFile(to, true);
                try { src.BackupDatabase(dst); }
                catch (SqliteException e) when (e.SqliteErrorCode == 26)
                { throw new SqlError(3241, $"The media family on device '{from}' is incorrectly formed."); }
            }
        }
    }
}
