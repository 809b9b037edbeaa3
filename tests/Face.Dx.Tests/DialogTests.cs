using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Face.Dx;
using Xunit;

namespace Face.Dx.Tests
{
    /// <summary>The logon dialog and the settings window, opened from the ribbon.</summary>
    public class DialogTests
    {
        /// <summary>Puts the command on the quick access toolbar and clicks it there.</summary>
        static void Click(Program p, string commandName)
        {
            var command = (IVisualCommand)p.Fw.CommandManager.Commands[commandName];
            p.Ui(() => p.Fw.Face.Ribbon.QuickAccessToolbar.Commands.Add(command.Name));
            var view = p.View(command.Title);
            p.Later(() => view.PerformClick());
        }

        static void Type(Form dialog, string name, string password)
        {
            dialog.Invoke((MethodInvoker)(() =>
            {
                var boxes = Program.Controls(dialog).OfType<TextEdit>().ToList();
                boxes[0].Text = name;
                boxes[1].Text = password;
                dialog.AcceptButton.PerformClick();
            }));
        }

        [Fact]
        public void LogonDialogLogsOnWithTheRightPasswordAndShowsTheErrorOtherwise()
        {
            using (var p = Program.Start())
            {
                Click(p, "User.Logon");
                var dialog = p.Dialog(f => f is LogonForm);
                Type(dialog, "anna", "wrong");
                p.WaitUntil(() => Program.Controls(dialog).OfType<LabelControl>().Any(l => l.Visible && l.ForeColor == System.Drawing.Color.Red && l.Text.Length > 0));
                Assert.True(p.Ui(() => dialog.Visible));
                Assert.Null(p.Fw.UserManager.CurrentUser);

                Type(dialog, "anna", "secret");
                p.WaitUntil(() => !dialog.Visible);
                Assert.Equal("anna", p.Ui(() => p.Fw.UserManager.CurrentUser.Identity.Name));
                p.Close();
            }
        }

        [Fact]
        public void OptionsOpenTheSettingsWindowWithTheConfigurationPages()
        {
            using (var p = Program.Start())
            {
                var general = p.Ui(() => new SettingsPage("General"));
                var display = p.Ui(() => new SettingsPage("Display"));
                p.Ui(() => { p.Fw.ConfigurationManager.ConfigurationPages.Add(general); p.Fw.ConfigurationManager.ConfigurationPages.Add(display); });
                Click(p, "Tools.Options");
                var settings = p.Dialog(f => f is SettingsWindow);

                Assert.Equal("Options", p.Ui(() => settings.Text));
                Assert.Contains("Options", WindowTests.Tabs(p));
                var links = p.Ui(() => Program.Controls(settings).OfType<Button>().Where(b => b.Tag is DevExpress.XtraNavBar.NavBarItemLink).ToList());
                Assert.Equal(new[] { "General", "Display" }, p.Ui(() => links.Select(b => b.Text).ToArray()));
                Assert.True(p.Ui(() => ((Control)general.Control).Visible && ((Control)general.Control).Parent != null));
                p.Ui(() => links[1].PerformClick());
                Assert.True(p.Ui(() => ((Control)display.Control).Visible && ((Control)general.Control).Parent == null));
                Assert.Equal(1, display.Activations);
                p.Close();
            }
        }

        [Fact]
        public void PagesWithSubpagesAreListedAsATreeAndOptionsAgainReuseTheWindow()
        {
            using (var p = Program.Start())
            {
                var display = p.Ui(() => new SettingsPage("Display"));
                var colours = p.Ui(() => new SettingsPage("Colours"));
                p.Ui(() => { display.Children.Add(colours); p.Fw.ConfigurationManager.ConfigurationPages.Add(display); });
                Click(p, "Tools.Options");
                var settings = p.Dialog(f => f is SettingsWindow);
                var tree = p.Ui(() => Program.Controls(settings).OfType<TreeView>().Single());
                Assert.Equal(new[] { "Display", "Colours" }, p.Ui(() => new[] { tree.Nodes[0].Text, tree.Nodes[0].Nodes[0].Text }));
                p.Ui(() => tree.SelectedNode = tree.Nodes[0].Nodes[0]);
                Assert.True(p.Ui(() => ((Control)colours.Control).Parent != null));

                Click(p, "Tools.Options");
                Assert.Single(WindowTests.Tabs(p), "Options");
                p.Close();
            }
        }
    }
}
