using System.IO;
using System.Linq;
using System.Text;
using BioWes.DataLayer.Client;
using Xunit;
using File = BioWes.DataLayer.Client.File;

namespace BioWes.DataLayer.Tests
{
    /// <summary>File contents through the file-system and the database file managers; file relations.</summary>
    [Collection("BioWes")]
    public class FileTests
    {
        readonly BioWesStorages _db;
        public FileTests(BioWesStorages db) { _db = db; }

        int FileId(string name) => _db.Count(BioWesStorages.Local, "SELECT ID_FILE FROM DAT_FILES WHERE F_NAME = @p0", name);
        int Stored(int id) => _db.Count(BioWesStorages.LocalFiles, "SELECT COUNT(*) FROM DAT_FILES_STORAGE WHERE ID_FILE_STORAGE = @p0", id);

        [Fact]
        public void FileContentsMoveFromDiskToTheFileStorageAndRelationsAreKept()
        {
            string onDisk = Path.Combine(_db.FilesDirectory, Build.Name("picked") + ".csv"), name = Path.GetFileName(onDisk), templateName;
            byte[] contents = Encoding.UTF8.GetBytes("a;b\n1;2\n");
            System.IO.File.WriteAllBytes(onDisk, contents);
            using (ProtocolStorage storage = _db.Open())
            {
                var picked = new File(onDisk);
                Assert.Equal(contents, picked.Data);
                ProtocolTemplate template = storage.CreateNewProtocolTemplate(Build.Name("Template"));
                templateName = template.Name;
                FileCategory other = storage.FileCategories.Single(c => c.Name == "Other file");
                template.AddFile(picked, other);
                template.AddFile(new File(Encoding.UTF8.GetBytes("v2"), "picked-v2.csv"), other);
                template.Save();
            }
            System.IO.File.Delete(onDisk);
            Assert.Equal(1, Stored(FileId(name)));
            Assert.Equal("File storage database", _db.Scalar(BioWesStorages.Local, "SELECT FI_NAME FROM DAT_FILE_INTERFACES i JOIN DAT_FILES f ON f.ID_FILE_INTERFACE = i.ID_FILE_INTERFACE WHERE F_NAME = @p0", name));

            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = storage.ProtocolTemplates.Single(t => t.Name == templateName);
                File first = template.Files.Cast<File>().Single(f => f.Name == name), second = template.Files.Cast<File>().Single(f => f.Name == "picked-v2.csv");
                Assert.Equal(contents, first.Data);

                FileRelation relation = storage.CreateNewFileRelation(second, first, storage.FileRelationTypes.Single(t => t.Name == "Replaces"));
                Assert.Equal(1, _db.Count(BioWesStorages.Local, "SELECT COUNT(*) FROM DAT_FILE_RELATIONS WHERE ID_FILE = @p0 AND ID_FILE_PARENT = @p1 AND ID_FILE_RELATION_TYPE = 2", FileId("picked-v2.csv"), FileId(name)));
                storage.DeleteFileRelation(relation);
                Assert.Equal(0, _db.Count(BioWesStorages.Local, "SELECT COUNT(*) FROM DAT_FILE_RELATIONS WHERE ID_FILE = @p0", FileId("picked-v2.csv")));

                int id = FileId(name);
                template.Files.Remove(first);
                template.Save();
                Assert.Equal(0, Stored(id));
                Assert.Equal(0, _db.Count(BioWesStorages.Local, "SELECT COUNT(*) FROM DAT_FILES WHERE ID_FILE = @p0", id));
            }
        }

        [Fact]
        public void FilesTakeTheGivenNameAndTheTypeOfItsExtension()
        {
            string onDisk = Path.Combine(_db.FilesDirectory, Build.Name("local") + ".txt"), given = Build.Name("given") + ".csv", upper = Build.Name("UPPER") + ".CSV";
            System.IO.File.WriteAllBytes(onDisk, Encoding.UTF8.GetBytes("a;b\n"));
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = storage.CreateNewProtocolTemplate(Build.Name("Template"));
                FileCategory other = storage.FileCategories.Single(c => c.Name == "Other file");
                template.AddFile(new File(onDisk, "folder/" + given), other);
                template.AddFile(new File(Encoding.UTF8.GetBytes("1;2"), upper), other);
                template.Save();
            }
            System.IO.File.Delete(onDisk);
            const string type = "SELECT FT_EXTENSION FROM DAT_FILE_TYPES t JOIN DAT_FILES f ON f.ID_FILE_TYPE = t.ID_FILE_TYPE WHERE F_NAME = @p0";
            Assert.Equal("csv", _db.Scalar(BioWesStorages.Local, type, given));
            Assert.Equal("csv", _db.Scalar(BioWesStorages.Local, type, upper));
        }
    }
}
