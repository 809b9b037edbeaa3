using System.Linq;
using System.Text;
using BioWes.DataLayer.Client;
using Xunit;
using File = BioWes.DataLayer.Client.File;

namespace BioWes.DataLayer.Tests
{
    /// <summary>Template groups; templates with their value templates and files.</summary>
    [Collection("BioWes")]
    public class TemplateTests
    {
        readonly BioWesStorages _db;
        public TemplateTests(BioWesStorages db) { _db = db; }

        [Fact]
        public void TemplateGroupsAreCreatedEditedAndSaved()
        {
            string name = Build.Name("Group");
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplateGroup group = storage.CreateNewProtocolTemplateGroup(name);
                group.Description = "first";
                group.ParentGroup = storage.ProtocolTemplateGroups.Single(g => g.Name == "Default");
                group.Save();
                group.Description = "second";
                group.Save();
            }
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplateGroup group = storage.ProtocolTemplateGroups.Single(g => g.Name == name);
                Assert.Equal("second", group.Description);
                Assert.Equal("Default", group.ParentGroup.Name);
            }
        }

        [Fact]
        public void TemplatesAreCreatedCompletedConfirmedClonedReloadedAndDeleted()
        {
            string name = Build.Name("Template");
            byte[] layout = Encoding.UTF8.GetBytes("<xs:schema/>");
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = storage.CreateNewProtocolTemplate(name);
                template.Description = "growth";
                template.Annotation = "annotation";
                template.Keywords = new[] { "cells", "growth" };
                template.AmbientConditions = "37 °C";
                var count = new ValueTemplate(storage.Type("Numeric"), "Count") { Description = "cells", IsMandatory = true };
                count.MultiplicityMax = 3;
                template.ValueTemplates.Add(count);
                template.ValueTemplates.Add(new ValueTemplate(Meaning.SmallText, "Note"));
                template.AddFile(new File(layout, "layout.xsd"), storage.FileCategories.Single(c => c.Name == "XML layout"));
                template.Save();
            }
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = storage.ProtocolTemplates.Single(t => t.Name == name);
                Assert.Equal(new[] { "growth", "37 °C", "cells,growth" }, new[] { template.Description, template.AmbientConditions, string.Join(",", template.Keywords) });
                Assert.Equal("Default", template.Group.Name);
                ValueTemplate count = template.Field("Count");
                Assert.Equal(new object[] { "Numeric", "cells", true, (short)1, (short)3 }, new object[] { count.ValueType.Name, count.Description, count.IsMandatory, count.MultiplicityMin, count.MultiplicityMax });
                Assert.Equal("SmallString", template.Field("Note").ValueType.Name);
                File file = template.Files.Cast<File>().Single();
                Assert.Equal(new object[] { "layout.xsd", "XML layout", "xsd", layout.Length }, new object[] { file.Name, file.FileCategory.Name, file.FileType.Extension, file.Size });
                Assert.Equal(layout, file.Data);

                template.ValueTemplates.Remove(template.Field("Note"));
                count.Description = "cells per ml";
                template.Save();
                const string fields = "FROM DEF_PROTOCOL_VALUES v JOIN DEF_PROTOCOL_HEADS h ON h.ID_DEF_PROTOCOL_HEAD = v.ID_DEF_PROTOCOL_HEAD WHERE PH_NAME = @p0";
                Assert.Equal(1, _db.Count(BioWesStorages.Local, "SELECT COUNT(*) " + fields, name));
                Assert.Equal("cells per ml", _db.Scalar(BioWesStorages.Local, "SELECT PV_DESCRIPTION " + fields, name));

                template.IsCompleted = true;
                template.Confirm();
                template.Save();
                Assert.Throws<DataLayerException>(() => template.IsCompleted = false);
                Assert.Throws<DataLayerException>(() => template.ValueTemplates.Add(new ValueTemplate(Meaning.Numeric, "Late")));

                var clone = (ProtocolTemplate)template.Clone();
                clone.Save();
                Assert.Same(template, clone.ParentTemplate);
                Assert.Equal(new[] { "Count" }, clone.ValueTemplates.Cast<ValueTemplate>().Select(v => v.Name));

                _db.Scalar(BioWesStorages.Local, "UPDATE DEF_PROTOCOL_HEADS SET PH_DESCRIPTION = 'changed elsewhere' WHERE PH_NAME = @p0", name);
                template.Reload();
                Assert.Equal("changed elsewhere", template.Description);

                clone.Delete();
                Assert.Equal(0, _db.Count(BioWesStorages.Local, "SELECT COUNT(*) FROM DEF_PROTOCOL_HEADS WHERE PH_NAME = @p0", clone_name(name)));
            }
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = storage.ProtocolTemplates.Single(t => t.Name == name);
                Assert.True(template.IsCompleted);
                Assert.Equal(BioWesStorages.Admin, template.ConfirmationAuthor.Name);
                Assert.DoesNotContain(storage.ProtocolTemplates, t => t.Name == clone_name(name));
            }
        }

        [Fact]
        public void ClearingTheParentGroupIsSaved()
        {
            string name = Build.Name("Group");
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplateGroup group = storage.CreateNewProtocolTemplateGroup(name);
                group.ParentGroup = storage.ProtocolTemplateGroups.Single(g => g.Name == "Default");
                group.Save();
            }
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplateGroup group = storage.ProtocolTemplateGroups.Single(g => g.Name == name);
                group.ParentGroup = null;
                Assert.Null(group.ParentGroup);
                group.Save();
            }
            using (ProtocolStorage storage = _db.Open())
                Assert.Null(storage.ProtocolTemplateGroups.Single(g => g.Name == name).ParentGroup);
        }

        [Fact]
        public void ListsAreCompleteWhenSingleItemsWereLoadedFirst()
        {
            string groupName = Build.Name("Group"), protocolName, otherName;
            using (ProtocolStorage storage = _db.Open())
            {
                storage.CreateNewProtocolTemplateGroup(groupName).Save();
                Protocol protocol = Build.Protocol(Build.Template(storage, true));
                protocol.Save();
                protocolName = protocol.Name;
                otherName = Build.Template(storage, true).Name;
            }
            using (ProtocolStorage storage = _db.Open())
            {
                storage.ClearCache();
                ProtocolTemplate template = storage.Protocols.Single(p => p.Name == protocolName).ProtocolTemplate;
                Assert.Equal("Default", template.Group.Name);
                Assert.Contains(storage.ProtocolTemplateGroups, g => g.Name == groupName);
                Assert.Contains(storage.ProtocolTemplates, t => t.Name == otherName);
            }
        }

        [Fact]
        public void AReloadDiscardsRemovedValueTemplates()
        {
            using (ProtocolStorage storage = _db.Open())
            {
                ProtocolTemplate template = Build.Template(storage, false, "Numeric");
                template.ValueTemplates.Remove(template.Field("Numeric field"));
                template.Reload();
                template.Description = "edited";
                template.Save();
                Assert.Equal(1, _db.Count(BioWesStorages.Local, "SELECT COUNT(*) FROM DEF_PROTOCOL_VALUES v JOIN DEF_PROTOCOL_HEADS h ON h.ID_DEF_PROTOCOL_HEAD = v.ID_DEF_PROTOCOL_HEAD WHERE PH_NAME = @p0", template.Name));
            }
        }

        static string clone_name(string name) => name + "_clone";
    }
}
