using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using BioWes.DataLayer.Client;
using BioWes.DataLayer.Client.Authentication;
using BioWes.ProjectManager.FileManagement;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Face.Dx;
using draraLix.Data.Common;
using Xunit;
using File = BioWes.DataLayer.Client.File;

namespace BioWes.ProjectManager.Tests
{
    /// <summary>The rules and error paths the module's jobs rest on.</summary>
    [Collection("ProjectManager")]
    public class RuleTests
    {
        readonly Storages _db;
        public RuleTests(Storages db) { _db = db; }

        [Fact]
        public void AnUnknownOrUnreachableStorageIsReportedAndTheProgramCarriesOn()
        {
            // The database list is the configuration's, shared by every start: it is put back after each.
            IDictionary<string, DatabaseSetup> list = null;
            DatabaseSetup local = null;
            var starts = new (Action<AppFramework> setUp, string message, Action restore)[]
            {
                (fw => { list = fw.DatabaseList; local = list["LocalBioWes"]; list.Remove("LocalBioWes"); },
                    "Could not establish connection to database LocalBioWes.", () => list.Add("LocalBioWes", local)),
                (fw => local.ConnectionString["Data Source"] = "127.0.0.1,1",
                    "Could not establish connection to database LocalBioWes, BIOWES_LOCAL.", () => local.ConnectionString["Data Source"] = _db.Server.DataSource),
            };
            foreach (var start in starts)
            {
                try
                {
                    using (var p = Program.Start(start.setUp))
                    {
                        Assert.Equal(start.message, p.Message());
                        p.Press(p.Dialog<LogonForm>(), "Cancel");
                        Assert.Equal(new[] { "Protocols", "Protocol templates", "Template groups" }, p.ShownItems().Select(i => i.Caption));
                        p.Close();
                    }
                }
                finally
                {
                    start.restore();
                }
            }
        }

        /// <summary>Opens databases in a domain whose base is the program's folder, as the program's draraLix does.</summary>
        public class ProgramFolderProbe : MarshalByRefObject
        {
            public string[] Factories(string sqliteFile)
            {
                var sqlite = new DatabaseSetup("Local", DatabaseType.SQLite);
                sqlite["Data Source"] = sqliteFile;
                sqlite.ExecuteNonQuery("CREATE TABLE SAMPLES (ID integer)");
                return new[] { sqlite.Factory.GetType().FullName, new DatabaseSetup("Lab", DatabaseType.MySql).Factory.GetType().FullName };
            }
        }

