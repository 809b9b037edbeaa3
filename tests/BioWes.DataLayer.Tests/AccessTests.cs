using System.Linq;
using BioWes.DataLayer.Client;
using BioWes.DataLayer.Client.Access;
using Xunit;

namespace BioWes.DataLayer.Tests
{
    /// <summary>What a user may read and change follows the level granted to him; the creator owns what he creates.</summary>
    [Collection("BioWes")]
    public class AccessTests
    {
        readonly BioWesStorages _db;
        public AccessTests(BioWesStorages db) { _db = db; }

        /// <summary>Rights are granted in the database: the data layer has no call for it.</summary>
        void Grant(string objectType, string table, string key, string name, int level) =>
            _db.Scalar(BioWesStorages.Local, "INSERT INTO SYS_ACCESS_PERMISSIONS (ID_OBJECT, ID_SUBJECT, AP_OBJECT_TYPE, AP_SUBJECT_TYPE, AP_ACCESS_LEVEL) " +
                "SELECT " + key + ", (SELECT ID_USER FROM SYS_USERS WHERE U_EMAIL = @p0), @p1, 'U', @p2 FROM " + table + " WHERE PH_NAME = @p3",
                BioWesStorages.Eve, objectType, level, name);

        [Fact]
        public void UsersSeeAndChangeOnlyWhatTheirLevelAllows()
        {
            string templateName, protocolName, hiddenName;
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = Build.Template(storage, true, "Numeric");
                templateName = template.Name;
                Protocol protocol = Build.Protocol(template);
                protocol.Values.Add(new Value(template.Field("Numeric field"), 1.0));
                protocol.Save();
                protocolName = protocol.Name;
                hiddenName = Build.Template(storage, false).Name;
            }
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = storage.ProtocolTemplates.Single(t => t.Name == templateName);
                Assert.Equal(Permission.L8, template.AccessLevel.Permission);
                Assert.Equal("Owner", template.AccessLevel.Name);
                Assert.Equal(Permission.L8, storage.Protocols.Single(p => p.Name == protocolName).AccessLevel.Permission);
            }

            using (ProtocolStorage storage = _db.Open(BioWesStorages.Eve, BioWesStorages.EvePassword))
            {
                Assert.DoesNotContain(storage.ProtocolTemplates, t => t.Name == templateName);
                Assert.DoesNotContain(storage.Protocols, p => p.Name == protocolName);
            }
            Grant("D", "DEF_PROTOCOL_HEADS", "ID_DEF_PROTOCOL_HEAD", templateName, 2);
            Grant("P", "RTM_PROTOCOL_HEADS", "ID_RTM_PROTOCOL_HEAD", protocolName, 1);

            string ownName;
            using (ProtocolStorage storage = _db.Open(BioWesStorages.Eve, BioWesStorages.EvePassword))
            {
                Assert.DoesNotContain(storage.ProtocolTemplates, t => t.Name == hiddenName);
                ProtocolTemplate template = storage.ProtocolTemplates.Single(t => t.Name == templateName);
                Assert.Equal(Permission.L2, template.AccessLevel.Permission);
                Assert.Equal("Numeric field", template.ValueTemplates.Cast<ValueTemplate>().Single().Name);
                var refused = Assert.Throws<UnauthorizedAccessToPropertyException>(() => template.Name = "taken over");
                Assert.Equal("Unauthorized access to BioWes.DataLayer.Client.ProtocolTemplate property in Name database type.", refused.Message);
                Assert.False(template.UserRights.CanDelete);
                Assert.False(storage.CanReplicateProtocolTemplate(template));
                Assert.Throws<UnauthorizedAccessToPropertyException>(() => storage.ReplicateProtocolTemplate(template, BioWesStorages.CentralLogon()));

                Protocol protocol = storage.Protocols.Single(p => p.Name == protocolName);
                Assert.Equal("description", protocol.Description);
                Assert.Throws<UnauthorizedAccessToPropertyException>(() => protocol.Values);
                Assert.Throws<UnauthorizedAccessToPropertyException>(() => protocol.Delete());

                // What she records on the template she may read is hers.
                Protocol own = Build.Protocol(template);
                own.Save();
                ownName = own.Name;
            }
            using (ProtocolStorage storage = _db.Open(BioWesStorages.Eve, BioWesStorages.EvePassword))
            {
                Protocol own = storage.Protocols.Single(p => p.Name == ownName);
                Assert.Equal(Permission.L8, own.AccessLevel.Permission);
                own.Description = "mine";
                own.Save();
            }
            using (ProtocolStorage storage = _db.Open())
                Assert.DoesNotContain(storage.Protocols, p => p.Name == ownName);
        }

        [Fact]
        public void AReaderReloadsWhatSheMayRead()
        {
            string templateName, protocolName;
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = Build.Template(storage, true, "Numeric");
                templateName = template.Name;
                Protocol protocol = Build.Protocol(template);
                protocol.Save();
                protocolName = protocol.Name;
            }
            Grant("D", "DEF_PROTOCOL_HEADS", "ID_DEF_PROTOCOL_HEAD", templateName, 2);
            Grant("P", "RTM_PROTOCOL_HEADS", "ID_RTM_PROTOCOL_HEAD", protocolName, 1);
            using (ProtocolStorage storage = _db.Open(BioWesStorages.Eve, BioWesStorages.EvePassword))
            {
                ProtocolTemplate template = storage.ProtocolTemplates.Single(t => t.Name == templateName);
                template.Reload();
                Assert.Equal(templateName, template.Name);
                Protocol protocol = storage.Protocols.Single(p => p.Name == protocolName);
                protocol.Reload();
                Assert.Equal(new[] { "k1", "k2" }, protocol.Keywords);
            }
        }
    }
}
