using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using BioWes.DataLayer.Client;
using Xunit;
using File = BioWes.DataLayer.Client.File;

namespace BioWes.DataLayer.Tests
{
    /// <summary>Replication to the central storage, and download from it.</summary>
    [Collection("BioWes")]
    public class ReplicationTests
    {
        const string Local = BioWesStorages.Local, Central = BioWesStorages.Central;
        readonly BioWesStorages _db;
        public ReplicationTests(BioWesStorages db) { _db = db; }

        /// <summary>The module runs these calls in a BackgroundWorker's DoWork.</summary>
        static readonly BackgroundWorker Worker = new BackgroundWorker();

        static List<ProtocolTemplate> Offered(ProtocolStorage storage)
        {
            var work = new DoWorkEventArgs(null);
            storage.GetUpperProtocolTemplatesAsync(BioWesStorages.CentralLogon(), Worker, work);
            return (List<ProtocolTemplate>)work.Result;
        }

        int CentralHeads(string table, string name) => _db.Count(Central, "SELECT COUNT(*) FROM " + table + " WHERE PH_NAME = @p0", name);

        [Fact]
        public void TemplatesAndProtocolsAreReplicatedToTheCentralStorage()
        {
            byte[] layout = Encoding.UTF8.GetBytes("<xs:schema/>"), raw = Encoding.UTF8.GetBytes("7;8;9");
            using (ProtocolStorage storage = _db.Open())
            {
                // A template on its own.
                ProtocolTemplate template = storage.CreateNewProtocolTemplate(Build.Name("Template"));
                template.ValueTemplates.Add(new ValueTemplate(storage.Type("Numeric"), "Count"));
                template.AddFile(new File(layout, "layout.xsd"), storage.FileCategories.Single(c => c.Name == "XML layout"));
                template.IsCompleted = true;
                template.Save();
                Assert.True(storage.CanReplicateProtocolTemplate(template));
                storage.ReplicateProtocolTemplateAsync(template, BioWesStorages.CentralLogon(), Worker, new DoWorkEventArgs(null));
                Assert.True(template.IsReplicated);
                int centralId = _db.Count(Central, "SELECT ID_DEF_PROTOCOL_HEAD FROM DEF_PROTOCOL_HEADS WHERE PH_NAME = @p0", template.Name);
                Assert.Equal(centralId, _db.Count(Local, "SELECT ID_DEF_PROTOCOL_HEAD_SUPERIOR FROM DEF_PROTOCOL_HEADS WHERE PH_NAME = @p0", template.Name));
                Assert.Equal(1, _db.Count(Central, "SELECT COUNT(*) FROM DEF_PROTOCOL_VALUES WHERE ID_DEF_PROTOCOL_HEAD = @p0 AND PV_NAME = 'Count'", centralId));
                int centralFile = _db.Count(Central, "SELECT ID_FILE FROM DEF_PROTOCOL_HEAD_FILES WHERE ID_DEF_PROTOCOL_HEAD = @p0", centralId);
                Assert.Equal(layout, _db.Scalar(BioWesStorages.CentralFiles, "SELECT FS_DATA FROM DAT_FILES_STORAGE WHERE ID_FILE_STORAGE = @p0", centralFile));

                // A protocol whose template is not replicated yet, with its files.
                ProtocolTemplate second = Build.Template(storage, true, "Numeric", "SmallString");
                Protocol protocol = Build.Protocol(second);
                protocol.ExperimentPhase = storage.ExperimentPhases.Single(p => p.Name == "Evaluation");
                protocol.ExperimentState = "done";
                protocol.Values.Add(new Value(second.Field("Numeric field"), 3.25));
                protocol.Values.Add(new Value(second.Field("SmallString field"), "text"));
                protocol.AdditionalInfos.Add(new AdditionalInfo { Category = storage.AdditionalInfoCategories.First(), Text = "note" });
                protocol.AddDataFile(new File(raw, "raw.txt"));
                protocol.Save();
                storage.ReplicateProtocolAsync(protocol, BioWesStorages.CentralLogon(), true, Worker, new DoWorkEventArgs(null));
                Assert.True(second.IsReplicated);
                Assert.Equal(1, CentralHeads("DEF_PROTOCOL_HEADS", second.Name));
                int centralProtocol = _db.Count(Central, "SELECT ID_RTM_PROTOCOL_HEAD FROM RTM_PROTOCOL_HEADS WHERE PH_NAME = @p0", protocol.Name);
                Assert.Equal(centralProtocol, _db.Count(Local, "SELECT ID_RTM_PROTOCOL_HEAD_SUPERIOR FROM RTM_PROTOCOL_HEADS WHERE PH_NAME = @p0", protocol.Name));
                Assert.Equal("done", _db.Scalar(Central, "SELECT PH_EXPERIMENT_STATE FROM RTM_PROTOCOL_HEADS WHERE ID_RTM_PROTOCOL_HEAD = @p0", centralProtocol));
                // Its values point at the central template's value templates, the head at the central template.
                Assert.Equal(2, _db.Count(Central, "SELECT COUNT(*) FROM RTM_PROTOCOL_VALUES v JOIN DEF_PROTOCOL_VALUES d ON d.ID_DEF_PROTOCOL_VALUE = v.ID_DEF_PROTOCOL_VALUE " +
                    "JOIN RTM_PROTOCOL_HEADS h ON h.ID_RTM_PROTOCOL_HEAD = v.ID_RTM_PROTOCOL_HEAD AND h.ID_DEF_PROTOCOL_HEAD = d.ID_DEF_PROTOCOL_HEAD " +
                    "JOIN DEF_PROTOCOL_HEADS t ON t.ID_DEF_PROTOCOL_HEAD = d.ID_DEF_PROTOCOL_HEAD WHERE h.ID_RTM_PROTOCOL_HEAD = @p0 AND t.PH_NAME = @p1", centralProtocol, second.Name));
                Assert.Equal(1, _db.Count(Central, "SELECT COUNT(*) FROM RTM_PROTOCOL_ADDITIONAL_INFOS WHERE ID_RTM_PROTOCOL_HEAD = @p0", centralProtocol));
                int centralData = _db.Count(Central, "SELECT ID_FILE FROM RTM_PROTOCOL_HEAD_FILES WHERE ID_RTM_PROTOCOL_HEAD = @p0", centralProtocol);
                Assert.Equal(raw, _db.Scalar(BioWesStorages.CentralFiles, "SELECT FS_DATA FROM DAT_FILES_STORAGE WHERE ID_FILE_STORAGE = @p0", centralData));

                // A second protocol of the now replicated template, without its files.
                Protocol light = Build.Protocol(second);
                light.AddDataFile(new File(raw, "raw.txt"));
                light.Save();
                storage.ReplicateProtocolAsync(light, BioWesStorages.CentralLogon(), false, Worker, new DoWorkEventArgs(null));
                Assert.Equal(1, CentralHeads("DEF_PROTOCOL_HEADS", second.Name));
                int centralLight = _db.Count(Central, "SELECT ID_RTM_PROTOCOL_HEAD FROM RTM_PROTOCOL_HEADS WHERE PH_NAME = @p0", light.Name);
                Assert.Equal(0, _db.Count(Central, "SELECT COUNT(*) FROM RTM_PROTOCOL_HEAD_FILES WHERE ID_RTM_PROTOCOL_HEAD = @p0", centralLight));

                // Work goes on locally on what was replicated.
                protocol.Description = "after replication";
                protocol.Save();
                second.Description = "after replication";
                second.Save();
                Assert.False(light.IsModified);
            }
        }