        [Fact]
        public void TheDatabaseProvidersThatTheProgramLoadsByNameLieBesideIt()
        {
            string folder = Path.Combine(_db.Server.RepositoryRoot, "start", "bin", "Debug");
            AppDomain program = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = folder });
            string file = Path.GetTempFileName();
            try
            {
                var probe = (ProgramFolderProbe)program.CreateInstanceFromAndUnwrap(typeof(ProgramFolderProbe).Assembly.Location, typeof(ProgramFolderProbe).FullName);
                Assert.Equal(new[] { "System.Data.SQLite.SQLiteFactory", "MySqlConnector.MySqlConnectorFactory" }, probe.Factories(file));
            }
            finally
            {
                AppDomain.Unload(program);
                System.IO.File.Delete(file);
            }
        }

        [Fact]
        public void AnIncompleteOrAlreadyReplicatedTemplateIsNotReplicated()
        {
            using (var p = Program.StartLoggedOn())
            {
                string incomplete, replicated;
                using (ProtocolStorage storage = p.OpenStorage())
                {
                    ProtocolTemplate draft = storage.CreateNewProtocolTemplate(incomplete = Data.Name("Draft"));
                    draft.Save();
                    ProtocolTemplate done = Data.Template(storage);
                    replicated = done.Name;
                    storage.ReplicateProtocolTemplate(done, Data.Central());
                }
                p.Click("Protocol templates");
                p.WaitUntil(() => p.Window("Protocol templates") != null);
                p.Mark(p.Window("Protocol templates"), incomplete);
                p.Click("Replicate template");
                Assert.Equal("Cannot replicate an incomplete protocol template. Complete the template first.", p.Message());
                p.Mark(p.Window("Protocol templates"), replicated);
                p.Click("Replicate template");
                Assert.Equal("The protocol template has already been replicated.", p.Message());
                Assert.Equal(0, _db.Count(Storages.Central, "SELECT COUNT(*) FROM DEF_PROTOCOL_HEADS WHERE PH_NAME = @p0", incomplete));
                p.Close();
            }
        }

        [Fact]
        public void AnotherUserWorksOnTheirOwnListsAndNewProtocolNeedsACompletedTemplate()
        {
            using (var p = Program.StartLoggedOn())
            {
                string admins;
                using (ProtocolStorage storage = p.OpenStorage())
                    admins = Data.Template(storage).Name;
                p.Click("Protocol templates");
                p.WaitUntil(() => p.Window("Protocol templates") != null);
                Assert.Contains(admins, p.Names(p.Window("Protocol templates")));

                p.ClickCommand("User.Logoff");
                p.WaitUntil(() => p.Fw.UserManager.CurrentUser == null);
                p.ClickCommand("User.Logon");
                p.Logon(p.Dialog<LogonForm>(), Storages.Eve, Storages.EvePassword);
                p.WaitUntil(() => p.Fw.UserManager.CurrentUser != null);
                p.Page("Home");
                p.Click("Protocol templates");
                p.WaitUntil(() => p.Window("Protocol templates") != null);
                Assert.DoesNotContain(admins, p.Names(p.Window("Protocol templates")));
                p.Page("Home");
                p.Click("Protocols");
                p.WaitUntil(() => p.Window("Protocols") != null);
                p.Click("New protocol");
                Assert.Equal("There is no completed protocol template to create a protocol from.", p.Message());
                p.Close();
            }
        }

        static List<string> Offered(ProtocolStorage storage)
        {
            var work = new DoWorkEventArgs(null);
            storage.GetUpperProtocolsAsync(Data.Central(), new BackgroundWorker(), work);
            return ((List<Protocol>)work.Result).Select(p => p.Name).ToList();
        }

        void Grant(string table, string idColumn, char type, string name, int level) =>
            _db.Scalar(Storages.Central, "INSERT INTO SYS_ACCESS_PERMISSIONS (ID_OBJECT, ID_SUBJECT, AP_OBJECT_TYPE, AP_SUBJECT_TYPE, AP_ACCESS_LEVEL) " +
                "SELECT " + idColumn + ", (SELECT ID_USER FROM SYS_USERS WHERE U_EMAIL = @p0), @p1, 'U', @p2 FROM " + table + " WHERE PH_NAME = @p3", Storages.Admin, type.ToString(), level, name);

        [Fact]
        public void OnlyCentralProtocolsTheUserMayCopyWithTheirTemplateAndNotHereYetAreOffered()
        {
            using (var p = Program.StartLoggedOn())
            using (ProtocolStorage storage = p.OpenStorage())
            {
                // Replicated from here: it is here already.
                Protocol mine = Data.Protocol(Data.Template(storage));
                storage.ReplicateProtocol(mine, Data.Central(), true);
                // Replicated by another user of the central storage, then deleted here.
                ProtocolTemplate template = Data.Template(storage);
                Protocol hers = Data.Protocol(template);
                storage.ReplicateProtocol(hers, new ReplicationInfo { Credentials = new NetworkCredential(Storages.Eve, Storages.EvePassword) }, true);
                string herName = hers.Name, herTemplate = template.Name;
                hers.Delete();
                template.Delete();

                Assert.DoesNotContain(mine.Name, Offered(storage));
                Assert.DoesNotContain(herName, Offered(storage));
                Grant("RTM_PROTOCOL_HEADS", "ID_RTM_PROTOCOL_HEAD", 'P', herName, 8);
                // Its template is hers alone.
                Assert.DoesNotContain(herName, Offered(storage));
                Grant("DEF_PROTOCOL_HEADS", "ID_DEF_PROTOCOL_HEAD", 'D', herTemplate, 6);
                Assert.Contains(herName, Offered(storage));
                p.Close();
            }
        }

        [Fact]
        public void ADownloadedProtocolJoinsItsTemplateWhenTheTemplateIsHereAndIsNotOfferedAgain()
        {
            using (var p = Program.StartLoggedOn())
            using (ProtocolStorage storage = p.OpenStorage())
            {
                ProtocolTemplate template = Data.Template(storage);
                Protocol protocol = Data.Protocol(template);
                storage.ReplicateProtocol(protocol, Data.Central(), true);
                string name = protocol.Name;
                protocol.Delete();

                var work = new DoWorkEventArgs(null);
                storage.GetUpperProtocolsAsync(Data.Central(), new BackgroundWorker(), work);
                storage.DownloadProtocolAsync(((List<Protocol>)work.Result).Single(x => x.Name == name), new BackgroundWorker(), new DoWorkEventArgs(null));
                Assert.Equal(1, _db.Count(Storages.Local, "SELECT COUNT(*) FROM DEF_PROTOCOL_HEADS WHERE PH_NAME = @p0", template.Name));
                Assert.Equal(1, _db.Count(Storages.Local, "SELECT COUNT(*) FROM RTM_PROTOCOL_HEADS h JOIN DEF_PROTOCOL_HEADS t ON t.ID_DEF_PROTOCOL_HEAD = h.ID_DEF_PROTOCOL_HEAD " +
                    "WHERE h.PH_NAME = @p0 AND t.PH_NAME = @p1", name, template.Name));
                Assert.DoesNotContain(name, Offered(storage));
                p.Close();
            }
        }

        [Fact]
        public void TheFileManagerSavesOnlyInsideTheChosenFolderAndCancelKeepsTheFiles()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pm-rules-" + Guid.NewGuid().ToString("N"));
            string saved = Path.Combine(dir, "saved");
            Directory.CreateDirectory(saved);
            using (var p = Program.StartLoggedOn())
            {
                var service = p.Service<IFileService>();
                IFileManager manager = service.CreateFileManager();
                manager.AssignFiles(new[] { new File(Encoding.UTF8.GetBytes("out"), "../escape.txt"), new File(Encoding.UTF8.GetBytes("in"), "data/in.txt") });
                DialogResult result = DialogResult.None;
                p.Later(() => result = manager.ShowDialog());
                var dialog = p.Dialog(f => f is FileManagerDialog);
                Action<string> press = name => p.Later(() => Program.Controls(dialog).OfType<DevExpress.XtraEditors.SimpleButton>().Single(b => b.Name == name).PerformClick());
                press("saveButton");
                p.ChoosePath(saved);
                Assert.Equal("in", System.IO.File.ReadAllText(Path.Combine(saved, "data", "in.txt")));
                Assert.False(System.IO.File.Exists(Path.Combine(dir, "escape.txt")));
                p.SelectNode(dialog, "in.txt");
                press("removeButton");
                p.WaitUntil(() => !p.NodeTexts(dialog).Contains("in.txt"));
                p.Press(dialog, "Storno");
                p.WaitUntil(() => result == DialogResult.Cancel);
                Assert.Equal(2, manager.Files.Count);

                IFileChooser chooser = service.CreateFileChooser();
                chooser.AssignFiles(manager.Files);
                p.Later(() => result = chooser.ShowDialog());
                var chooserDialog = p.Dialog(f => f is FileChooserDialog);
                p.SelectNode(chooserDialog, "in.txt");
                p.Press(chooserDialog, "Storno");
                p.WaitUntil(() => !chooserDialog.Visible);
                Assert.Null(chooser.SelectedFile);
                p.Close();
            }
            Directory.Delete(dir, true);
        }
    }
}
