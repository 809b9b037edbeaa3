using System;
using System.Linq;
using System.Text;
using BioWes.DataLayer.Client;
using BioWes.DataLayer.Client.Connection;
using Xunit;
using File = BioWes.DataLayer.Client.File;

namespace BioWes.DataLayer.Tests
{
    /// <summary>The rules the jobs rest on: completion, multiplicity, lengths, concurrent saves, deletion, replication errors.</summary>
    [Collection("BioWes")]
    public class RuleTests
    {
        readonly BioWesStorages _db;
        public RuleTests(BioWesStorages db) { _db = db; }

        [Fact]
        public void ProtocolsNeedASavedCompletedTemplate()
        {
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate draft = Build.Template(storage, false, "Numeric");
                Assert.Equal("Protocol cannot be derived from incomplete template.", Assert.Throws<DataLayerException>(() => Build.Protocol(draft)).Message);
                draft.IsCompleted = true;
                Assert.Equal("Cannot set unsaved template as protocol template. Save template first.", Assert.Throws<DataLayerException>(() => Build.Protocol(draft)).Message);
                draft.Save();
                Assert.NotNull(Build.Protocol(draft));
                Assert.Throws<DataLayerException>(() => draft.IsCompleted = false);
                // Before its first save a template may still be taken back.
                ProtocolTemplate fresh = storage.CreateNewProtocolTemplate(Build.Name("Template"));
                fresh.IsCompleted = true;
                fresh.IsCompleted = false;
            }
        }