        [Fact]
        public void CentralTemplatesAreListedAndDownloaded()
        {
            string name;
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = Build.Template(storage, true, "Numeric", "LargeString");
                name = template.Name;
                storage.ReplicateProtocolTemplateAsync(template, BioWesStorages.CentralLogon(isPublic: true), Worker, new DoWorkEventArgs(null));
                // Present locally: not offered.
                Assert.DoesNotContain(Offered(storage), t => t.Name == name);
                template.Delete();
            }
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate offered = Offered(storage).Single(t => t.Name == name);
                storage.DownloadProtocolTemplateAsync(offered, Worker, new DoWorkEventArgs(null));
                Assert.DoesNotContain(Offered(storage), t => t.Name == name);
            }
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate downloaded = storage.ProtocolTemplates.Single(t => t.Name == name);
                Assert.True(downloaded.IsCompleted);
                Assert.Equal(new[] { "Numeric field", "LargeString field" }, downloaded.ValueTemplates.Cast<ValueTemplate>().Select(v => v.Name));
                Assert.Equal(_db.Count(Central, "SELECT ID_DEF_PROTOCOL_HEAD FROM DEF_PROTOCOL_HEADS WHERE PH_NAME = @p0", name),
                    _db.Count(Local, "SELECT ID_DEF_PROTOCOL_HEAD_SUPERIOR FROM DEF_PROTOCOL_HEADS WHERE PH_NAME = @p0", name));
                // A protocol can be recorded on the downloaded template.
                Protocol protocol = Build.Protocol(downloaded);
                protocol.Values.Add(new Value(downloaded.Field("Numeric field"), 1.0));
                protocol.Save();
            }
        }
    
        [Fact]
        public void AnotherUsersPrivateTemplateIsOfferedOnlyWithTheDownloadLevel()
        {
            string name;
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = Build.Template(storage, true, "Numeric");
                name = template.Name;
                storage.ReplicateProtocolTemplate(template, BioWesStorages.CentralLogon(BioWesStorages.BobPassword, user: BioWesStorages.Bob));
                template.Delete();
            }
            using (ProtocolStorage storage = _db.Open())
                Assert.DoesNotContain(Offered(storage), t => t.Name == name);
            _db.Scalar(Central, "INSERT INTO SYS_ACCESS_PERMISSIONS (ID_OBJECT, ID_SUBJECT, AP_OBJECT_TYPE, AP_SUBJECT_TYPE, AP_ACCESS_LEVEL) " +
                "SELECT ID_DEF_PROTOCOL_HEAD, (SELECT ID_USER FROM SYS_USERS WHERE U_EMAIL = @p0), 'D', 'U', @p1 FROM DEF_PROTOCOL_HEADS WHERE PH_NAME = @p2", BioWesStorages.Admin, 5, name);
            using (ProtocolStorage storage = _db.Open())
                Assert.DoesNotContain(Offered(storage), t => t.Name == name);
            _db.Scalar(Central, "UPDATE SYS_ACCESS_PERMISSIONS SET AP_ACCESS_LEVEL = 6 WHERE AP_ACCESS_LEVEL = 5 AND AP_OBJECT_TYPE = 'D'");
            using (ProtocolStorage storage = _db.Open())
            {
                storage.DownloadProtocolTemplateAsync(Offered(storage).Single(t => t.Name == name), Worker, new DoWorkEventArgs(null));
                Assert.Equal(1, _db.Count(Local, "SELECT COUNT(*) FROM DEF_PROTOCOL_HEADS WHERE PH_NAME = @p0", name));
            }
        }
    }
}
