// DbSetup: (re)creates databases on a SQL Server, or on the stand-in in stubs/SqlServer, and runs
// T-SQL scripts in them, the way sqlcmd would: batches are split on lines holding only GO, and
// $(Name) variables are replaced before the scripts run.
//
//   mono DbSetup.exe --server HOST[,PORT] [--user NAME] [--password PASSWORD]
//                    [-v Name=Value ...] DBNAME=script.sql[,script2.sql] ...
//
// Each DBNAME is dropped if it exists and created again (connected to master); then its scripts
// run, in order, connected to it. The variables Server, SqlUser and SqlPassword are set from the
// options; -v adds others or overrides them.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;

namespace DbSetup
{
    internal static class Program
    {
        private static readonly Regex _identifier = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*$");
        private static readonly Regex _variable = new Regex(@"\$\(([A-Za-z_][A-Za-z0-9_]*)\)");
        private static readonly Regex _goLine = new Regex(@"^[ \t]*GO[ \t]*\r?$", RegexOptions.IgnoreCase | RegexOptions.Multiline);

        private static int Main(string[] args)
        {
            string server = null, user = "sa", password = string.Empty;
            var variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var databases = new List<KeyValuePair<string, string[]>>();
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string arg = args[i];
                    if (arg == "--server" || arg == "--user" || arg == "--password" || arg == "-v")
                    {
                        if (++i == args.Length)
                            throw new ArgumentException("Missing value after " + arg);
                        if (arg == "--server") server = args[i];
                        else if (arg == "--user") user = args[i];
                        else if (arg == "--password") password = args[i];
                        else
                        {
                            KeyValuePair<string, string> v = SplitPair(args[i]);
                            variables[v.Key] = v.Value;
                        }
                    }
                    else
                    {
                        KeyValuePair<string, string> db = SplitPair(arg);
                        databases.Add(new KeyValuePair<string, string[]>(db.Key, db.Value.Split(',')));
                    }
                }
                if (server == null || databases.Count == 0)
                    throw new ArgumentException("Usage: DbSetup --server HOST[,PORT] [--user NAME] [--password PASSWORD] [-v Name=Value ...] DBNAME=script.sql[,script2.sql] ...");

                foreach (var pair in new[] { new KeyValuePair<string, string>("Server", server), new KeyValuePair<string, string>("SqlUser", user), new KeyValuePair<string, string>("SqlPassword", password) })
                    if (!variables.ContainsKey(pair.Key))
                        variables[pair.Key] = pair.Value;

                foreach (var db in databases)
                {
                    // Read and fill in every script first, so a missing file or variable leaves the
                    // database untouched.
                    var batches = new List<string>();
                    foreach (string script in db.Value)
                        batches.AddRange(SplitBatches(Substitute(File.ReadAllText(script), variables, script)));

                    Execute(ConnectionString(server, "master", user, password),
                        "DROP DATABASE IF EXISTS [" + db.Key + "]",
                        "CREATE DATABASE [" + db.Key + "]");
                    Execute(ConnectionString(server, db.Key, user, password), batches.ToArray());
                    Console.WriteLine("{0}: created, {1} batches from {2}", db.Key, batches.Count, string.Join(", ", db.Value));
                }
                return 0;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is IOException || ex is SqlException)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }

        /// <summary>Splits "Name=Value"; Name must be a plain identifier.</summary>
        private static KeyValuePair<string, string> SplitPair(string text)
        {
            int eq = text.IndexOf('=');
            string name = eq > 0 ? text.Substring(0, eq) : string.Empty;
            if (!_identifier.IsMatch(name))
                throw new ArgumentException("Expected Name=Value with a plain identifier as name: " + text);
            return new KeyValuePair<string, string>(name, text.Substring(eq + 1));
        }

        private static string Substitute(string text, Dictionary<string, string> variables, string script)
        {
            return _variable.Replace(text, m =>
            {
                string value;
                if (!variables.TryGetValue(m.Groups[1].Value, out value))
                    throw new ArgumentException(string.Format("{0}: variable $({1}) is not set (use -v {1}=...)", script, m.Groups[1].Value));
                return value;
            });
        }

        /// <summary>Splits a script on lines holding only GO and leaves out batches without a statement.</summary>
        private static IEnumerable<string> SplitBatches(string text)
        {
            foreach (string batch in _goLine.Split(text))
            {
                foreach (string line in batch.Split('\n'))
                {
                    string trimmed = line.Trim();
                    if (trimmed.Length > 0 && !trimmed.StartsWith("--"))
                    {
                        yield return batch.Trim();
                        break;
                    }
                }
            }
        }

        private static string ConnectionString(string server, string database, string user, string password)
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = server,
                InitialCatalog = database,
                UserID = user,
                Password = password,
                Pooling = false
            };
            return builder.ConnectionString;
        }

        private static void Execute(string connectionString, params string[] batches)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                foreach (string batch in batches)
                {
                    using (var command = new SqlCommand(batch, connection))
                    {
                        try
                        {
                            command.ExecuteNonQuery();
                        }
                        catch (SqlException ex)
                        {
                            throw new ArgumentException(string.Format("{0}\nin batch:\n{1}", ex.Message, batch), ex);
                        }
                    }
                }
            }
        }
    }
}
