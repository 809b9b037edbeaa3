// Stand-in for Microsoft SQL Server, written for this project's own SQL only; it is not a SQL Server.
// This file: runs T-SQL statements on SQLite, with only the rewrites the project's SQL needs
// (INSERT/DELETE without INTO/FROM, TOP, @@IDENTITY, sysobjects, sys.databases, IDENTITY columns,
// CREATE/DROP DATABASE, BACKUP/RESTORE, USE, stored procedures with variables, IF and dynamic SQL).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    sealed class Var { public SqlType Type; public object Value = DBNull.Value; }
    sealed class Scope { public readonly Dictionary<string, Var> Vars = new(StringComparer.OrdinalIgnoreCase); public int Status; public bool Returned; }
    sealed class Arg { public string Name; public SqlType Type; public object Value = DBNull.Value; public bool Output, IsDefault; public Var Target; }
    sealed class Decl { public string Name; public SqlType Type; public List<Tok> Init; public bool Output; }

    sealed class Schema
    {
        public readonly Dictionary<string, Dictionary<string, SqlType>> Tables = new(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, SqlType> ByColumn = new(StringComparer.OrdinalIgnoreCase);
        public readonly HashSet<string> Identity = new(StringComparer.OrdinalIgnoreCase);
        public SqlType Lookup(string table, string col) => Tables.TryGetValue(table, out var t) && t.TryGetValue(col, out var c) ? c : null;
    }

    sealed partial class Session
    {
        SqliteConnection Conn; string Db;
        bool NoCount, TxActive; int TranCount, ProcDepth; long TxId, RowCount; long? LastIdentity;
        Schema schema; long schemaVersion = -1;
        TokenWriter Out;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        void OpenDb(string name)
        {
            if (!Databases.Exists(name)) throw new SqlError(911, $"Database '{name}' does not exist. Make sure that the name is entered correctly.");
            if (TranCount > 0) throw new SqlError(574, "The stand-in cannot change the database inside a transaction.");
            Conn?.Dispose();
            Conn = Databases.Open(name, false);
            Conn.CreateFunction("GETDATE", () => DateTime.Now.ToString(SqlType.DateFormat, Inv), false);
            Conn.CreateFunction("SYSDATETIME", () => DateTime.Now.ToString(SqlType.DateFormat, Inv), false);
            Conn.CreateFunction("GETUTCDATE", () => DateTime.UtcNow.ToString(SqlType.DateFormat, Inv), false);
            Conn.CreateFunction("SCOPE_IDENTITY", () => LastIdentity, false);
            Conn.CreateFunction("QUOTENAME", (string s) => s == null ? null : "[" + s.Replace("]", "]]") + "]");
            Databases.Use(Db, name);
            Db = name; schema = null;
        }

        object Scalar(string sql, params object[] args)
        {
            using var cmd = Conn.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            return cmd.ExecuteScalar();
        }

        // ---- statements -------------------------------------------------------------------

        void RunText(string text, Scope scope)
        {
            foreach (var part in Lexer.SplitGo(text)) Run(Parser.Parse(part), scope ?? new Scope());
        }

        void Run(List<Stmt> list, Scope sc)
        {
            foreach (var s in list) { Exec(s, sc); if (sc.Returned) return; }
        }

        void Exec(Stmt s, Scope sc)
        {
            switch (s)
            {
                case BlockStmt b: Run(b.Body, sc); break;
                case IfStmt f:
                    if (Convert.ToInt64(Eval(new[] { W("CASE"), W("WHEN") }.Concat(f.Cond).Concat(new[] { W("THEN"), new Tok(TK.Num, "1"), W("ELSE"), new Tok(TK.Num, "0"), W("END") }).ToList(), sc, false)) == 1)
                        Exec(f.Then, sc);
                    else if (f.Else != null) Exec(f.Else, sc);
                    break;
                case SimpleStmt st: Simple(st, sc); break;
            }
        }

        static Tok W(string s) => new(TK.Word, s);
        static Tok Sym(string s) => new(TK.Sym, s);

        void Simple(SimpleStmt st, Scope sc)
        {
            var T = st.T;
            if (T.Count == 0) return;
            string w0 = T[0].U, w1 = T.Count > 1 ? T[1].U : "";
            switch (w0)
            {
                case "SET":
                    if (T.Count > 2 && T[1].K == TK.Var)
                    {
                        var v = GetVar(T[1].S, sc);
                        var expr = T.Skip(3).ToList();
                        if (T[2].S is "+=" or "-=") expr = new List<Tok> { T[1], Sym(T[2].S.Substring(0, 1)), Sym("(") }.Concat(expr).Append(Sym(")")).ToList();
                        v.Value = v.Type.Convert(Eval(expr, sc, v.Type.IsChar));
                    }
                    else if (w1 == "NOCOUNT") NoCount = T.Count > 2 && T[2].Is("ON");
                    return; // other SET options (ANSI_NULLS, XACT_ABORT, IDENTITY_INSERT ...) change nothing here
                case "DECLARE":
                    {
                        int i = 1;
                        foreach (var d in Decls(T, ref i, false))
                        {
                            var v = sc.Vars[d.Name] = new Var { Type = d.Type };
                            if (d.Init != null) v.Value = d.Type.Convert(Eval(d.Init, sc, d.Type.IsChar));
                        }
                        return;
                    }
                case "PRINT": case "GRANT": return;
                case "RETURN":
                    sc.Status = T.Count > 1 ? Convert.ToInt32(Eval(T.Skip(1).ToList(), sc, false), Inv) : 0;
                    sc.Returned = true;
                    return;
                case "BEGIN": BeginTran(); return;
                case "COMMIT": CommitTran(); return;
                case "ROLLBACK": RollbackTran(false); return;
                case "USE": { string old = Db; OpenDb(T[1].S); Out.EnvChange(1, Db, old); return; }
                case "EXEC": case "EXECUTE": ExecStmt(T, sc); return;
                case "RAISERROR":
                    {
                        var args = SplitCommas(T, 2, T.Count - 1);
                        int sev = args.Count > 1 ? Convert.ToInt32(Eval(args[1], sc, false), Inv) : 16;
                        if (sev > 10) throw new SqlError(50000, Convert.ToString(Eval(args[0], sc, true), Inv));
                        return;
                    }
                case "BACKUP": case "RESTORE": BackupRestore(T, sc); return;
                case "WHILE": throw new SqlError(156, "WHILE is not supported by the stand-in.");
                case "TRUNCATE": T = new List<Tok> { W("DELETE"), W("FROM") }.Concat(T.Skip(2)).ToList(); break;
                case "SELECT":
                    if (T.Count > 2 && T[1].K == TK.Var && T[2].IsSym("=")) { AssignSelect(T, sc); return; }
                    break;
                case "CREATE": case "ALTER": case "DROP":
                    if (w1 == "DATABASE") { DatabaseDdl(w0, T); return; }
                    if (st.Text != null || (w0 == "DROP" && w1 is "PROC" or "PROCEDURE")) { ProcDdl(w0, T, st.Text); return; }
                    if (w0 == "ALTER" && T.Any(x => x.Is("CONSTRAINT")) && T.Any(x => x.Is("ADD")))
                        throw new SqlError(156, "ALTER TABLE ... ADD CONSTRAINT is not supported by the stand-in; declare constraints inside CREATE TABLE.");
                    if (w0 == "CREATE" && w1 == "TABLE") { CreateTable(T, sc); return; }
                    if (w0 == "DROP" && w1 == "TABLE") { Generic(T, sc); Scalar("DELETE FROM __coltypes WHERE tbl = @p0", T.Last().S); return; }
                    break;
            }
            Generic(T, sc);
        }

        Var GetVar(string name, Scope sc)
        {
            if (sc.Vars.TryGetValue(name.Substring(1), out var v)) return v;
            throw new SqlError(137, $"Must declare the scalar variable \"{name}\".");
        }

        /// <summary>Evaluates an expression through SQLite ("SELECT expr") with the scope's variables bound.</summary>
        object Eval(List<Tok> expr, Scope sc, bool concat)
        {
            using var cmd = Conn.CreateCommand();
            cmd.CommandText = "SELECT " + Emit(expr, sc, cmd, concat);
            return cmd.ExecuteScalar();
        }

        List<Decl> Decls(List<Tok> T, ref int i, bool stopAtAs)
        {
            var list = new List<Decl>();
            while (i < T.Count && T[i].K == TK.Var)
            {
                var d = new Decl { Name = T[i++].S.Substring(1) };
                if (i < T.Count && T[i].Is("AS")) i++;
                int ts = i++;
                if (i < T.Count && T[i].IsSym("(")) { while (!T[i].IsSym(")")) i++; i++; }
                string typeText = string.Concat(T.Skip(ts).Take(i - ts).Select(x => x.S));
                d.Type = SqlType.Parse(typeText) ?? throw new SqlError(2715, $"Column, parameter, or variable: cannot find data type {typeText}.");
                if (i < T.Count && T[i].Is("VARYING")) i++;
                if (i < T.Count && T[i].IsSym("="))
                {
                    int s = ++i, depth = 0;
                    for (; i < T.Count; i++)
                    {
                        if (T[i].IsSym("(")) depth++;
                        else if (T[i].IsSym(")")) { if (depth-- == 0) break; }
                        else if (depth == 0 && (T[i].IsSym(",") || T[i].Is("OUT") || T[i].Is("OUTPUT") || T[i].Is("READONLY") || (stopAtAs && T[i].Is("AS")))) break;
                    }
                    d.Init = T.GetRange(s, i - s);
                }
                if (i < T.Count && (T[i].Is("OUT") || T[i].Is("OUTPUT"))) { d.Output = true; i++; }
                if (i < T.Count && T[i].Is("READONLY")) i++;
                if (i < T.Count && T[i].IsSym(",")) i++;
                list.Add(d);
            }
            return list;
        }

        static List<List<Tok>> SplitCommas(List<Tok> T, int from, int to)
        {
            var parts = new List<List<Tok>>(); var cur = new List<Tok>(); int depth = 0;
            for (int i = from; i < to && i < T.Count; i++)
            {
                var k = T[i];
                if (k.IsSym("(")) depth++; else if (k.IsSym(")")) depth--;
                if (depth == 0 && k.IsSym(",")) { parts.Add(cur); cur = new List<Tok>(); } else cur.Add(k);
            }
            if (cur.Count > 0) parts.Add(cur);
            return parts;
        }

        void AssignSelect(List<Tok> T, Scope sc)
        {
            int depth = 0, end = T.Count;
            for (int i = 1; i < T.Count; i++)
            {
                if (T[i].IsSym("(")) depth++; else if (T[i].IsSym(")")) depth--;
                else if (depth == 0 && T[i].K == TK.Word && T[i].U is "FROM" or "WHERE" or "ORDER" or "GROUP" or "UNION") { end = i; break; }
            }
            var items = SplitCommas(T, 1, end);
            var q = new List<Tok> { W("SELECT") };
            foreach (var it in items) { if (q.Count > 1) q.Add(Sym(",")); q.AddRange(it.Skip(2)); }
            q.AddRange(T.Skip(end));
            using var cmd = Conn.CreateCommand();
            cmd.CommandText = Emit(q, sc, cmd, false);
            object[] last = null;
            using (var r = cmd.ExecuteReader()) while (r.Read()) { last = new object[r.FieldCount]; r.GetValues(last); }
            if (last == null) return;
            for (int k = 0; k < items.Count; k++) { var v = GetVar(items[k][0].S, sc); v.Value = v.Type.Convert(last[k]); }
        }

        // ---- EXEC, procedures, sp_executesql ----------------------------------------------

        void ExecStmt(List<Tok> T, Scope sc)
        {
            int i = 1;
            if (T[i].IsSym("("))
            {
                string sql = Convert.ToString(Eval(T.Skip(2).Take(T.Count - 3).ToList(), sc, true), Inv);
                RunText(sql, null);
                return;
            }
            Var rc = null;
            if (T[i].K == TK.Var && i + 1 < T.Count && T[i + 1].IsSym("=")) { rc = GetVar(T[i].S, sc); i += 2; }
            string name = BareName(T, ref i) ?? "";
            var args = new List<Arg>();
            foreach (var part in SplitCommas(T, i, T.Count))
            {
                var a = new Arg(); int j = 0, end = part.Count;
                if (part.Count >= 2 && part[0].K == TK.Var && part[1].IsSym("=")) { a.Name = part[0].S.Substring(1); j = 2; }
                if (end > j && (part[end - 1].Is("OUTPUT") || part[end - 1].Is("OUT"))) { a.Output = true; end--; }
                var val = part.Skip(j).Take(end - j).ToList();
                if (val.Count == 1 && val[0].Is("DEFAULT")) a.IsDefault = true;
                else if (val.Count == 1 && val[0].K == TK.Var && !val[0].S.StartsWith("@@")) { a.Target = GetVar(val[0].S, sc); a.Value = a.Target.Value; a.Type = a.Target.Type; }
                else { a.Value = Eval(val, sc, false); a.Type = SqlType.OfValue(a.Value); }
                args.Add(a);
            }
            int status = name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) ? ExecuteSql(args) : CallProc(name, args);
            foreach (var a in args) if (a.Output && a.Target != null) a.Target.Value = a.Target.Type.Convert(a.Value);
            if (rc != null) rc.Value = rc.Type.Convert(status);
        }

        /// <summary>sp_executesql: argument 0 is the statement, 1 the parameter declarations, the rest their values.</summary>
        int ExecuteSql(List<Arg> args)
        {
            if (args.Count == 0 || args[0].Value is not string stmt) throw new SqlError(214, "Procedure expects parameter '@statement' of type 'ntext/nchar/nvarchar'.");
            var scope = new Scope();
            int di = 0;
            var decls = args.Count > 1 && args[1].Value is string defs ? Decls(Lexer.Tokenize(defs), ref di, false) : new List<Decl>();
            foreach (var d in decls) scope.Vars[d.Name] = new Var { Type = d.Type };
            for (int k = 2; k < args.Count; k++)
            {
                var a = args[k];
                var d = string.IsNullOrEmpty(a.Name) ? (k - 2 < decls.Count ? decls[k - 2] : null) : decls.FirstOrDefault(x => x.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase));
                if (d == null) throw new SqlError(8145, $"@{a.Name} is not a parameter for procedure sp_executesql.");
                a.Name = d.Name;
                if (!a.IsDefault) scope.Vars[d.Name].Value = d.Type.Convert(a.Value);
            }
            InProc(() => RunText(stmt, scope));
            foreach (var a in args.Skip(2)) if (a.Output) a.Value = scope.Vars[a.Name].Value;
            return 0;
        }

        void InProc(Action body)
        {
            bool savedNoCount = NoCount;
            ProcDepth++;
            try { body(); } finally { ProcDepth--; NoCount = savedNoCount; }
        }

        /// <summary>A name such as dbo.X or [db].[dbo].[X]: its parts are joined by dots; the last part is returned.</summary>
        static string BareName(List<Tok> T, ref int i)
        {
            string name = null;
            while (i < T.Count && T[i].IsName)
            {
                name = T[i++].S;
                if (i + 1 < T.Count && T[i].IsSym(".") && T[i + 1].IsName) i++; else break;
            }
            return name;
        }

        int CallProc(string name, List<Arg> args)
        {
            string def = Scalar("SELECT definition FROM __procs WHERE name = @p0", name) as string
                ?? throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
            var T = Lexer.Tokenize(def);
            int i = 0;
            while (i < T.Count && !(T[i].Is("PROC") || T[i].Is("PROCEDURE"))) i++;
            i++;
            BareName(T, ref i);
            if (i < T.Count && T[i].IsSym(";")) i += 2;
            bool paren = i < T.Count && T[i].IsSym("(");
            if (paren) i++;
            var decls = Decls(T, ref i, true);
            if (paren && i < T.Count && T[i].IsSym(")")) i++;
            while (i < T.Count && !T[i].Is("AS")) i++;
            string body = i + 1 < T.Count ? def.Substring(T[i + 1].Pos) : "";

            var scope = new Scope();
            foreach (var a in args.Where(a => a.Name != null))
                if (!decls.Any(d => d.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase)))
                    throw new SqlError(8145, $"@{a.Name} is not a parameter for procedure {name}.");
            if (args.Count(a => a.Name == null) > decls.Count) throw new SqlError(8144, $"Procedure or function {name} has too many arguments specified.");
            for (int k = 0; k < decls.Count; k++)
            {
                var d = decls[k];
                var a = args.FirstOrDefault(x => d.Name.Equals(x.Name, StringComparison.OrdinalIgnoreCase)) ?? (k < args.Count && args[k].Name == null ? args[k] : null);
                var v = scope.Vars[d.Name] = new Var { Type = d.Type };
                if (a != null) a.Name = d.Name;
                if (a != null && !a.IsDefault) v.Value = d.Type.Convert(a.Value);
                else if (d.Init != null) v.Value = d.Type.Convert(Eval(d.Init, new Scope(), d.Type.IsChar));
                else throw new SqlError(201, $"Procedure or function '{name}' expects parameter '@{d.Name}', which was not supplied.");
            }
            InProc(() => Run(Parser.Parse(body), scope));
            foreach (var a in args) if (a.Output && a.Name != null) a.Value = scope.Vars[a.Name].Value;
            return scope.Status;
        }

        void ProcDdl(string verb, List<Tok> T, string text)
        {
            int i = 1;
            while (i < T.Count && !(T[i].Is("PROC") || T[i].Is("PROCEDURE"))) i++;
            i++;
            bool ifExists = verb == "DROP" && i + 1 < T.Count && T[i].Is("IF") && T[i + 1].Is("EXISTS");
            if (ifExists) i += 2;
            string name = BareName(T, ref i);
            bool exists = Scalar("SELECT count(*) FROM __procs WHERE name = @p0", name) is long n && n > 0;
            using var cmd = Conn.CreateCommand();
            cmd.Parameters.AddWithValue("@n", name);
            if (verb == "DROP")
            {
                if (!exists && !ifExists) throw new SqlError(3701, $"Cannot drop the procedure '{name}', because it does not exist or you do not have permission.");
                cmd.CommandText = "DELETE FROM __procs WHERE name = @n";
            }
            else
            {
                if (exists && verb == "CREATE" && !T[1].Is("OR")) throw new SqlError(2714, $"There is already an object named '{name}' in the database.");
                cmd.CommandText = "INSERT OR REPLACE INTO __procs (name, definition) VALUES (@n, @d)";
                cmd.Parameters.AddWithValue("@d", text ?? string.Join(" ", T.Select(x => x.ToString())));
            }
            EnsureWriteTx();
            cmd.ExecuteNonQuery();
            Done(0, -1);
        }

        // ---- databases -------------------------------------------------------------------

        string NameArg(Tok k, Scope sc) => k.K == TK.Var ? Convert.ToString(GetVar(k.S, sc).Value, Inv) : k.S;

        void DatabaseDdl(string verb, List<Tok> T)
        {
            bool ifExists = T.Count > 3 && T[2].Is("IF") && T[3].Is("EXISTS");
            string name = T[ifExists ? 4 : 2].S;
            if (verb == "CREATE")
            {
                if (Databases.Exists(name)) throw new SqlError(1801, $"Database '{name}' already exists. Choose a different database name.");
                Databases.Create(name);
            }
            else if (verb == "DROP")
            {
                if (name.Equals("master", StringComparison.OrdinalIgnoreCase)) throw new SqlError(3708, "Cannot drop the database 'master' because it is a system database.");
                if (name.Equals(Db, StringComparison.OrdinalIgnoreCase)) throw new SqlError(3702, $"Cannot drop database \"{name}\" because it is currently in use.");
                if (!Databases.Exists(name)) { if (ifExists) return; throw new SqlError(3701, $"Cannot drop the database '{name}', because it does not exist or you do not have permission."); }
                if (Databases.InUse(name)) throw new SqlError(3702, $"Cannot drop database \"{name}\" because it is currently in use.");
                Databases.Drop(name);
            }
            Done(0, -1);
        }

        void BackupRestore(List<Tok> T, Scope sc)
        {
            string name = NameArg(T[2], sc);
            int d = T.FindIndex(x => x.Is("DISK"));
            int w = T.FindIndex(x => x.Is("WITH"));
            string file = Convert.ToString(Eval(T.Skip(d + 2).Take((w < 0 ? T.Count : w) - d - 2).ToList(), sc, true), Inv);
            if (T[0].Is("BACKUP"))
            {
                if (!Databases.Exists(name)) throw new SqlError(911, $"Database '{name}' does not exist. Make sure that the name is entered correctly.");
                Databases.Copy(Databases.PathOf(name), file);
            }
            else
            {
                if (name.Equals(Db, StringComparison.OrdinalIgnoreCase)) throw new SqlError(3102, $"RESTORE cannot process database '{name}' because it is in use by this session.");
                if (!File.Exists(file)) throw new SqlError(3201, $"Cannot open backup device '{file}'. Operating system error 2(The system cannot find the file specified.).");
                if (Databases.InUse(name)) throw new SqlError(3101, "Exclusive access could not be obtained because the database is in use.");
                Databases.Copy(file, Databases.PathOf(name));
            }
            Done(0, -1);
        }

        // ---- transactions ------------------------------------------------------------------

        byte[] TxBytes => BitConverter.GetBytes(TxId);

        void BeginTran()
        {
            if (TranCount++ == 0) { TxId++; Out.EnvChange(8, TxBytes, Array.Empty<byte>()); }
        }

        /// <summary>The SQLite transaction starts at the first write (BEGIN IMMEDIATE), so reads before it behave as READ COMMITTED.</summary>
        void EnsureWriteTx()
        {
            if (TranCount > 0 && !TxActive) { Scalar("BEGIN IMMEDIATE"); TxActive = true; }
        }

        void CommitTran()
        {
            if (TranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            if (--TranCount > 0) return;
            if (TxActive) { TxActive = false; Scalar("COMMIT"); }
            Out.EnvChange(9, Array.Empty<byte>(), TxBytes);
        }

        void RollbackTran(bool quiet)
        {
            if (TranCount == 0) { if (quiet) return; throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION."); }
            TranCount = 0;
            if (TxActive) { TxActive = false; Scalar("ROLLBACK"); }
            Out?.EnvChange(10, Array.Empty<byte>(), TxBytes);
        }

        /// <summary>After an error: if SQLite ended the transaction itself, tell the client it was rolled back.</summary>
        void CheckTxAfterError()
        {
            if (TxActive && SQLitePCL.raw.sqlite3_get_autocommit(Conn.Handle) != 0) { TxActive = false; TranCount = 0; Out.EnvChange(10, Array.Empty<byte>(), TxBytes); }
        }

        // ---- plain statements --------------------------------------------------------------

        void Done(int curCmd, long count)
        {
            int status = TokenWriter.DoneMore | (count >= 0 && !NoCount ? TokenWriter.DoneCount : 0) | (TranCount > 0 ? TokenWriter.DoneInXact : 0);
            Out.Done(ProcDepth > 0 ? (byte)0xFF : (byte)0xFD, status, curCmd, Math.Max(count, 0));
        }

        void Generic(List<Tok> T, Scope sc)
        {
            string w0 = T[0].U;
            if (w0 != "SELECT" || T.Any(x => x.Is("INTO"))) EnsureWriteTx();
            int o = w0 == "DELETE" ? T.FindIndex(x => x.Is("OUTPUT")) : -1;
            if (o > 0)
            {
                // DELETE ... OUTPUT DELETED.a, DELETED.b WHERE ... becomes DELETE ... WHERE ... RETURNING a, b
                int e = T.FindIndex(o, x => x.Is("WHERE") || x.Is("FROM"));
                if (e < 0) e = T.Count;
                var outs = T.Skip(o + 1).Take(e - o - 1).Where((x, k) => !x.Is("DELETED") && !(x.IsSym(".") && T[o + k].Is("DELETED"))).ToList();
                T = T.Take(o).Concat(T.Skip(e)).Append(W("RETURNING")).Concat(outs).ToList();
            }
            using var cmd = Conn.CreateCommand();
            cmd.CommandText = Emit(T, sc, cmd, false);
            using (var r = cmd.ExecuteReader())
            {
                if (r.FieldCount > 0)
                {
                    RowCount = WriteResult(r, w0 == "SELECT" ? ItemTypes(T, sc) : null);
                    Done(TokenWriter.CmdSelect, RowCount);
                    return;
                }
            }
            int n = w0 switch { "INSERT" => TokenWriter.CmdInsert, "UPDATE" => TokenWriter.CmdUpdate, "DELETE" => TokenWriter.CmdDelete, _ => 0 };
            if (n == 0) { RowCount = 0; Done(0, -1); return; }
            using (var c2 = Conn.CreateCommand()) { c2.CommandText = "SELECT changes()"; RowCount = (long)c2.ExecuteScalar(); }
            if (n == TokenWriter.CmdInsert && RowCount > 0)
            {
                int i = T.Count > 1 && T[1].Is("INTO") ? 2 : 1;
                string table = BareName(T, ref i);
                if (table != null && GetSchema().Identity.Contains(table)) LastIdentity = SQLitePCL.raw.sqlite3_last_insert_rowid(Conn.Handle);
            }
            Done(n, RowCount);
        }

        Schema GetSchema()
        {
            long ver = (long)Scalar("PRAGMA schema_version");
            if (schema != null && ver == schemaVersion) return schema;
            var s = new Schema();
            var names = new List<(string, string)>();
            using (var cmd = Conn.CreateCommand())
            {
                cmd.CommandText = "SELECT name, type FROM sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite!_%' ESCAPE '!' ORDER BY type";
                using var r = cmd.ExecuteReader();
                while (r.Read()) names.Add((r.GetString(0), r.GetString(1)));
            }
            foreach (var (name, _) in names)
            {
                var cols = s.Tables[name] = new Dictionary<string, SqlType>(StringComparer.OrdinalIgnoreCase);
                using var cmd = Conn.CreateCommand();
                cmd.CommandText = "SELECT name, type FROM pragma_table_info(@t)";
                cmd.Parameters.AddWithValue("@t", name);
                using var r = cmd.ExecuteReader();
                while (r.Read())
                {
                    var t = SqlType.Parse(r.GetString(1));
                    if (t == null) continue;
                    cols[r.GetString(0)] = t;
                    if (!name.StartsWith("__")) s.ByColumn.TryAdd(r.GetString(0), t);
                }
            }
            using (var cmd = Conn.CreateCommand())
            {
                cmd.CommandText = "SELECT tbl, col, type FROM __coltypes";
                using var r = cmd.ExecuteReader();
                while (r.Read())
                {
                    var t = SqlType.Parse(r.GetString(2));
                    if (s.Tables.TryGetValue(r.GetString(0), out var cols)) cols[r.GetString(1)] = t;
                    s.ByColumn[r.GetString(1)] = t;
                    s.Identity.Add(r.GetString(0));
                }
            }
            schemaVersion = ver;
            return schema = s;
        }

        static bool IsIdent(string s) => Regex.IsMatch(s, @"^[A-Za-z_#][A-Za-z0-9_#$]*$");

        /// <summary>Sends one result set; column types come from the declared types, then from the select list, then from the values.</summary>
        long WriteResult(SqliteDataReader r, List<SqlType> items)
        {
            int n = r.FieldCount;
            var sch = GetSchema();
            var st = r.GetSchemaTable();
            var types = new SqlType[n]; var names = new string[n];
            for (int i = 0; i < n; i++)
            {
                string bt = st.Rows[i]["BaseTableName"] as string, bc = st.Rows[i]["BaseColumnName"] as string;
                names[i] = IsIdent(r.GetName(i)) ? r.GetName(i) : "";
                types[i] = !string.IsNullOrEmpty(bt) && !string.IsNullOrEmpty(bc) ? sch.Lookup(bt, bc) : null;
                if (types[i] == null && items != null && items.Count == n) types[i] = items[i];
                if (types[i] == null && names[i] != "") sch.ByColumn.TryGetValue(names[i], out types[i]);
            }
            var rows = new List<object[]>();
            while (r.Read()) { var row = new object[n]; r.GetValues(row); rows.Add(row); }
            var plp = new bool[n];
            for (int i = 0; i < n; i++)
            {
                if (types[i] == null)
                    foreach (var row in rows)
                    {
                        if (row[i] is DBNull) continue;
                        var vt = SqlType.OfValue(row[i]);
                        if (types[i] == null || (types[i].Kind == K.Int && vt.Kind != K.Int) || (types[i].Kind == K.BigInt && vt.Kind == K.Float)) types[i] = vt;
                    }
                types[i] ??= SqlType.NVarChar;
                plp[i] = types[i].IsLarge;
                foreach (var row in rows)
                {
                    try { row[i] = types[i].Convert(row[i]); }
                    catch (Exception e) when (e is FormatException or OverflowException or InvalidCastException)
                    { throw new SqlError(245, $"Conversion failed when converting the value '{row[i]}' to data type {types[i].Kind}."); }
                    if ((row[i] is string s && s.Length > 4000) || (row[i] is byte[] b && b.Length > 8000)) plp[i] = true;
                }
            }
            Out.ColMetadata(Enumerable.Range(0, n).Select(i => (names[i], types[i], plp[i])).ToList());
            foreach (var row in rows)
            {
                Out.U8(0xD1);
                for (int i = 0; i < n; i++) Out.Value(types[i], plp[i], row[i]);
            }
            return rows.Count;
        }

        /// <summary>Types of the select list items SQL Server would give (count int, @@IDENTITY numeric, CAST, variables...).</summary>
        List<SqlType> ItemTypes(List<Tok> T, Scope sc)
        {
            int i = 1;
            if (i < T.Count && (T[i].Is("DISTINCT") || T[i].Is("ALL"))) i++;
            if (i < T.Count && T[i].Is("TOP")) { i++; if (T[i].IsSym("(")) { while (!T[i].IsSym(")")) i++; } i++; }
            int depth = 0, end = T.Count;
            for (int k = i; k < T.Count; k++)
            {
                if (T[k].IsSym("(")) depth++; else if (T[k].IsSym(")")) depth--;
                else if (depth == 0 && T[k].K == TK.Word && T[k].U is "FROM" or "INTO" or "WHERE" or "UNION" or "ORDER" or "GROUP") { end = k; break; }
            }
            var list = new List<SqlType>();
            foreach (var item in SplitCommas(T, i, end))
            {
                if (item.Last().IsSym("*")) return null;
                var e = item;
                if (e.Count >= 3 && e[^2].Is("AS")) e = e.Take(e.Count - 2).ToList();
                else if (e.Count >= 2 && e[^1].IsName && !e[^1].Is("END") && (e[^2].IsName || e[^2].K is TK.Num or TK.Str or TK.Var || e[^2].IsSym(")"))) e = e.Take(e.Count - 1).ToList();
                list.Add(Infer(e, sc));
            }
            return list;
        }

        SqlType Infer(List<Tok> e, Scope sc)
        {
            if (e.Count == 0) return null;
            if (e.Count == 1)
            {
                var k = e[0];
                switch (k.K)
                {
                    case TK.Var:
                        if (k.S.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase)) return SqlType.Identity;
                        if (k.S.StartsWith("@@")) return SqlType.Int;
                        return sc.Vars.TryGetValue(k.S.Substring(1), out var v) ? v.Type : null;
                    case TK.Num:
                        if (k.S.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) return SqlType.VarBinary;
                        if (k.S.Contains('e') || k.S.Contains('E')) return SqlType.Float;
                        if (k.S.Contains('.')) return new SqlType(K.Decimal, 0, 38, (byte)(k.S.Length - k.S.IndexOf('.') - 1));
                        return long.TryParse(k.S, out long l) && l <= int.MaxValue ? SqlType.Int : SqlType.BigInt;
                    case TK.Str: return SqlType.NVarChar;
                    case TK.Word: case TK.QId: return GetSchema().ByColumn.TryGetValue(k.S, out var t) ? t : null;
                }
                return null;
            }
            int close = Match(e, 1);
            if (e[0].IsSym("(") && Match(e, 0) == e.Count - 1) return Infer(e.Skip(1).Take(e.Count - 2).ToList(), sc);
            if (e[0].K == TK.Word && e[1].IsSym("(") && close == e.Count - 1)
            {
                var inner = e.Skip(2).Take(e.Count - 3).ToList();
                switch (e[0].U)
                {
                    case "COUNT": return SqlType.Int;
                    case "COUNT_BIG": return SqlType.BigInt;
                    case "SCOPE_IDENTITY": case "IDENT_CURRENT": return SqlType.Identity;
                    case "GETDATE": case "GETUTCDATE": case "SYSDATETIME": return SqlType.DateTime;
                    case "LEN": case "DATALENGTH": case "CHARINDEX": return SqlType.Int;
                    case "CAST":
                        int a = inner.FindLastIndex(x => x.Is("AS"));
                        return a < 0 ? null : SqlType.Parse(string.Concat(inner.Skip(a + 1).Select(x => x.S)));
                    case "CONVERT":
                        int c = inner.FindIndex(x => x.IsSym(","));
                        return c < 0 ? null : SqlType.Parse(string.Concat(inner.Take(c).Select(x => x.S)));
                    case "MAX": case "MIN": case "SUM": case "AVG": case "ISNULL": case "COALESCE": case "ABS":
                        var parts = SplitCommas(inner, 0, inner.Count);
                        return parts.Count > 0 ? Infer(parts[0], sc) : null;
                }
                return null;
            }
            if (e.Count == 3 && e[1].IsSym(".")) return Infer(new List<Tok> { e[2] }, sc);
            int depth = 0;
            for (int k = 0; k < e.Count; k++)
            {
                if (e[k].IsSym("(")) depth++; else if (e[k].IsSym(")")) depth--;
                else if (depth == 0 && k > 0 && e[k].K == TK.Sym && e[k].S is "+" or "-" or "*" or "/" or "%") return Infer(e.Take(k).ToList(), sc);
            }
            return null;
        }

        static int Match(List<Tok> e, int open)
        {
            if (open >= e.Count || !e[open].IsSym("(")) return -1;
            int depth = 0;
            for (int k = open; k < e.Count; k++) { if (e[k].IsSym("(")) depth++; else if (e[k].IsSym(")") && --depth == 0) return k; }
            return -1;
        }

        // ---- CREATE TABLE --------------------------------------------------------------------

        /// <summary>IDENTITY becomes a SQLite rowid alias (its declared type kept in __coltypes); text columns compare case-insensitively as in SQL Server.</summary>
        void CreateTable(List<Tok> T, Scope sc)
        {
            int lp = T.FindIndex(x => x.IsSym("(")), rp = Match(T, lp);
            string table = T[lp - 1].S;
            var items = SplitCommas(T, lp + 1, rp);
            static bool IsConstraint(List<Tok> it) => it[0].K == TK.Word && it[0].U is "CONSTRAINT" or "PRIMARY" or "UNIQUE" or "FOREIGN" or "CHECK" or "INDEX";
            var identItem = items.FirstOrDefault(it => !IsConstraint(it) && it.Any(x => x.Is("IDENTITY")));
            string identCol = identItem?[0].S, identType = null; long seed = 1;
            var outT = T.Take(lp + 1).ToList();
            foreach (var it in items)
            {
                List<Tok> ni;
                if (IsConstraint(it))
                {
                    int p = it.FindIndex(x => x.IsSym("("));
                    if (identCol != null && it.Any(x => x.Is("PRIMARY")) && p >= 0 && Match(it, p) == p + 2 && it[p + 1].S.Equals(identCol, StringComparison.OrdinalIgnoreCase)) continue;
                    ni = it;
                }
                else
                {
                    int j = 1;
                    if (j < it.Count && it[j].IsName) { j++; if (j < it.Count && it[j].IsSym("(")) j = Match(it, j) + 1; }
                    var typeToks = it.Skip(1).Take(j - 1).ToList();
                    var rest = it.Skip(j).ToList();
                    ni = new List<Tok> { it[0] };
                    if (it == identItem)
                    {
                        identType = string.Concat(typeToks.Select(x => x.S));
                        int id = rest.FindIndex(x => x.Is("IDENTITY"));
                        if (id + 1 < rest.Count && rest[id + 1].IsSym("("))
                        {
                            int cp = Match(rest, id + 1);
                            if (rest[id + 2].K == TK.Num) seed = long.Parse(rest[id + 2].S, Inv);
                            rest.RemoveRange(id + 1, cp - id);
                        }
                        rest = rest.Where(x => !(x.Is("IDENTITY") || x.Is("PRIMARY") || x.Is("KEY"))).ToList();
                        ni.AddRange(new[] { W("INTEGER"), W("PRIMARY"), W("KEY"), W("AUTOINCREMENT") });
                    }
                    else
                    {
                        ni.AddRange(typeToks);
                        if (SqlType.Parse(string.Concat(typeToks.Select(x => x.S)))?.IsChar == true && !rest.Any(x => x.Is("COLLATE"))) ni.AddRange(new[] { W("COLLATE"), W("NOCASE") });
                    }
                    for (int d = 0; d + 2 < rest.Count; d++)
                        if (rest[d].Is("DEFAULT") && rest[d + 1].K == TK.Word && rest[d + 2].IsSym("("))
                        {
                            rest.Insert(Match(rest, d + 2) + 1, Sym(")"));
                            rest.Insert(d + 1, Sym("("));
                        }
                    ni.AddRange(rest);
                }
                if (outT.Count > lp + 1) outT.Add(Sym(","));
                outT.AddRange(ni);
            }
            outT.Add(Sym(")"));
            Generic(outT, sc);
            if (identCol == null) return;
            using var cmd = Conn.CreateCommand();
            cmd.CommandText = "INSERT OR REPLACE INTO __coltypes (tbl, col, type) VALUES (@t, @c, @y)" + (seed != 1 ? "; INSERT INTO sqlite_sequence (name, seq) VALUES (@t, @s)" : "");
            cmd.Parameters.AddWithValue("@t", table); cmd.Parameters.AddWithValue("@c", identCol);
            cmd.Parameters.AddWithValue("@y", identType); cmd.Parameters.AddWithValue("@s", seed - 1);
            cmd.ExecuteNonQuery();
        }

        // ---- rewriting to SQLite --------------------------------------------------------------

        const string SysObjects = "(SELECT name COLLATE NOCASE AS name, CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' WHEN 'trigger' THEN 'TR' ELSE 'IX' END AS xtype, "
            + "CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' WHEN 'trigger' THEN 'TR' ELSE 'IX' END AS type FROM sqlite_master "
            + "WHERE name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE '!_!_%' ESCAPE '!' UNION ALL SELECT name, 'P', 'P' FROM __procs)";

        /// <summary>Writes the statement as SQLite SQL; variables become bound parameters.</summary>
        string Emit(List<Tok> T, Scope sc, SqliteCommand cmd, bool concat)
        {
            var sb = new StringBuilder();
            var limits = new Dictionary<int, string>();
            int depth = 0;
            for (int i = 0; i < T.Count; i++)
            {
                var k = T[i];
                Tok next = i + 1 < T.Count ? T[i + 1] : null;
                string text = k.ToString();
                switch (k.K)
                {
                    case TK.Word:
                        if (i == 0 && k.Is("INSERT") && next != null && !next.Is("INTO")) text = "INSERT INTO";
                        else if (i == 0 && k.Is("DELETE") && next != null && !next.Is("FROM")) text = "DELETE FROM";
                        else if (k.Is("dbo") && next != null && next.IsSym(".")) { i++; continue; }
                        else if (k.Is("sysobjects")) text = SysObjects;
                        else if (k.Is("sys") && next != null && next.IsSym(".") && i + 2 < T.Count && T[i + 2].Is("databases"))
                        {
                            var dbs = Databases.List();
                            for (int x = 0; x < dbs.Length; x++) cmd.Parameters.AddWithValue("@__db" + x, dbs[x]);
                            text = "(SELECT column1 COLLATE NOCASE AS name, column2 AS database_id FROM (VALUES "
                                + string.Join(",", dbs.Select((_, x) => $"(@__db{x}, {x + 1})")) + "))";
                            i += 2;
                        }
                        else if (k.Is("TOP") && i > 0 && (T[i - 1].Is("SELECT") || T[i - 1].Is("DISTINCT")))
                        {
                            var n = new List<Tok>();
                            if (next.IsSym("(")) { int c = Match(T, i + 1); n = T.Skip(i + 2).Take(c - i - 2).ToList(); i = c; }
                            else { n.Add(next); i++; }
                            limits[depth] = " LIMIT " + Emit(n, sc, cmd, false);
                            continue;
                        }
                        else if (k.Is("ISNULL") && next != null && next.IsSym("(")) text = "IFNULL";
                        else if (k.Is("LEN") && next != null && next.IsSym("(")) text = "LENGTH";
                        else if (k.Is("CLUSTERED") || k.Is("NONCLUSTERED")) continue;
                        else if (k.Is("COLLATE") && next != null && next.IsName) { text = "COLLATE " + (next.S.Contains("_CS") ? "BINARY" : "NOCASE"); i++; }
                        break;
                    case TK.QId:
                        if (k.S.Equals("dbo", StringComparison.OrdinalIgnoreCase) && next != null && next.IsSym(".")) { i++; continue; }
                        break;
                    case TK.Var: text = BindVar(k.S, sc, cmd); break;
                    case TK.Num:
                        if (k.S.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) text = "X'" + (k.S.Length % 2 == 1 ? "0" : "") + k.S.Substring(2) + "'";
                        break;
                    case TK.Sym:
                        if (k.S == "(" && next != null && next.Is("MAX") && i + 2 < T.Count && T[i + 2].IsSym(")")) { text = "(-1)"; i += 2; }
                        else if (k.S == "(") depth++;
                        else if (k.S == ")") { if (limits.Remove(depth, out var l)) sb.Append(l); depth--; }
                        else if (k.S == "+" && concat) text = "||";
                        break;
                }
                sb.Append(text).Append(' ');
            }
            if (limits.Remove(0, out var last)) sb.Append(last);
            return sb.ToString();
        }

        string BindVar(string name, Scope sc, SqliteCommand cmd)
        {
            switch (name.ToUpperInvariant())
            {
                case "@@IDENTITY": return "SCOPE_IDENTITY()";
                case "@@ROWCOUNT": return RowCount.ToString(Inv);
                case "@@TRANCOUNT": return TranCount.ToString(Inv);
                case "@@ERROR": return "0";
                case "@@VERSION": return "'SQL Server stand-in on SQLite " + SqliteVersion + "'";
            }
            var v = GetVar(name, sc);
            string p = "@" + Regex.Replace(name.Substring(1).ToLowerInvariant(), "[^a-z0-9_]", "_");
            if (!cmd.Parameters.Contains(p)) cmd.Parameters.AddWithValue(p, SqlType.ToSqlite(v.Value));
            return p;
        }

        string SqliteVersion => Conn.ServerVersion;

        static SqlError Map(SqliteException e)
        {
            string m = Regex.Match(e.Message, "'(.*)'").Groups[1].Value;
            if (m == "") m = e.Message;
            if (m.StartsWith("no such table: ")) return new SqlError(208, $"Invalid object name '{m.Substring(15)}'.");
            if (m.StartsWith("no such column: ")) return new SqlError(207, $"Invalid column name '{m.Substring(16)}'.");
            if (m.Contains("syntax error")) return new SqlError(102, $"Incorrect syntax ({m}).");
            if (m.StartsWith("UNIQUE constraint failed")) return new SqlError(2627, $"Violation of UNIQUE KEY or PRIMARY KEY constraint. Cannot insert duplicate key ({m}).");
            if (m.StartsWith("NOT NULL constraint failed")) return new SqlError(515, $"Cannot insert the value NULL into column '{m.Substring(m.LastIndexOf('.') + 1)}'; column does not allow nulls.");
            if (m.StartsWith("FOREIGN KEY constraint failed")) return new SqlError(547, "The statement conflicted with a FOREIGN KEY constraint.");
            if (m.Contains("already exists")) return new SqlError(2714, $"There is already an object with that name in the database ({m}).");
            if (e.SqliteErrorCode is 5 or 6) return new SqlError(1222, $"Lock request time out period exceeded ({m}).");
            return new SqlError(50000, m);
        }
    }
}
