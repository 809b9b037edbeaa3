using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using BioWes.DataLayer.Client;
using BioWes.DataLayer.Client.Authentication;
using BioWes.DataLayer.Client.Connection;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Face;
using draraLix.Data.Common;
using draraLix.Tests;
using Xunit;
using ValueType = BioWes.DataLayer.Client.ValueType;

namespace BioWes.DataLayer.Tests
{
    [CollectionDefinition("BioWes")]
    public class BioWesCollection : ICollectionFixture<BioWesStorages> { }

    /// <summary>
    /// One stand-in for the run, holding the local and the central storage with their file
    /// storages, made by the project's own setup command; and the framework, started from the
    /// configuration as the program starts it, with the BioWes logon provider.
    /// </summary>
    public sealed class BioWesStorages : IDisposable
    {
        public const string Admin = "admin@biowes.local", AdminPassword = "admin";
        /// <summary>A second local user, to whom nobody has granted anything.</summary>
        public const string Eve = "eve@biowes.local", EvePassword = "eve";
        /// <summary>A second central user.</summary>
        public const string Bob = "bob@biowes.local", BobPassword = "bob";
        public const string Local = "BIOWES_LOCAL", Central = "BIOWES_CENTRAL", LocalFiles = "BIOWES_LOCAL_FILES", CentralFiles = "BIOWES_CENTRAL_FILES";

        public SqlServerStandIn Server { get; }
        public AppFramework Framework { get; }
        /// <summary>The folder of the "FILESYSTEM" file interface.</summary>
        public string FilesDirectory { get; }

        public BioWesStorages()
        {
            Server = new SqlServerStandIn();
            FilesDirectory = Path.Combine(Server.DataDirectory, "files");
            Directory.CreateDirectory(FilesDirectory);
            Server.CreateBioWesStorages(Local, Central, LocalFiles, CentralFiles, FilesDirectory);
            const string user = "INSERT INTO SYS_USERS (U_EMAIL, U_FIRST_NAME, U_LAST_NAME, U_UPLOADS_PROTOCOLS, U_READS_PROTOCOLS, U_IS_ADMIN, U_PASSWORD) VALUES (@p0, @p0, 'Guest', 1, 1, 0, @p1)";
            Scalar(Local, user, Eve, Md5Hex(EvePassword));
            Scalar(Central, user, Bob, Md5Hex(BobPassword));

            DatabaseSetupListSection.GetSection(true).Databases["BioWesLocal"]["Data Source"] = Server.DataSource;
            Framework = new AppFramework { Face = new NoFace() };
            Framework.Initialize();
        }

        static string Md5Hex(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return string.Concat(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        /// <summary>Logs the user on through the framework, as the logon window does.</summary>
        public void Logon(string user, string password)
        {
            if (Framework.UserManager.CurrentUser != null)
                Framework.UserManager.Logoff();
            Framework.UserManager.Logon(user, password);
        }

        /// <summary>The local storage as the module opens it (ProjectManagerGuiModule.ConnectToLocalDatabase).</summary>
        public ProtocolStorage Open(string user = Admin, string password = AdminPassword)
        {
            Logon(user, password);
            var storage = new ProtocolStorage();
            storage.Open(new LocalStorageConnection(Framework, Framework.DatabaseList["BioWesLocal"]));
            return storage;
        }

        public static ReplicationInfo CentralLogon(string password = AdminPassword, bool isPublic = false, string user = Admin)
        {
            return new ReplicationInfo { Credentials = new NetworkCredential(user, password), IsPublic = isPublic };
        }

        public object Scalar(string database, string sql, params object[] args)
        {
            using (var connection = new SqlConnection(Server.ConnectionString(database)))
            using (var command = new SqlCommand(sql, connection))
            {
                for (int i = 0; i < args.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        public int Count(string database, string sql, params object[] args) => Convert.ToInt32(Scalar(database, sql, args));

        public void Dispose()
        {
            Server.Dispose();
        }

        /// <summary>The framework needs a face to start; the data layer shows no window.</summary>
        sealed class NoFace : BaseFace
        {
            public override DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton) => DialogResult.OK;
            public override draraLix.ApplicationFramework4.Face.StatusBar StatusBar => null;
            public override draraLix.ApplicationFramework4.Face.MenuBar MenuBar => null;
            public override Ribbon Ribbon => null;
            public override IToolBarManager ToolBarManager => null;
            public override IFaceMetrics Metrics => null;
            public override WindowCollection Windows => null;
            public override void Run() { }
            public override void Exit() { }
            public override object GetMessageBoxOwner() => null;
        }
    }

    /// <summary>Shortcuts for what the tests build over and over, through the public API only.</summary>
    static class Build
    {
        static int _unique;
        public static string Name(string prefix) => prefix + " " + System.Threading.Interlocked.Increment(ref _unique);

        public static ValueType Type(this ProtocolStorage storage, string name) => storage.ValueTypes.Single(t => t.Name == name);

        /// <summary>A saved template holding one value template of each kind given (value type name → field name).</summary>
        public static ProtocolTemplate Template(ProtocolStorage storage, bool completed, params string[] typeNames)
        {
            ProtocolTemplate template = storage.CreateNewProtocolTemplate(Name("Template"));
            foreach (string type in typeNames)
                template.ValueTemplates.Add(new ValueTemplate(storage.Type(type), type + " field"));
            template.IsCompleted = completed;
            template.Save();
            return template;
        }

        public static ValueTemplate Field(this ProtocolTemplate template, string name) => template.ValueTemplates.Cast<ValueTemplate>().Single(v => v.Name == name);

        public static Protocol Protocol(ProtocolTemplate template) =>
            new Protocol(template, Name("Protocol"), "annotation", new[] { "k1", "k2" }, "description", "22 °C");
    }
}
