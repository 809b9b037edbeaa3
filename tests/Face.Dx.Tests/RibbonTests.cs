using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Gallery;
using draraLix.ApplicationFramework4.Face;
using Xunit;

namespace Face.Dx.Tests
{
    /// <summary>The command controls of the ribbon; module ribbons and contextual tabs.</summary>
    public class RibbonTests
    {
        [Fact]
        public void EveryKindOfCommandControlRunsItsCommandAndFollowsItsState()
        {
            using (var p = Program.Start())
            {
                var button = new TestCommand("Button");
                var toggle = new ToggleCommand("Toggle");
                var splitChild = new TestCommand("Split entry");
                var split = new MenuCommand("Split", p.Fw, splitChild);
                var dropChild = new TestCommand("Drop entry");
                var spin = new SpinCommand("Spin");
                var check = new ToggleCommand("Check");
                var first = new TestCommand("First");
                p.Ui(() =>
                {
                    var group = p.Fw.Face.Ribbon.Tabs.CreateTab(StandardRibbonTabUIName.Home).Groups.CreateGroup(new UIName("Kinds", "Kinds"));
                    group.Commands.Add(button, CommandControl.Button);
                    group.Commands.Add(toggle, CommandControl.ToggleButton);
                    group.Commands.Add(split, CommandControl.SplitButton);
                    group.Commands.Add(new MenuCommand("Drop", p.Fw, dropChild), CommandControl.DropDownButton);
                    group.Commands.Add(spin, CommandControl.UpDownSpinner);
                    group.Commands.Add(check, CommandControl.CheckBox);
                    group.Commands.Add(new MenuCommand("Gallery", p.Fw, first, new TestCommand("Second")), CommandControl.InRibbonGallery);
                });

                var buttonView = p.View("Button");
                p.Ui(() => buttonView.PerformClick());
                var toggleView = (ToolStripButton)p.View("Toggle");
                p.Ui(() => toggleView.PerformClick());
                var splitView = (ToolStripSplitButton)p.View("Split");
                p.Ui(() => { splitView.PerformButtonClick(); splitView.ShowDropDown(); splitView.DropDownItems[0].PerformClick(); });
                var dropView = (ToolStripDropDownButton)p.View("Drop");
                p.Ui(() => { dropView.ShowDropDown(); dropView.DropDownItems[0].PerformClick(); });
                p.Ui(() => Program.Controls(((ToolStripControlHost)p.View("Spin")).Control).OfType<NumericUpDown>().Single().Value = 7);
                p.Ui(() => Program.Controls(((ToolStripControlHost)p.View("Check")).Control).OfType<CheckBox>().Single().Checked = true);
                p.Ui(() => Program.Controls(((ToolStripControlHost)p.View("Gallery")).Control).OfType<Button>().First(b => b.Text == "First").PerformClick());

                Assert.Equal(1, button.Executions);
                Assert.True(toggle.Checked);
                Assert.Equal(1, toggle.Executions);
                Assert.Equal(new[] { 1, 1 }, new[] { split.Executions, splitChild.Executions });
                Assert.Equal(1, dropChild.Executions);
                Assert.Equal(new[] { 7, 1 }, new[] { spin.Value, spin.Executions });
                Assert.True(check.Checked);
                Assert.Equal(1, check.Executions);
                Assert.Equal(1, first.Executions);

                // The controls follow their commands on the next idle refresh.
                p.Ui(() => { button.Set("Renamed", enabled: false); toggle.Checked = false; });
                p.WaitUntil(() => buttonView.Text == "Renamed" && !buttonView.Enabled && !toggleView.Checked);
                p.Ui(() => buttonView.PerformClick());
                Assert.Equal(1, button.Executions);
                p.Close();
            }
        }

        /// <summary>A command the caller has hidden.</summary>
        class HiddenCommand : TestCommand
        {
            public HiddenCommand(string name) : base(name) { }
            public override bool Visible { get { return false; } }
        }

        [Fact]
        public void HiddenCommandsAreLeftOutAndTheSpinnerTakesAWholeNumberValue()
        {
            using (var p = Program.Start())
            {
                var split = new MenuCommand("Split", p.Fw, new TestCommand("Shown"));
                var spin = new SpinCommand("Spin");
                p.Ui(() =>
                {
                    split.CommandLinks.Add(new HiddenCommand("Hidden"), CommandControl.Button, true);
                    var group = p.Fw.Face.Ribbon.Tabs.CreateTab(StandardRibbonTabUIName.Home).Groups.CreateGroup(new UIName("Kinds", "Kinds"));
                    group.Commands.Add(new HiddenCommand("Hidden button"), CommandControl.Button, true);
                    group.Commands.Add(split, CommandControl.SplitButton);
                    group.Commands.Add(spin, CommandControl.UpDownSpinner);
                });
                var splitView = (ToolStripSplitButton)p.View("Split");
                p.Ui(() => splitView.ShowDropDown());
                Assert.Equal(new[] { "Shown" }, p.Ui(() => splitView.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray()));
                p.Ui(() => splitView.HideDropDown());

                // A caller may set the editor's value as an int, as the command holds it.
                p.Ui(() => ((BarEditItem)p.Item("Spin")).EditValue = 3);
                Assert.Equal(new[] { 3, 1 }, new[] { spin.Value, spin.Executions });
                // A hidden help command has no header item, and the idle refresh goes on.
                p.Later(() => { p.Fw.Face.Ribbon.HelpButtonCommand = new HiddenCommand("Help"); split.Set("Renamed"); });
                SpinWait.SpinUntil(() => p.Exited || splitView.Text == "Renamed", 20000);
                Assert.False(p.Exited);
                Assert.Equal("Renamed", splitView.Text);
                p.Close();
            }
        }

