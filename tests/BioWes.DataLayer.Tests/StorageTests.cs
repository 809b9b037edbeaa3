using System.Linq;
using BioWes.DataLayer.Client;
using BioWes.DataLayer.Client.Connection;
using Xunit;

namespace BioWes.DataLayer.Tests
{
    /// <summary>Open the local storage, log a BioWes user on, browse.</summary>
    [Collection("BioWes")]
    public class StorageTests
    {
        readonly BioWesStorages _db;
        public StorageTests(BioWesStorages db) { _db = db; }

        [Fact]
        public void OpenLogonAndBrowse()
        {
            using (ProtocolStorage storage = _db.Open())
            {
                Assert.Equal(BioWesStorages.Admin, _db.Framework.UserManager.CurrentUser.Identity.Name);
                Assert.True(storage.CanDownloadProtocolTemplates());
                Assert.Contains(storage.ProtocolTemplateGroups, g => g.Name == "Default");
                Assert.Equal(new[] { "File", "LargeString", "Numeric", "ProtocolLink", "SmallString" }, storage.ValueTypes.Select(t => t.Name).OrderBy(n => n));
                Assert.Equal(5, storage.ExperimentPhases.Count());
                Assert.Equal(3, storage.AdditionalInfoCategories.Count());
                Assert.Equal(2, storage.FileRelationTypes.Count());
                Assert.Contains(storage.FileCategories, c => c.Name == "Data file");
                Assert.Contains(storage.FileTypes, t => t.Extension == "txt");
                Assert.Equal(2, storage.FileInterfaces.Count());
            }
        }

        [Fact]
        public void AWrongPasswordLogsNobodyOn()
        {
            _db.Logon(BioWesStorages.Admin, "wrong");
            Assert.Null(_db.Framework.UserManager.CurrentUser);
        }

        [Fact]
        public void AStorageThatNamesNoCentralOneCannotReplicate()
        {
            _db.Logon(BioWesStorages.Admin, BioWesStorages.AdminPassword);
            using (var storage = new ProtocolStorage())
            {
                // The central storage itself has no parent in its SYS_GLOBAL_PARAMS.
                storage.Open(new LocalStorageConnection(_db.Framework, _db.Server.DataSource, BioWesStorages.Central, "sa", "x"));
                Assert.False(storage.CanDownloadProtocolTemplates());
                Assert.False(storage.CanReplicateProtocolTemplate(Build.Template(storage, true, "Numeric")));
            }
        }
    }
}
