using System.Linq;
using System.Windows.Forms;
using BioWes.DataLayer.Client;
using draraLix.ApplicationFramework4.Face.Dx;
using Xunit;

namespace BioWes.ProjectManager.Tests
{
    /// <summary>
    /// A transfer that runs: the test holds a write lock on the storage the transfer writes to, so
    /// the transfer waits until the test lets it go on.
    /// </summary>
    [Collection("ProjectManager")]
    public class TransferTests
    {
        const string Progress = "Replication in progress...";
        readonly Storages _db;
        public TransferTests(Storages db) { _db = db; }

        static string StartProtocolReplication(Program p)
        {
            string protocol;
            using (ProtocolStorage storage = p.OpenStorage())
                protocol = Data.Protocol(Data.Template(storage)).Name;
            p.Click("Protocols");
            p.WaitUntil(() => p.Window("Protocols") != null);
            p.Mark(p.Window("Protocols"), protocol);
            p.Click("Replicate protocol");
            JobTests.Transfer(p, Storages.AdminPassword);
            p.WaitUntil(() => p.ShownItems().Any(i => i.Caption == Progress));
            return protocol;
        }

        [Fact]
        public void ARunningReplicationRefusesASecondTransferAndItsWaitDialogCancelsIt()
        {
            using (var p = Program.StartLoggedOn())
            {
                string protocol;
                using (_db.Lock(Storages.Central))
                {
                    protocol = StartProtocolReplication(p);
                    p.Click("Replicate protocol");
                    Assert.Equal("Another replication or download is already in progress.", p.Message());

                    // Closing asks first; Cancel keeps the program and the transfer.
                    p.Later(() => p.Main.Close());
                    var question = p.Dialog(f => f.GetType().Name == "ExitingWhileReplicationDialog");
                    p.Press(question, "Cancel");
                    p.WaitUntil(() => !question.Visible);
                    Assert.True(p.Ui(() => p.Main.Visible));

                    p.Click(Progress);
                    var wait = p.Dialog(f => f.GetType().Name == "ReplicationWaitDialog");
                    p.Press(wait, "Cancel");
                    p.WaitUntil(() => !wait.Visible);
                }
                p.WaitUntil(() => !p.ShownItems().Any(i => i.Caption == Progress));
                Assert.Equal(0, _db.Count(Storages.Central, "SELECT COUNT(*) FROM RTM_PROTOCOL_HEADS WHERE PH_NAME = @p0", protocol));
                Assert.Equal(0, _db.Count(Storages.Local, "SELECT COUNT(*) FROM RTM_PROTOCOL_HEADS WHERE PH_NAME = @p0 AND ID_RTM_PROTOCOL_HEAD_SUPERIOR IS NOT NULL", protocol));
                Assert.False(p.Ui(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm")));
                p.Close();
            }
        }

        [Fact]
        public void ExitingWhileAReplicationRunsCancelsIt()
        {
            string protocol;
            using (var p = Program.StartLoggedOn())
            {
                using (_db.Lock(Storages.Central))
                {
                    protocol = StartProtocolReplication(p);
                    p.Later(() => p.Main.Close());
                    p.Press(p.Dialog(f => f.GetType().Name == "ExitingWhileReplicationDialog"), "Exit");
                    Assert.True(p.WaitForExit());
                    Assert.Null(p.Error);
                }
            }
            Program.Drain();
            Assert.Equal(0, _db.Count(Storages.Central, "SELECT COUNT(*) FROM RTM_PROTOCOL_HEADS WHERE PH_NAME = @p0", protocol));
        }

        [Fact]
        public void TheWaitDialogOfARunningDownloadClosesAndTheDownloadEnds()
        {
            using (var p = Program.StartLoggedOn())
            {
                string template;
                using (ProtocolStorage storage = p.OpenStorage())
                {
                    ProtocolTemplate t = Data.Template(storage);
                    template = t.Name;
                    storage.ReplicateProtocolTemplate(t, Data.Central());
                    t.Delete();
                }
                p.Click("Protocol templates");
                p.WaitUntil(() => p.Window("Protocol templates") != null);
                using (_db.Lock(Storages.Local))
                {
                    p.Click("Download template");
                    p.Logon(p.Dialog(f => f is LogonForm), Storages.Admin, Storages.AdminPassword);
                    var dialog = p.Dialog(f => f.Text == "Download template");
                    p.Mark(dialog, template);
                    p.Press(dialog, "OK");
                    p.WaitUntil(() => p.ShownItems().Any(i => i.Caption == Progress));
                    p.Click(Progress);
                    var wait = p.Dialog(f => f.GetType().Name == "ReplicationWaitDialog");
                    p.Press(wait, "Cancel");
                    p.WaitUntil(() => !wait.Visible);
                }
                // The copy was already being written: the download ends as it would have.
                Assert.Equal("The protocol template was downloaded.", p.Message());
                Assert.False(p.ShownItems().Any(i => i.Caption == Progress));
                p.Close();
            }
        }
    }
}
