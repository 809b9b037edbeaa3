using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using BioWes.DataLayer.Client;
using BioWes.ProjectManager.FileManagement;
using DevExpress.XtraEditors;
using draraLix.ApplicationFramework4.Face.Dx;
using Xunit;

namespace BioWes.ProjectManager.Tests
{
    /// <summary>The module's jobs, each run from the program's start as a user runs it.</summary>
    [Collection("ProjectManager")]
    public class JobTests
    {
        readonly Storages _db;
        public JobTests(Storages db) { _db = db; }

        [Fact]
        public void StartShowsTheRibbonAskForTheLogonAndLogoffClosesTheModulesWindows()
        {
            using (var p = Program.Start())
            {
                var logon = p.Dialog<LogonForm>();
                var view = new[] { "Protocols", "Protocol templates", "Template groups" };
                Assert.Equal(view, p.ShownItems().Select(i => i.Caption));
                Assert.All(p.ShownItems(), i => Assert.False(p.Ui(() => i.Enabled)));

                p.Logon(logon, Storages.Admin, Storages.AdminPassword);
                p.WaitUntil(() => p.Fw.UserManager.CurrentUser?.Identity.Name == Storages.Admin);
                Assert.All(p.ShownItems(), i => Assert.True(p.Ui(() => i.Enabled)));
                p.Click("Protocols");
                p.WaitUntil(() => p.Window("Protocols") != null);
                Assert.Equal(new[] { "Home", "Protocols" }, p.Pages());
                p.Page("Home");
                p.Click("Protocol templates");
                p.WaitUntil(() => p.Window("Protocol templates") != null);
                // An open list is brought forward, with its tab and its contextual page.
                p.Page("Home");
                p.Click("Protocols");
                p.WaitUntil(() => p.Ui(() => p.Main.ActiveMdiChild) == p.Window("Protocols"));
                p.Page("Home");
                p.Click("Protocol templates");
                p.WaitUntil(() => p.Ui(() => p.Main.ActiveMdiChild) == p.Window("Protocol templates"));
                Assert.Equal(new[] { "Home", "Protocol templates" }, p.Pages());

                p.ClickCommand("User.Logoff");
                p.WaitUntil(() => p.Fw.UserManager.CurrentUser == null);
                Assert.Empty(p.Ui(() => p.Main.MdiChildren.Where(f => f.Visible).ToArray()));
                p.Close();
            }
        }
    
        [Fact]
        public void TheListsShowTheStoragePickingARowTellsTheSubscribersAndRefreshReloads()
        {
            using (var p = Program.StartLoggedOn())
            {
                string template, protocol, group;
                using (ProtocolStorage storage = p.OpenStorage())
                {
                    ProtocolTemplate t = Data.Template(storage);
                    template = t.Name;
                    protocol = Data.Protocol(t).Name;
                    ProtocolTemplateGroup g = storage.CreateNewProtocolTemplateGroup(group = Data.Name("Group"));
                    g.Save();
                }
                var service = p.Service<IProtocolManagerService>();
                var picked = new List<string>();
                service.ProtocolSelected += (s, e) => picked.Add(e.Protocol.Name);
                service.ProtocolTemplateSelected += (s, e) => picked.Add(e.ProtocolTemplate.Name);
                service.ProtocolTemplateGroupSelected += (s, e) => picked.Add(e.ProtocolTemplateGroup.Name);

                p.Click("Protocols");
                p.WaitUntil(() => p.Window("Protocols") != null);
                var protocols = p.Window("Protocols");
                Assert.Contains(protocol, p.Names(protocols));
                p.Pick(protocols, protocol);
                p.Click("Edit protocol");
                p.WaitUntil(() => picked.Count == 2);
                Assert.Equal(protocol, p.Ui(() => service.SelectedProtocol.Name));

                p.Page("Home");
                p.Click("Protocol templates");
                p.WaitUntil(() => p.Window("Protocol templates") != null);
                p.Pick(p.Window("Protocol templates"), template);
                p.Page("Home");
                p.Click("Template groups");
                p.WaitUntil(() => p.Window("Template groups") != null);
                var groups = p.Window("Template groups");
                p.Mark(groups, group);
                p.Click("Edit group");
                p.WaitUntil(() => picked.Count == 4);
                Assert.Equal(new[] { protocol, protocol, template, group }, picked);

                string added;
                using (ProtocolStorage storage = p.OpenStorage())
                    added = Data.Template(storage).Name;
                Assert.DoesNotContain(added, p.Names(p.Window("Protocol templates")));
                p.Click("Refresh");
                p.WaitUntil(() => p.Names(p.Window("Protocol templates")).Contains(added));
                p.Close();
            }
        }
    
