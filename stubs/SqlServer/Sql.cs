// Stand-in for Microsoft SQL Server, written for this project's own SQL only; it is not a SQL Server.
// This file: T-SQL tokens, GO splitting and the statement structure (blocks, IF/ELSE, single statements).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    enum TK { Word, QId, Var, Str, Num, Sym }

    sealed class Tok
    {
        public TK K; public string S; public int Pos;
        public Tok(TK k, string s, int pos = -1) { K = k; S = s; Pos = pos; }
        public bool Is(string word) => K == TK.Word && S.Equals(word, StringComparison.OrdinalIgnoreCase);
        public bool IsSym(string sym) => K == TK.Sym && S == sym;
        public string U => S.ToUpperInvariant();
        /// <summary>An identifier's name (plain or [quoted]).</summary>
        public bool IsName => K == TK.Word || K == TK.QId;
        public override string ToString() => K switch
        {
            TK.Str => "'" + S.Replace("'", "''") + "'",
            TK.QId => "\"" + S.Replace("\"", "\"\"") + "\"",
            _ => S,
        };
    }

    static class Lexer
    {
        /// <summary>Splits a script at lines holding only GO, as SQL Server's client tools do.</summary>
        public static IEnumerable<string> SplitGo(string text)
        {
            var parts = Regex.Split(text, @"^[ \t]*GO[ \t]*;?[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            return parts.Where(p => p.Trim().Length > 0);
        }

        public static List<Tok> Tokenize(string s)
        {
            var list = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; continue; }
                int start = i;
                if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
                {
                    if (c != '\'') i++;
                    var sb = new StringBuilder(); i++;
                    while (i < n) { if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; } sb.Append(s[i++]); }
                    list.Add(new Tok(TK.Str, sb.ToString(), start));
                }
                else if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"'; var sb = new StringBuilder(); i++;
                    while (i < n) { if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; } sb.Append(s[i++]); }
                    list.Add(new Tok(TK.QId, sb.ToString(), start));
                }
                else if (c == '@')
                {
                    i++; if (i < n && s[i] == '@') i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++;
                    list.Add(new Tok(TK.Var, s.Substring(start, i - start), start));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X')) { i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++; }
                    else
                    {
                        while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                        if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+')) { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                    }
                    list.Add(new Tok(TK.Num, s.Substring(start, i - start), start));
                }
                else if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++;
                    list.Add(new Tok(TK.Word, s.Substring(start, i - start), start));
                }
                else
                {
                    string two = i + 1 < n ? s.Substring(i, 2) : "";
                    if (two is "<>" or "!=" or ">=" or "<=" or "||" or "+=" or "-=" or "!<" or "!>") { list.Add(new Tok(TK.Sym, two, start)); i += 2; }
                    else { list.Add(new Tok(TK.Sym, c.ToString(), start)); i++; }
                }
            }
            return list;
        }
    }

    abstract class Stmt { }
    sealed class BlockStmt : Stmt { public List<Stmt> Body; }
    sealed class IfStmt : Stmt { public List<Tok> Cond; public Stmt Then, Else; }
    sealed class SimpleStmt : Stmt { public List<Tok> T; public string Text; }

    /// <summary>Cuts a batch into statements; T-SQL needs no semicolons, so a statement ends where the next one begins.</summary>
    sealed class Parser
    {
        static readonly HashSet<string> Starters = new(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "SET", "DECLARE", "IF", "BEGIN", "EXEC", "EXECUTE", "USE", "CREATE", "ALTER",
            "DROP", "RETURN", "COMMIT", "ROLLBACK", "BACKUP", "RESTORE", "PRINT", "WHILE", "TRUNCATE", "RAISERROR", "GRANT",
        };

        readonly List<Tok> t; readonly string src; int i;
        Parser(string source) { src = source; t = Lexer.Tokenize(source); }

        public static List<Stmt> Parse(string source) => new Parser(source).List(false);

        List<Stmt> List(bool inBlock)
        {
            var list = new List<Stmt>();
            while (i < t.Count)
            {
                if (t[i].IsSym(";")) { i++; continue; }
                if (inBlock && t[i].Is("END")) break;
                list.Add(One());
            }
            return list;
        }

        Stmt One()
        {
            Tok a = t[i];
            string next = i + 1 < t.Count ? t[i + 1].U : "";
            if (a.Is("BEGIN") && next is not ("TRAN" or "TRANSACTION" or "DISTRIBUTED"))
            {
                i++; var b = new BlockStmt { Body = List(true) };
                if (i < t.Count) i++;
                return b;
            }
            if (a.Is("IF"))
            {
                int s = ++i; Scan(s, true);
                var st = new IfStmt { Cond = t.GetRange(s, i - s), Then = One() };
                while (i < t.Count && t[i].IsSym(";")) i++;
                if (i < t.Count && t[i].Is("ELSE")) { i++; st.Else = One(); }
                return st;
            }
            if ((a.Is("CREATE") || a.Is("ALTER")) && t.Skip(i + 1).Take(3).Any(x => x.Is("PROC") || x.Is("PROCEDURE")))
            {
                var whole = new SimpleStmt { T = t.GetRange(i, t.Count - i), Text = a.Pos >= 0 ? src.Substring(a.Pos) : null };
                i = t.Count;
                return whole;
            }
            int start = i++;
            Scan(start, false);
            return new SimpleStmt { T = t.GetRange(start, i - start).Where(x => !x.IsSym(";")).ToList() };
        }

        /// <summary>Advances to the end of the statement (or IF condition) that begins at start.</summary>
        void Scan(int start, bool cond)
        {
            string first = cond ? "" : t[start].U;
            int depth = 0, caseDepth = 0;
            bool seenValues = false, seenSelect = first == "SELECT", seenSet = false;
            for (; i < t.Count; i++)
            {
                var k = t[i];
                if (k.K == TK.Sym)
                {
                    if (k.S == "(") depth++;
                    else if (k.S == ")") depth--;
                    else if (k.S == ";" && depth == 0) { i++; return; }
                    continue;
                }
                if (k.K != TK.Word || depth > 0) continue;
                string u = k.U;
                if (u == "CASE") { caseDepth++; continue; }
                if (u == "END") { if (caseDepth > 0) { caseDepth--; continue; } return; }
                if (u == "ELSE") { if (caseDepth > 0) continue; return; }
                if (u == "VALUES") seenValues = true;
                if (i == start || !Starters.Contains(u)) continue;
                string prev = t[i - 1].K == TK.Word ? t[i - 1].U : t[i - 1].S;
                if (u == "SELECT")
                {
                    if (prev is "UNION" or "ALL" or "EXCEPT" or "INTERSECT" or "AS" || (first is "INSERT" or "WITH" && !seenValues && !seenSelect)) { seenSelect = true; continue; }
                }
                else if (u == "SET")
                {
                    if (first == "UPDATE" && !seenSet) { seenSet = true; continue; }
                    if (prev is "UPDATE" or "DELETE") continue;
                }
                else if (u is "UPDATE" or "DELETE" or "INSERT") { if (prev is "ON" or "FOR" or "AFTER" or "OF" or ",") continue; }
                else if (u is "DROP" or "ALTER") { if (first == "ALTER") continue; }
                else if (u == "IF") { if (prev is "TABLE" or "PROCEDURE" or "PROC" or "VIEW" or "INDEX" or "DATABASE") continue; }
                return;
            }
        }
    }
}
