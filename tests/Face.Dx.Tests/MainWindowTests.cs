using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using draraLix.ApplicationFramework4.Face;
using Xunit;

namespace Face.Dx.Tests
{
    /// <summary>The main window and its ribbon, menus, status bar; closing it.</summary>
    public class MainWindowTests
    {
        [Fact]
        public void MainWindowShowsTheRibbonOfTheCommandsAndClosesThroughTheFramework()
        {
            var icon = SystemIcons.Information;
            using (var p = Program.Start(fw => fw.ApplicationIcon = icon))
            {
                var samples = (SamplesModule)p.Fw.ModuleManager.Modules["Samples"];
                var about = new TestCommand("About");
                var save = new TestCommand("Save");
                var connection = p.Ui(() => new Label { Text = "Connected" });
                int syncs = 0;
                var sync = new BarButtonItem { Caption = "Sync" };
                sync.ItemClick += (s, e) => syncs++;
                bool exiting = false;
                p.Ui(() =>
                {
                    p.Fw.Exiting += (s, e) => exiting = true;
                    p.Fw.Face.Ribbon.ApplicationMenu.Commands.Add(about, CommandControl.Button);
                    p.Fw.Face.Ribbon.QuickAccessToolbar.Commands.Add(save, CommandControl.Button);
                    p.Fw.Face.StatusBar.SimpleText = "Ready";
                    p.Fw.Face.StatusBar.Controls.Add(new ControlOwner(connection), StatusBarControlAlignment.Right);
                    p.Fw.Face.StatusBar.Controls.Add(new ControlOwner(sync), StatusBarControlAlignment.Right);
                });

                Assert.Equal("Face Tests", p.Ui(() => p.Main.Text));
                Assert.Same(icon, p.Ui(() => p.Main.Icon));
                Assert.Equal(new[] { "Home" }, p.ShownPages().Select(page => page.Text));
                Assert.Equal("Samples", p.Ui(() => p.Ribbon.SelectedPage.Groups.Single().Text));
                p.Ui(() => p.Item("Refresh").PerformClick());
                Assert.Equal(1, samples.Refresh.Executions);

                // The quick access toolbar and the application menu (built when it opens).
                p.Ui(() => p.Item("Save").PerformClick());
                Assert.Equal(1, save.Executions);
                p.Ui(() => ((ToolStripButton)Program.Controls(p.Ribbon).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>())
                    .Single(i => i.Name == "applicationButton")).PerformClick());
                var menu = (PopupMenu)p.Ribbon.ApplicationButtonDropDownControl;
                p.Ui(() => menu.ItemLinks.Single().Item.PerformClick());
                Assert.Equal(1, about.Executions);
                // The status bar: the hint text on the left, a control and an item on the right.
                Assert.True(p.Ui(() => Program.Controls(p.Main).OfType<Label>().Any(l => l.Text == "Ready" && l.Visible)));
                Assert.Equal(DockStyle.Right, p.Ui(() => connection.Visible ? connection.Dock : DockStyle.None));
                p.Ui(() => p.View("Sync").PerformClick());
                Assert.Equal(1, syncs);

                p.Close();
                Assert.True(exiting);
                Assert.True(p.Exited);
            }
        }

        [Fact]
        public void TheStatusBarRefusesWhatItCannotShow()
        {
            using (var p = Program.Start())
            {
                var error = p.Ui(() => Record.Exception(() => p.Fw.Face.StatusBar.Controls.Add(new ControlOwner("text"), StatusBarControlAlignment.Left)));
                Assert.IsType<System.ArgumentException>(error);
                Assert.Equal("This kind of control cannot be placed on the status bar.", error.Message);
                Assert.Empty(p.Fw.Face.StatusBar.Controls);
                p.Close();
            }
        }
    }
}