        [Fact]
        public void TheGalleryDropDownShowsEveryItemAndOpensAgainAfterAPick()
        {
            using (var p = Program.Start())
            {
                var items = Enumerable.Range(1, 6).Select(i => new TestCommand("Item " + i)).ToArray();
                p.Ui(() => p.Fw.Face.Ribbon.Tabs.CreateTab(StandardRibbonTabUIName.Home).Groups.CreateGroup(new UIName("Kinds", "Kinds"))
                    .Commands.Add(new MenuCommand("Gallery", p.Fw, items), CommandControl.InRibbonGallery));
                var gallery = ((RibbonGalleryBarItem)p.Item("Gallery")).Gallery;
                Button arrow = p.Ui(() => Program.Controls(((ToolStripControlHost)p.View("Gallery")).Control).OfType<Button>().Last());
                foreach (int pick in new[] { 4, 5 })
                {
                    p.Ui(() => arrow.PerformClick());
                    var dropDown = (ToolStripDropDown)typeof(InRibbonGallery).GetField("_dropDown", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gallery);
                    p.Ui(() =>
                    {
                        var buttons = Program.Controls(dropDown).OfType<Button>().ToList();
                        Assert.Equal(items.Select(i => i.Title), buttons.Select(b => b.Text));
                        Assert.All(buttons, b => Assert.True(dropDown.ClientRectangle.Contains(dropDown.RectangleToClient(b.RectangleToScreen(b.ClientRectangle))), b.Text));
                        buttons[pick].PerformClick();
                    });
                }
                Assert.Equal(new[] { 0, 0, 0, 0, 1, 1 }, items.Select(i => i.Executions));
                p.Close();
            }
        }

        [Fact]
        public void ModuleRibbonsAreMergedWhileActiveAndTheirContextualTabsShowAndHide()
        {
            using (var p = Program.Start())
            {
                var samples = (SamplesModule)p.Fw.ModuleManager.Modules["Samples"];
                var reports = (ReportsModule)p.Fw.ModuleManager.Modules["Reports"];
                Assert.Equal(new[] { "Home" }, p.ShownPages().Select(page => page.Text));
                p.Ui(() => Program.Controls(p.Ribbon).OfType<GroupBox>().Single(g => g.Text == "Samples").Controls.OfType<Button>().Single(b => b.Visible).PerformClick());
                Assert.Equal(1, samples.SampleSettings.Executions);

                p.Ui(() => samples.Tools.Show(RibbonTabCategoryShowOption.ActivateFirstTab));
                Assert.Equal(new[] { "Home", "Analysis" }, p.ShownPages().Select(page => page.Text));
                Assert.Equal("Analysis", p.Ui(() => p.Ribbon.SelectedPage.Text));
                p.Ui(() => p.Item("Measure").PerformClick());
                Assert.Equal(1, samples.Measure.Executions);

                p.Ui(() => samples.Tools.Hide());
                Assert.Equal(new[] { "Home" }, p.ShownPages().Select(page => page.Text));
                Assert.Equal("Home", p.Ui(() => p.Ribbon.SelectedPage.Text));

                // Activating another module unmerges the ribbon of the one before.
                p.Ui(() => reports.Activate());
                Assert.Equal(new[] { "Reports" }, p.ShownPages().Select(page => page.Text));
                p.Ui(() => samples.Activate());
                Assert.Equal(new[] { "Home" }, p.ShownPages().Select(page => page.Text));
                p.Close();
            }
        }

        [Fact]
        public void ACategoryOfTheMainRibbonShowsHidesAndIsRemovedWithItsTabsOnly()
        {
            using (var p = Program.Start())
            {
                RibbonTabCategory tools = null;
                p.Ui(() =>
                {
                    var ribbon = p.Fw.Face.Ribbon;
                    tools = ribbon.TabCategories.CreateTabCategory(new UIName("ChartTools", "Chart tools"));
                    var chart = ribbon.Tabs.CreateTab(new UIName("Chart", "Chart"));
                    chart.Groups.CreateGroup(new UIName("Axes", "Axes")).Commands.Add(new TestCommand("Scale"), CommandControl.Button);
                    chart.Category = tools;
                    tools.Show(RibbonTabCategoryShowOption.ActivateFirstTab);
                });
                Assert.Equal(new[] { "Home", "Chart" }, p.ShownPages().Select(page => page.Text));

                p.Ui(() => tools.Hide());
                Assert.Equal(new[] { "Home" }, p.ShownPages().Select(page => page.Text));

                p.Ui(() => { tools.Show(RibbonTabCategoryShowOption.NoActivate); p.Fw.Face.Ribbon.TabCategories.Remove(tools); });
                Assert.Equal(new[] { "Home" }, p.ShownPages().Select(page => page.Text));
                p.Close();
            }
        }
    }
}