        /// <summary>Types the name into a dialog of the module.</summary>
        static void TypeName(Program p, Form dialog, string name) =>
            p.Ui(() => Program.Controls(dialog).OfType<TextEdit>().Single(t => t.Name == "nameTextEdit").Text = name);

        [Fact]
        public void NewGroupTemplateAndProtocolAreMadeAndToldToTheSubscribers()
        {
            using (var p = Program.StartLoggedOn())
            {
                string completed, source;
                using (ProtocolStorage storage = p.OpenStorage())
                {
                    ProtocolTemplate template = Data.Template(storage);
                    completed = template.Name;
                    source = Data.Protocol(template).Name;
                }
                var service = p.Service<IProtocolManagerService>();
                ProtocolTemplateGroup group = null;
                ProtocolTemplate template2 = null;
                Protocol protocol = null;
                service.ProtocolTemplateGroupCreated += (s, e) => group = e.ProtocolTemplateGroup;
                service.ProtocolTemplateCreated += (s, e) => template2 = e.ProtocolTemplate;
                service.ProtocolCreated += (s, e) => protocol = e.Protocol;

                p.Click("Template groups");
                p.WaitUntil(() => p.Window("Template groups") != null);
                p.Click("New group");
                var dialog = p.Dialog(f => f.Text == "New group");
                TypeName(p, dialog, "Cell cultures");
                p.Press(dialog, "OK");
                p.WaitUntil(() => group != null);
                Assert.Equal("Cell cultures", group.Name);

                p.Page("Home");
                p.Click("Protocol templates");
                p.WaitUntil(() => p.Window("Protocol templates") != null);
                p.Click("New template");
                dialog = p.Dialog(f => f.Text == "New template");
                string name = Data.Name("Growth");
                TypeName(p, dialog, name);
                p.Press(dialog, "OK");
                p.WaitUntil(() => template2 != null);
                Assert.Equal(name, template2.Name);
                Assert.Equal(1, _db.Count(Storages.Local, "SELECT COUNT(*) FROM DEF_PROTOCOL_HEADS WHERE PH_NAME = @p0", name));

                p.Page("Home");
                p.Click("Protocols");
                p.WaitUntil(() => p.Window("Protocols") != null);
                p.Click("New protocol");
                dialog = p.Dialog(f => f.Text == "New protocol");
                Assert.Contains(completed, p.Names(dialog));
                Assert.DoesNotContain(name, p.Names(dialog));
                TypeName(p, dialog, "Run 1");
                p.Mark(dialog, completed);
                p.Ui(() =>
                {
                    var sources = Program.Controls(dialog).OfType<CheckedListBox>().Single();
                    sources.SetItemChecked(sources.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf(source), true);
                });
                p.Press(dialog, "OK");
                p.WaitUntil(() => protocol != null);
                Assert.Equal("Run 1", protocol.Name);
                Assert.Equal(completed, protocol.ProtocolTemplate.Name);
                Assert.Equal(new[] { source }, protocol.SourceProtocols.Cast<Protocol>().Select(s => s.Name));
                p.Close();
            }
        }
    
        /// <summary>Answers the replication options, then the central logon.</summary>
        internal static void Transfer(Program p, string password, bool makePublic = false)
        {
            var details = p.Dialog(f => f.GetType().Name == "ReplicationDetailsDialog");
            if (makePublic) p.Ui(() => Program.Controls(details).OfType<CheckEdit>().Single(c => c.Name == "makePublicCheckEdit").Checked = true);
            p.Press(details, "OK");
            var logon = p.Dialog(f => f is draraLix.ApplicationFramework4.Face.Dx.LogonForm);
            p.Logon(logon, Storages.Admin, password);
        }

