using System;
using System.Linq;
using System.Text;
using BioWes.DataLayer.Client;
using Xunit;
using File = BioWes.DataLayer.Client.File;

namespace BioWes.DataLayer.Tests
{
    /// <summary>Protocols from a completed template, with values of every kind, additional infos and files.</summary>
    [Collection("BioWes")]
    public class ProtocolTests
    {
        readonly BioWesStorages _db;
        public ProtocolTests(BioWesStorages db) { _db = db; }

        static readonly string[] AllKinds = { "Numeric", "SmallString", "LargeString", "File", "ProtocolLink" };

        [Fact]
        public void ProtocolsAreCreatedSavedReadCompletedConfirmedClonedAndDeleted()
        {
            string name, linkedName;
            DateTime begin = new DateTime(2024, 3, 1, 8, 0, 0), finish = new DateTime(2024, 3, 2, 17, 30, 0);
            byte[] raw = Encoding.UTF8.GetBytes("1;2;3"), measured = Encoding.UTF8.GetBytes("4;5");
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = Build.Template(storage, true, AllKinds);
                Protocol linked = Build.Protocol(template);
                linked.Save();
                linkedName = linked.Name;

                Protocol protocol = Build.Protocol(template);
                name = protocol.Name;
                protocol.ExperimentPhase = storage.ExperimentPhases.Single(p => p.Name == "Execution");
                protocol.ExperimentState = "running";
                protocol.BeginTime = begin;
                protocol.FinishTime = finish;
                protocol.Values.Add(new Value(template.Field("Numeric field"), 12.5));
                protocol.Values.Add(new Value(template.Field("SmallString field"), "short"));
                protocol.Values.Add(new Value(template.Field("LargeString field"), new string('x', 5000)));
                protocol.Values.Add(new Value(template.Field("File field"), new File(measured, "measured.csv")));
                protocol.Values.Add(new Value(template.Field("ProtocolLink field"), linked));
                protocol.AdditionalInfos.Add(new AdditionalInfo { Category = storage.AdditionalInfoCategories.Single(c => c.Name == "Link"), Text = "paper", Url = "http://example.org/paper" });
                protocol.AddDataFile(new File(raw, "raw.txt"));
                protocol.SourceProtocols.Add(linked);
                protocol.Save();
            }
            using (ProtocolStorage storage = _db.Open())
            {
                Protocol protocol = storage.Protocols.Single(p => p.Name == name);
                Assert.Equal(new object[] { "Execution", "running", begin, finish, "description", "22 °C", "k1,k2" },
                    new object[] { protocol.ExperimentPhase.Name, protocol.ExperimentState, protocol.BeginTime, protocol.FinishTime, protocol.Description, protocol.AmbientConditions, string.Join(",", protocol.Keywords) });
                Value Field(string kind) => protocol.Values.Cast<Value>().Single(v => v.ValueTemplate.Name == kind + " field");
                Assert.Equal(12.5, Field("Numeric").GetDouble());
                Assert.Equal("short", Field("SmallString").GetString());
                Assert.Equal(5000, Field("LargeString").GetString().Length);
                Assert.Equal(measured, Field("File").GetFile().Data);
                Assert.Equal(linkedName, Field("ProtocolLink").GetProtocolLink().Name);
                AdditionalInfo info = protocol.AdditionalInfos.Cast<AdditionalInfo>().Single();
                Assert.Equal(new[] { "Link", "paper", "http://example.org/paper" }, new[] { info.Category.Name, info.Text, info.Url });
                File data = protocol.Files.Cast<File>().Single();
                Assert.True(data.IsDataFile);
                Assert.Equal(raw, data.Data);
                Assert.Equal(linkedName, protocol.SourceProtocols.Cast<Protocol>().Single().Name);
                Assert.Equal(raw.Length + measured.Length, protocol.GetTotalFileSize());

                Field("Numeric").Data[0] = 13.5;
                protocol.AdditionalInfos.Add(new AdditionalInfo { Text = "second note" });
                protocol.Save();
                Assert.Equal(13.5, _db.Scalar(BioWesStorages.Local, "SELECT SUM(PV_NUMERIC) FROM RTM_PROTOCOL_VALUES v JOIN RTM_PROTOCOL_HEADS h ON h.ID_RTM_PROTOCOL_HEAD = v.ID_RTM_PROTOCOL_HEAD " +
                    "JOIN DEF_PROTOCOL_VALUES d ON d.ID_DEF_PROTOCOL_VALUE = v.ID_DEF_PROTOCOL_VALUE WHERE PH_NAME = @p0 AND PV_NAME = 'Numeric field'", name));
                Assert.Equal(2, _db.Count(BioWesStorages.Local, "SELECT COUNT(*) FROM RTM_PROTOCOL_ADDITIONAL_INFOS i JOIN RTM_PROTOCOL_HEADS h ON h.ID_RTM_PROTOCOL_HEAD = i.ID_RTM_PROTOCOL_HEAD WHERE PH_NAME = @p0", name));

                protocol.IsCompleted = true;
                protocol.Confirm();
                protocol.Save();
                Assert.Throws<DataLayerException>(() => protocol.IsCompleted = false);
                Assert.Throws<DataLayerException>(() => protocol.Values.Remove(Field("Numeric")));

                var clone = (Protocol)protocol.Clone();
                clone.Save();
                Assert.Equal(name, clone.SourceProtocols.Cast<Protocol>().Single().Name);
                Assert.Equal(13.5, clone.Values.Cast<Value>().Single(v => v.ValueTemplate.Name == "Numeric field").GetDouble());

                protocol.Delete();
            }
            using (ProtocolStorage storage = _db.Open())
            {
                Assert.DoesNotContain(storage.Protocols, p => p.Name == name);
                Assert.Contains(storage.Protocols, p => p.Name == name + "_clone");
                Assert.Equal(0, _db.Count(BioWesStorages.Local, "SELECT COUNT(*) FROM RTM_PROTOCOL_HEADS WHERE PH_NAME = @p0", name));
            }
        }

        [Fact]
        public void AValueSetByIndexReplacesTheOldOne()
        {
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = Build.Template(storage, true, "Numeric");
                Protocol protocol = Build.Protocol(template);
                Value first = new Value(template.Field("Numeric field"), 1.0), second = new Value(template.Field("Numeric field"), 2.0);
                protocol.Values.Add(first);
                protocol.Values[0] = second;
                Assert.Equal(new[] { second }, protocol.Values.Cast<Value>());
            }
        }

        [Fact]
        public void ANumericValueReadsAsInt32()
        {
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = Build.Template(storage, true, "Numeric");
                Assert.Equal(12, new Value(template.Field("Numeric field"), 12.0).GetInt32());
            }
        }

        [Fact]
        public void AFilePutIntoAValueOfAProtocolGetsItsTypeFromTheStorage()
        {
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = Build.Template(storage, true, "File");
                Protocol protocol = Build.Protocol(template);
                Value value = new Value(template.Field("File field"), new File(Encoding.UTF8.GetBytes("1"), "first.txt"));
                protocol.Values.Add(value);
                var later = new File(Encoding.UTF8.GetBytes("2"), "later.csv");
                value.Data[0] = later;
                Assert.Equal("csv", later.FileType.Extension);
            }
        }
    }
}