        [Fact]
        public void MultiplicityAndLengthRulesAreKept()
        {
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = storage.CreateNewProtocolTemplate(Build.Name("Template"));
                var count = new ValueTemplate(storage.Type("Numeric"), "Count");
                var min = Assert.Throws<DecimalMinValueReachedException>(() => count.MultiplicityMax = 0);
                Assert.Equal("Property 'BioWes.DataLayer.Client.ValueTemplate' change cannot be performed because minimal decimal value was breached.", min.Message);
                var link = new ValueTemplate(storage.Type("ProtocolLink"), "Link");
                Assert.Equal("Protocol link value type must have multiplicity maximum set to 1.", Assert.Throws<DataLayerException>(() => link.MultiplicityMax = 2).Message);
                var pair = new ValueTemplate(storage.Type("Numeric"), "Pair");
                pair.MultiplicityMin = 3;
                pair.MultiplicityMax = 2;
                template.ValueTemplates.Add(count);
                template.ValueTemplates.Add(link);
                template.ValueTemplates.Add(pair);
                Assert.Throws<DuplicateValueTemplateKeyException>(() => template.ValueTemplates.Add(new ValueTemplate(storage.Type("Numeric"), "Count")));
                pair.Name = "Pairs";
                Assert.Throws<DuplicateValueTemplateKeyException>(() => pair.Name = "Count");
                pair.Name = "Pair";
                Assert.Contains("multiplicity maximum is lesser than multiplicity minimum", Assert.Throws<DataLayerException>(() => template.Save()).InnerException.Message);
                pair.MultiplicityMax = 4;
                template.IsCompleted = true;
                template.Save();

                var tooLong = Assert.Throws<StringLengthExceededException>(() => template.Name = new string('n', 129));
                Assert.Equal("Property 'BioWes.DataLayer.Client.ProtocolTemplate' value is greater then Name characters.", tooLong.Message);

                Protocol protocol = Build.Protocol(template);
                Assert.Equal("Value contains more entries than specified by template multiplicity maximum.",
                    Assert.Throws<DataLayerException>(() => new Value(count, new[] { 1.0, 2.0 })).Message);
                var pairs = new Value(pair, new[] { 1.0, 2.0, 3.0, 4.0 });
                Assert.Throws<DataLayerException>(() => pairs.Data.Add(5.0));
                protocol.Values.Add(pairs);
                Assert.Throws<DataLayerException>(() => new Value(link).Data.Add(Build.Protocol(template)));
                ProtocolTemplate texts = Build.Template(storage, true, "SmallString");
                Assert.Throws<DataLayerException>(() => new Value(texts.Field("SmallString field"), new string('s', 2001)));
                protocol.Save();
            }
        }

        [Fact]
        public void ASaveOverAnotherUsersChangeIsRefused()
        {
            string name;
            using (ProtocolStorage storage = _db.Open())
                name = Build.Template(storage, false, "Numeric").Name;
            using (ProtocolStorage mine = _db.Open())
            using (ProtocolStorage theirs = _db.Open())
            {
                ProtocolTemplate first = mine.ProtocolTemplates.Single(t => t.Name == name), second = theirs.ProtocolTemplates.Single(t => t.Name == name);
                first.Description = "first";
                first.Save();
                first.Description = "first again";
                first.Save();
                second.Description = "second";
                var refused = Assert.Throws<DataLayerException>(() => second.Save());
                Assert.IsType<OptimisticLockingException>(refused.InnerException);
                Assert.StartsWith("Object could not be saved because it has been modified.", refused.InnerException.Message);
            }
        }

        [Fact]
        public void ATemplateInUseCannotBeDeleted()
        {
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = Build.Template(storage, true, "Numeric");
                string name = template.Name;
                Protocol protocol = Build.Protocol(template);
                protocol.Save();
                var refused = Assert.Throws<DataLayerException>(() => template.Delete());
                Assert.Equal("Protocol template cannot be deleted, because some protocols are using it. List of blocking protocols: " + protocol.Name + ".", refused.InnerException.Message);
                protocol.Delete();
                template.Delete();
                Assert.Equal(0, _db.Count(BioWesStorages.Local, "SELECT COUNT(*) FROM DEF_PROTOCOL_HEADS WHERE PH_NAME = @p0", name));
            }
        }

        [Fact]
        public void ReplicationIsRefusedWithoutValidCentralLogonOrCompletion()
        {
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = Build.Template(storage, true, "Numeric");
                var refused = Assert.Throws<BadCredentialsException>(() => storage.ReplicateProtocolTemplate(template, BioWesStorages.CentralLogon("wrong")));
                Assert.Equal("-", refused.Message);
                Assert.Throws<BadCredentialsException>(() => storage.GetUpperProtocolTemplates(BioWesStorages.CentralLogon("wrong")));
                Assert.Equal(0, _db.Count(BioWesStorages.Central, "SELECT COUNT(*) FROM DEF_PROTOCOL_HEADS WHERE PH_NAME = @p0", template.Name));
                Assert.False(template.IsReplicated);

                ProtocolTemplate draft = Build.Template(storage, false, "Numeric");
                Assert.Equal("Cannot replicate incomplete template to another storage. Initially complete template.",
                    Assert.Throws<DataLayerException>(() => storage.ReplicateProtocolTemplate(draft, BioWesStorages.CentralLogon())).Message);
            }
        }

        [Fact]
        public void AfterReplicationNewLocalFilesStillGoToTheLocalFileStorage()
        {
            using (ProtocolStorage storage = _db.Open())
            {
                storage.ReplicateProtocolTemplate(Build.Template(storage, true, "Numeric"), BioWesStorages.CentralLogon());
                ProtocolTemplate template = storage.CreateNewProtocolTemplate(Build.Name("Template"));
                template.AddFile(new File(Encoding.UTF8.GetBytes("local"), "after-replication.txt"), storage.FileCategories.Single(c => c.Name == "Other file"));
                template.Save();
                int id = _db.Count(BioWesStorages.Local, "SELECT ID_FILE FROM DAT_FILES WHERE F_NAME = 'after-replication.txt'");
                Assert.Equal(Encoding.UTF8.GetBytes("local"), _db.Scalar(BioWesStorages.LocalFiles, "SELECT FS_DATA FROM DAT_FILES_STORAGE WHERE ID_FILE_STORAGE = @p0", id));
            }
        }

        [Fact]
        public void MultiplicityMinimumCanBeSetBackToOne()
        {
            using (ProtocolStorage storage = _db.Open())
            {
                var count = new ValueTemplate(storage.Type("Numeric"), "Count");
                count.MultiplicityMin = 3;
                count.MultiplicityMin = 1;
                Assert.Equal((short)1, count.MultiplicityMin);
            }
        }

        [Fact]
        public void ValueTemplatesBoundThroughIListKeepUniqueNamesAndAreReplacedByIndex()
        {
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = storage.CreateNewProtocolTemplate(Build.Name("Template"));
                System.Collections.IList bound = template.ValueTemplates;
                bound.Add(new ValueTemplate(storage.Type("Numeric"), "Count"));
                Assert.Throws<DuplicateValueTemplateKeyException>(() => bound.Add(new ValueTemplate(storage.Type("Numeric"), "Count")));
                var replacement = new ValueTemplate(storage.Type("SmallString"), "Count");
                template.ValueTemplates[0] = replacement;
                Assert.Equal(new[] { replacement }, template.ValueTemplates.Cast<ValueTemplate>());
            }
        }
    }
}