        [Fact]
        public void TemplatesAndProtocolsAreReplicatedToTheCentralStorage()
        {
            using (var p = Program.StartLoggedOn())
            {
                string template, protocol, itsTemplate;
                using (ProtocolStorage storage = p.OpenStorage())
                {
                    template = Data.Template(storage).Name;
                    ProtocolTemplate t = Data.Template(storage);
                    itsTemplate = t.Name;
                    protocol = Data.Protocol(t).Name;
                }

                p.Click("Protocol templates");
                p.WaitUntil(() => p.Window("Protocol templates") != null);
                p.Mark(p.Window("Protocol templates"), template);
                p.Click("Replicate template");
                Transfer(p, Storages.AdminPassword, makePublic: true);
                Assert.Equal("The protocol template was replicated.", p.Message());
                Assert.Equal(1, _db.Count(Storages.Central, "SELECT COUNT(*) FROM DEF_PROTOCOL_HEADS WHERE PH_NAME = @p0 AND PH_PUBLIC = 1", template));

                p.Page("Home");
                p.Click("Protocols");
                p.WaitUntil(() => p.Window("Protocols") != null);
                p.Mark(p.Window("Protocols"), protocol);
                p.Click("Replicate protocol");
                Transfer(p, "wrong");
                Assert.Equal("-", p.Message());
                Assert.Equal(0, _db.Count(Storages.Central, "SELECT COUNT(*) FROM RTM_PROTOCOL_HEADS WHERE PH_NAME = @p0", protocol));
                p.Click("Replicate protocol");
                Transfer(p, Storages.AdminPassword);
                Assert.Equal("The protocol was replicated.", p.Message());
                Assert.Equal(1, _db.Count(Storages.Central, "SELECT COUNT(*) FROM RTM_PROTOCOL_HEADS WHERE PH_NAME = @p0", protocol));
                Assert.Equal(1, _db.Count(Storages.Central, "SELECT COUNT(*) FROM DEF_PROTOCOL_HEADS WHERE PH_NAME = @p0", itsTemplate));
                p.Close();
            }
        }
    
        [Fact]
        public void ATemplateAndAProtocolAreDownloadedFromTheCentralStorage()
        {
            using (var p = Program.StartLoggedOn())
            {
                string template, protocol, itsTemplate;
                using (ProtocolStorage storage = p.OpenStorage())
                {
                    // Replicated, then deleted here: they are in the central storage only.
                    ProtocolTemplate t = Data.Template(storage);
                    template = t.Name;
                    storage.ReplicateProtocolTemplate(t, Data.Central(isPublic: true));
                    t.Delete();
                    ProtocolTemplate t2 = Data.Template(storage);
                    itsTemplate = t2.Name;
                    Protocol p2 = Data.Protocol(t2);
                    protocol = p2.Name;
                    storage.ReplicateProtocol(p2, Data.Central(), true);
                    p2.Delete();
                    t2.Delete();
                }

                p.Click("Protocol templates");
                p.WaitUntil(() => p.Window("Protocol templates") != null);
                p.Click("Download template");
                p.Logon(p.Dialog(f => f is draraLix.ApplicationFramework4.Face.Dx.LogonForm), Storages.Admin, Storages.AdminPassword);
                var dialog = p.Dialog(f => f.Text == "Download template");
                Assert.Contains(template, p.Names(dialog));
                p.Mark(dialog, template);
                p.Press(dialog, "OK");
                Assert.Equal("The protocol template was downloaded.", p.Message());
                Assert.Contains(template, p.Names(p.Window("Protocol templates")));

                p.Page("Home");
                p.Click("Protocols");
                p.WaitUntil(() => p.Window("Protocols") != null);
                p.Click("Download protocol");
                p.Logon(p.Dialog(f => f is draraLix.ApplicationFramework4.Face.Dx.LogonForm), Storages.Admin, Storages.AdminPassword);
                dialog = p.Dialog(f => f.Text == "Download protocol");
                p.Mark(dialog, protocol);
                p.Press(dialog, "OK");
                Assert.Equal("The protocol was downloaded.", p.Message());
                Assert.Contains(protocol, p.Names(p.Window("Protocols")));
                Assert.Equal(_db.Count(Storages.Central, "SELECT ID_RTM_PROTOCOL_HEAD FROM RTM_PROTOCOL_HEADS WHERE PH_NAME = @p0", protocol),
                    _db.Count(Storages.Local, "SELECT ID_RTM_PROTOCOL_HEAD_SUPERIOR FROM RTM_PROTOCOL_HEADS WHERE PH_NAME = @p0", protocol));
                // With its template, and the value recorded on the template's field.
                Assert.Equal(1, _db.Count(Storages.Local, "SELECT COUNT(*) FROM RTM_PROTOCOL_VALUES v JOIN RTM_PROTOCOL_HEADS h ON h.ID_RTM_PROTOCOL_HEAD = v.ID_RTM_PROTOCOL_HEAD " +
                    "JOIN DEF_PROTOCOL_HEADS t ON t.ID_DEF_PROTOCOL_HEAD = h.ID_DEF_PROTOCOL_HEAD WHERE h.PH_NAME = @p0 AND t.PH_NAME = @p1 AND v.PV_NUMERIC = 2.5", protocol, itsTemplate));
                p.Close();
            }
        }
    
