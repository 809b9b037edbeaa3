using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraNavBar;
using draraLix.ApplicationFramework4.Face.Dx;
using draraLix.ApplicationFramework4.Face.Dx.Controls;
using draraLix.ApplicationFramework4.Face.Dx.Data;
using Xunit;

namespace Face.Dx.Tests
{
    /// <summary>
    /// The caller's record: a name that must not be empty and may be locked. It tells of changes
    /// by PropertyChanged and by the per-property events, which Mono's data binding listens to.
    /// </summary>
    public class Sample : INotifyPropertyChanged, IDataErrorInfo
    {
        string _name;
        bool _nameEnabled = true;

        public string Name { get { return _name; } set { _name = value; Changed("Name", NameChanged); } }
        public bool NameEnabled { get { return _nameEnabled; } set { _nameEnabled = value; Changed("NameEnabled", NameEnabledChanged); } }
        public string this[string column] { get { return column == "Name" && string.IsNullOrEmpty(Name) ? "A name is required." : null; } }
        public string Error { get { return null; } }
        public event PropertyChangedEventHandler PropertyChanged;
        public event System.EventHandler NameChanged, NameEnabledChanged;

        void Changed(string property, System.EventHandler changed)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
            if (changed != null) changed(this, System.EventArgs.Empty);
        }
    }

    /// <summary>The controls the face offers to module code.</summary>
    public class ControlsTests
    {
        static List<Button> Buttons(Control parent)
        {
            return Program.Controls(parent).OfType<Button>().ToList();
        }

        [Fact]
        public void NavBarsActivateTheModulesAndThePropertyWindowsDockBesideTheTabs()
        {
            using (var p = Program.Start())
            {
                var samples = (SamplesModule)p.Fw.ModuleManager.Modules["Samples"];
                var reports = (ReportsModule)p.Fw.ModuleManager.Modules["Reports"];
                var sample = new Sample { Name = "Leaf" };
                var classic = p.Ui(() => new DxNavBarClassic(p.Fw.ModuleManager));
                var small = p.Ui(() => new DxNavBarSmallIcons(p.Fw.ModuleManager));
                var grid = p.Ui(() => new DxPropertyGrid());
                p.Ui(() =>
                {
                    p.Fw.Face.Windows["modules"] = classic;
                    p.Fw.Face.Windows["moduleList"] = small;
                    p.Fw.Face.Windows["properties"] = grid;
                    p.Fw.Face.Windows["description"] = new DxPropertyDescriptor();
                    grid.SelectedObject = sample;
                });
                Assert.Equal(new[] { "Properties", "Description" }, p.Ui(() => Program.Controls(p.Main).OfType<DockPanel>().Select(d => d.Text).Where(t => t != "").ToArray()));
                Assert.Same(sample, p.Ui(() => ((PropertyGrid)grid).SelectedObject));

                // The classic bar shows one group per module: open the Reports group, click its link.
                p.Ui(() => Buttons(classic).Single(b => b.Tag is NavBarGroup && b.Text == "Reports").PerformClick());
                p.WaitUntil(() => Buttons(classic).Any(b => b.Tag is NavBarItemLink && b.Text == "Reports"));
                p.Ui(() => Buttons(classic).Single(b => b.Tag is NavBarItemLink).PerformClick());
                Assert.True(reports.IsActive);
                Assert.False(samples.IsActive);
                Assert.Equal(new[] { "Reports" }, p.ShownPages().Select(page => page.Text));

                // The small icons bar lists every module as a link.
                Assert.Equal(new[] { "Samples", "Reports" }, p.Ui(() => Buttons(small).Where(b => b.Tag is NavBarItemLink).Select(b => b.Text).ToArray()));
                p.Ui(() => Buttons(small).First(b => b.Text == "Samples").PerformClick());
                Assert.True(samples.IsActive);
                p.Close();
            }
        }

        [Fact]
        public void ADialogBindsItsRecordShowsANoticeAndStaysOpenWhileTheRecordHasErrors()
        {
            using (var p = Program.Start())
            {
                var sample = new Sample { Name = "Leaf" };
                var rows = new List<Sample> { sample, new Sample { Name = "Root" }, new Sample { Name = "Stem" } };
                Form dialog = null;
                TextEdit name = null;
                SimpleButton ok = null;
                NotificationPanel notice = null;
                DialogErrorProvider errors = null;
                GridControl list = null;
                bool details = false;
                p.Ui(() =>
                {
                    dialog = new XtraForm { Text = "Sample", ClientSize = new System.Drawing.Size(300, 200) };
                    name = new TextEdit { Location = new System.Drawing.Point(10, 10), Width = 200 };
                    ok = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(10, 40) };
                    list = new GridControl { Location = new System.Drawing.Point(10, 70), Size = new System.Drawing.Size(280, 120), DataSource = rows };
                    notice = new NotificationPanel { Text = "The sample is shared." };
                    notice.DetailButtonClicked += (s, e) => details = true;
                    dialog.Controls.AddRange(new Control[] { name, ok, list, notice });
                    dialog.AcceptButton = ok;
                    BindingHelper.AddBinding<Sample>(name, sample, s => s.Name, BindingOptions.DataSourceUpdateOnPropertyChanged);
                    errors = new DialogErrorProvider(dialog) { DataSource = sample };
                });
                DialogResult result = DialogResult.None;
                p.Later(() => result = dialog.ShowDialog(p.Main));
                p.Dialog(f => f == dialog);

                // The notice sits on top and pushes the content down; its link raises DetailButtonClicked.
                Assert.True(p.Ui(() => notice.Visible && name.Top >= notice.Bottom && ok.Top >= notice.Bottom));
                p.Ui(() => Program.Controls(notice).OfType<LabelControl>().Single(l => l.Text == "Details").InvokeOnClick());
                Assert.True(details);

                // The grid's rows as shown, in order; a hidden row is left out.
                p.Ui(() => Program.Controls(list).OfType<DataGridView>().Single().Rows[1].Visible = false);
                Assert.Equal(new[] { "Leaf", "Stem" }, p.Ui(() => ((GridView)list.FocusedView).GetVisibleRows<Sample>().Select(s => s.Name).ToArray()));

                // The editor shows the record, edits it, and follows NameEnabled.
                Assert.Equal("Leaf", p.Ui(() => name.Text));
                p.Ui(() => sample.NameEnabled = false);
                Assert.False(p.Ui(() => name.Enabled));
                p.Ui(() => { sample.NameEnabled = true; name.Text = ""; });
                Assert.Equal("", sample.Name);

                // OK does not close while the name is missing.
                p.Ui(() => ok.PerformClick());
                Assert.True(p.Ui(() => dialog.Visible));
                Assert.True(p.Ui(() => errors.HasErrors));
                p.Ui(() => { name.Text = "Bud"; ok.PerformClick(); });
                p.WaitUntil(() => !dialog.Visible);
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal("Bud", sample.Name);

                // Viewing only: the bound editors become read-only.
                p.Ui(() => errors.EditMode = EditMode.ViewOnly);
                Assert.True(p.Ui(() => name.Properties.ReadOnly));
                p.Close();
            }
        }

        [Fact]
        public void HidingAndShowingTheNoticeBringsTheContentBackToItsPlace()
        {
            using (var p = Program.Start())
            {
                Form dialog = null;
                TextEdit name = null;
                SimpleButton ok = null;
                NotificationPanel notice = null;
                p.Ui(() =>
                {
                    dialog = new XtraForm { Text = "Sample", ClientSize = new System.Drawing.Size(300, 200) };
                    name = new TextEdit { Location = new System.Drawing.Point(10, 10), Width = 200 };
                    ok = new SimpleButton { Text = "OK", Location = new System.Drawing.Point(10, 170), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
                    notice = new NotificationPanel { Text = "The sample is shared." };
                    dialog.Controls.AddRange(new Control[] { name, ok, notice });
                });
                p.Later(() => dialog.ShowDialog(p.Main));
                p.Dialog(f => f == dialog);
                int[] shown = p.Ui(() => new[] { name.Top, ok.Top, dialog.ClientSize.Height });
                Assert.True(shown[0] >= p.Ui(() => notice.Bottom));

                p.Ui(() => notice.Visible = false);
                p.Ui(() => notice.Visible = true);
                Assert.Equal(shown, p.Ui(() => new[] { name.Top, ok.Top, dialog.ClientSize.Height }));
                p.Ui(() => dialog.Close());
                p.Close();
            }
        }

        [Fact]
        public void ARecordGivenWhileViewingOnlyMakesItsEditorsReadOnly()
        {
            using (var p = Program.Start())
            {
                var sample = new Sample { Name = "Leaf" };
                TextEdit name = null;
                p.Ui(() =>
                {
                    var dialog = new XtraForm { Text = "Sample" };
                    name = new TextEdit();
                    dialog.Controls.Add(name);
                    BindingHelper.AddBinding<Sample>(name, sample, s => s.Name, BindingOptions.DataSourceUpdateOnPropertyChanged);
                    var errors = new DialogErrorProvider(dialog) { EditMode = EditMode.ViewOnly };
                    errors.DataSource = sample;
                });
                Assert.True(p.Ui(() => name.Properties.ReadOnly));
                p.Close();
            }
        }
    }

    static class ControlExtensions
    {
        /// <summary>Raises Click as a mouse click on the control does.</summary>
        public static void InvokeOnClick(this Control control)
        {
            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(control, new object[] { System.EventArgs.Empty });
        }
    }
}
