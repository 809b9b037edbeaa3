using System.Linq;
using System.Windows.Forms;
using draraLix.ApplicationFramework4.Commands.Standard;
using draraLix.ApplicationFramework4.Commands;
using Xunit;

namespace Face.Dx.Tests
{
    /// <summary>The edit commands act on the focused text box; context help asks the focused window.</summary>
    public class EditTests
    {
        /// <summary>Clicks the ribbon button of a framework command once the ribbon shows it enabled.</summary>
        static void Click(Program p, string commandName)
        {
            var view = p.View(((IVisualCommand)p.Fw.CommandManager.Commands[commandName]).Title);
            p.WaitUntil(() => view.Enabled);
            p.Ui(() => view.PerformClick());
        }

        [Fact]
        public void EditCommandsActOnTheFocusedTextBoxAndHelpAsksTheFocusedWindow()
        {
            using (var p = Program.Start(fw => fw.HelpUrl = "BioWes.chm"))
            {
                var editor = p.Ui(() => new EditorWindow("Editor"));
                p.Ui(() =>
                {
                    foreach (var name in new[] { "Edit.Cut", "Edit.Copy", "Edit.Paste", "Edit.Delete", "Help.Context" })
                        p.Fw.Face.Ribbon.QuickAccessToolbar.Commands.Add(name);
                    p.Fw.Face.Windows["editor"] = editor;
                    editor.Box.Text = "alpha beta";
                    editor.Box.Focus();
                    editor.Box.Select(0, 6);
                });

                Click(p, "Edit.Cut");
                Assert.Equal("beta", p.Ui(() => editor.Box.Text));
                p.Ui(() => editor.Box.Select(4, 0));
                Click(p, "Edit.Paste");
                Assert.Equal("betaalpha ", p.Ui(() => editor.Box.Text));
                p.Ui(() => editor.Box.Select(0, 4));
                Click(p, "Edit.Copy");
                Assert.Equal("beta", p.Ui(() => Clipboard.GetText()));
                Click(p, "Edit.Delete");
                Assert.Equal("alpha ", p.Ui(() => editor.Box.Text));

                Click(p, "Help.Context");
                Assert.Equal(1, editor.HelpAsked);
                p.Close();
            }
        }

        /// <summary>A list of tags that deletes its selected tag itself.</summary>
        class TagList : ListBox, ISupportsEditOperations
        {
            public bool CanDelete { get { return SelectedIndex >= 0; } }
            public bool CanFind { get { return false; } }
            public void EditDelete() { Items.RemoveAt(SelectedIndex); }
            public void EditFind() { }
        }

        [Fact]
        public void DeleteActsOnAFocusedControlThatOffersItsOwnDelete()
        {
            using (var p = Program.Start())
            {
                var tags = p.Ui(() => new TagList());
                p.Ui(() =>
                {
                    p.Fw.Face.Ribbon.QuickAccessToolbar.Commands.Add("Edit.Delete");
                    var window = new TabWindow("Tags");
                    window.Controls.Add(tags);
                    p.Fw.Face.Windows["tags"] = window;
                    tags.Items.AddRange(new object[] { "leaf", "root" });
                    tags.Focus();
                    tags.SelectedIndex = 0;
                });
                Click(p, "Edit.Delete");
                Assert.Equal(new[] { "root" }, p.Ui(() => tags.Items.Cast<string>().ToArray()));
                p.Close();
            }
        }
    }
}