        [Fact]
        public void TheFileServicesManageChooseAndSelectFilesAndTheDataManagerListsTheStorage()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pm-files-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "sub", "deeper"));
            System.IO.File.WriteAllText(Path.Combine(dir, "a.txt"), "alpha");
            System.IO.File.WriteAllText(Path.Combine(dir, "sub", "b.txt"), "beta");
            System.IO.File.WriteAllText(Path.Combine(dir, "sub", "deeper", "c.txt"), "gamma");
            using (var p = Program.StartLoggedOn())
            {
                var service = p.Service<IFileService>();
                IFileManager manager = service.CreateFileManager();
                manager.AssignFiles(new DataLayer.Client.File[0]);
                DialogResult result = DialogResult.None;
                p.Later(() => result = manager.ShowDialog());
                var dialog = p.Dialog(f => f is FileManagerDialog);
                System.Action<string> press = name => p.Later(() => Program.Controls(dialog).OfType<SimpleButton>().Single(b => b.Name == name).PerformClick());

                press("simpleAddButton");
                p.ChoosePath(Path.Combine(dir, "a.txt"));
                press("multiAddButton");
                p.ChoosePath(Path.Combine(dir, "sub"));
                Assert.Equal(new[] { "sub", "deeper", "c.txt", "b.txt", "a.txt" }, p.NodeTexts(dialog).Except(new[] { "" }));
                p.SelectNode(dialog, "a.txt");
                press("removeButton");
                p.WaitUntil(() => !p.NodeTexts(dialog).Contains("a.txt"));
                string saved = Path.Combine(dir, "saved");
                Directory.CreateDirectory(saved);
                press("saveButton");
                p.ChoosePath(saved);
                Assert.Equal("gamma", System.IO.File.ReadAllText(Path.Combine(saved, "sub", "deeper", "c.txt")));
                p.Press(dialog, "OK");
                p.WaitUntil(() => result == DialogResult.OK);
                Assert.Equal(new[] { "sub/b.txt", "sub/deeper/c.txt" }, manager.Files.Select(f => f.Path.Replace('\\', '/')).OrderBy(n => n));

                IFileChooser chooser = service.CreateFileChooser();
                chooser.AssignFiles(manager.Files);
                p.Later(() => result = chooser.ShowDialog());
                var chooserDialog = p.Dialog(f => f is FileChooserDialog);
                p.SelectNode(chooserDialog, "c.txt");
                p.Press(chooserDialog, "OK");
                p.WaitUntil(() => !chooserDialog.Visible);
                Assert.Equal("c.txt", chooser.SelectedFile.Name);

                IFileSelector selector = service.CreateFileSelector();
                p.Later(() => result = selector.ShowDialog());
                p.ChoosePath(Path.Combine(dir, "a.txt"));
                p.WaitUntil(() => selector.SelectedFile != null);
                Assert.Equal("alpha", System.Text.Encoding.UTF8.GetString(selector.SelectedFile.Data));

                var data = p.Service<IDataManager>();
                Assert.Equal(_db.Count(Storages.Local, "SELECT COUNT(*) FROM RTM_EXPERIMENT_PHASES"), p.Ui(() => data.GetAllExperimentPhases().Count()));
                Assert.NotEmpty(p.Ui(() => data.GetAllValueTypes()));
                p.Close();
            }
            Directory.Delete(dir, true);
        }
    }
}
