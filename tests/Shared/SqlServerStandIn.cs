// Test helper, linked into the test projects that talk to SQL Server: starts the SQL Server stand-in
// (stubs/SqlServer, built by the solution) with `dotnet` on a free loopback port and an empty temp
// data folder, and stops it on Dispose. Usable as an xunit class or collection fixture.
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace draraLix.Tests
{
    public sealed class SqlServerStandIn : IDisposable
    {
        readonly Process _process;
        readonly ManualResetEventSlim _listening = new ManualResetEventSlim();
        readonly System.Text.StringBuilder _output = new System.Text.StringBuilder();

        /// <summary>The repository root: the first folder above the test assembly that holds stubs/SqlServer.</summary>
        public string RepositoryRoot { get; }
        public int Port { get; }
        public string DataDirectory { get; }
        /// <summary>The "Data Source" value for SqlClient: 127.0.0.1,PORT.</summary>
        public string DataSource => "127.0.0.1," + Port;

        public SqlServerStandIn()
        {
            RepositoryRoot = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
            string dll = Path.Combine(RepositoryRoot, "stubs", "SqlServer", "bin", "Debug", "SqlServer.dll");
            if (!File.Exists(dll))
                throw new FileNotFoundException("The SQL Server stand-in is not built: dotnet build stubs/SqlServer/SqlServer.csproj", dll);
            DataDirectory = Path.Combine(Path.GetTempPath(), "sqlstandin-" + Guid.NewGuid().ToString("N"));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var start = new ProcessStartInfo("dotnet", string.Format("\"{0}\" --port {1} --data \"{2}\"", dll, Port, DataDirectory))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true,
            };
            _process = new Process { StartInfo = start };
            DataReceivedEventHandler collect = (s, e) =>
            {
                if (e.Data == null) return;
                lock (_output) _output.AppendLine(e.Data);
                if (e.Data.StartsWith("listening on", StringComparison.Ordinal)) _listening.Set();
            };
            _process.OutputDataReceived += collect;
            _process.ErrorDataReceived += collect;
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            if (!_listening.Wait(TimeSpan.FromSeconds(60)))
            {
                Dispose();
                lock (_output) throw new InvalidOperationException("The SQL Server stand-in did not start:\n" + _output);
            }
        }

        static string FindRoot(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "stubs", "SqlServer")))
                    return d.FullName;
            throw new DirectoryNotFoundException("No stubs/SqlServer above " + dir);
        }

        /// <summary>A SqlClient connection string for the named database on the stand-in.</summary>
        public string ConnectionString(string database)
        {
            return new SqlConnectionStringBuilder { DataSource = DataSource, InitialCatalog = database, UserID = "sa", Password = "x" }.ConnectionString;
        }

        /// <summary>Creates the database and runs each script (a path below the repository root) in it.</summary>
        public void CreateDatabase(string name, params string[] scripts)
        {
            Execute("master", "CREATE DATABASE [" + name + "]");
            foreach (string script in scripts)
                Execute(name, File.ReadAllText(Path.Combine(RepositoryRoot, script)));
        }

        /// <summary>
        /// Creates the local and the central BioWes storage, each with its file storage, with the
        /// project's setup command (as tools/setup-databases.sh runs it), run in this domain: that
        /// also gives the framework the entry assembly it names the product (and its settings
        /// folder) after. The "FILESYSTEM" file interface keeps its files in <paramref name="files"/>.
        /// </summary>
        public void CreateBioWesStorages(string local, string central, string localFiles, string centralFiles, string files)
        {
            string sql = Path.Combine(RepositoryRoot, "BioWes.DataLayer", "sql") + "/";
            int exit = AppDomain.CurrentDomain.ExecuteAssembly(
                Path.Combine(RepositoryRoot, "tools", "DbSetup", "bin", "Debug", "DbSetup.exe"), new[]
                {
                    "--server", DataSource, "--user", "sa", "--password", "x",
                    "-v", "LocalFilesDatabase=" + localFiles, "-v", "CentralDatabase=" + central,
                    "-v", "CentralFilesDatabase=" + centralFiles, "-v", "FileSystemPath=" + files,
                    localFiles + "=" + sql + "FileStorage.sql", centralFiles + "=" + sql + "FileStorage.sql",
                    central + "=" + sql + "BioWesStorage.sql," + sql + "CentralSeed.sql",
                    local + "=" + sql + "BioWesStorage.sql," + sql + "LocalSeed.sql",
                });
            if (exit != 0) throw new InvalidOperationException("The BioWes databases were not created.");
        }

        /// <summary>Runs one batch (it may hold GO lines) in the named database.</summary>
        public void Execute(string database, string sql)
        {
            using (var connection = new SqlConnection(ConnectionString(database)))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            try
            {
                if (!_process.HasExited)
                {
                    _process.Kill();
                    _process.WaitForExit(10000);
                }
            }
            catch (InvalidOperationException) { }
            _process.Dispose();
            SqlConnection.ClearAllPools();
            try { Directory.Delete(DataDirectory, true); } catch (IOException) { }
        }
    }
}
