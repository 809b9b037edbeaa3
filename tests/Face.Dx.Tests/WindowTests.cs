using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;
using draraLix.ApplicationFramework4.Documents;
using draraLix.ApplicationFramework4.Face;
using draraLix.ApplicationFramework4.Face.Dx;
using Xunit;

namespace Face.Dx.Tests
{
    /// <summary>Windows as tabs of the MDI area and as dock panels.</summary>
    public class WindowTests
    {
        internal static string[] Tabs(Program p)
        {
            return p.Ui(() => Program.Controls(p.Main).OfType<ToolStrip>().Single(s => s.Name == "documentTabs").Items
                .Cast<ToolStripItem>().Where(i => i.Name != "closeDocument" && i.Available).Select(i => i.Text).ToArray());
        }

        static void CloseActiveTab(Program p)
        {
            p.Later(() => Program.Controls(p.Main).OfType<ToolStrip>().Single(s => s.Name == "documentTabs").Items["closeDocument"].PerformClick());
        }

        [Fact]
        public void FormsOpenAsTabsControlsAsDockPanelsAndAModifiedDocumentAsksBeforeItsTabCloses()
        {
            using (var p = Program.Start())
            {
                var log = p.Ui(() => new PanelWindow("Log", WindowDocking.AnchorLeft));
                var report = new Document(new NoteType(), null, "Report");
                p.Ui(() =>
                {
                    p.Fw.Face.Windows["log"] = log;
                    p.Fw.Face.Windows["notes"] = new TabWindow("Notes");
                    p.Fw.DocumentManager.Documents.Add(report);
                    p.Fw.Face.Windows["report"] = new DocumentWindow(report);
                });
                var panel = p.Ui(() => Program.Controls(p.Main).OfType<DockPanel>().Single());
                Assert.Equal("Log", p.Ui(() => panel.Text));
                Assert.True(p.Ui(() => log.Box.Parent == panel && log.Box.Visible));
                Assert.Equal(new[] { "Notes", "Report" }, Tabs(p));
                Assert.Equal("Report - Face Tests", p.Ui(() => p.Main.Text));

                // A modified document's tab shows it; closing the tab asks, and Cancel keeps it.
                p.Ui(() => report.IsModified = true);
                Assert.Equal(new[] { "Notes", "Report *" }, Tabs(p));
                CloseActiveTab(p);
                Answer(p.Dialog(f => f.Text == "Face Tests"), "Cancel");
                p.WaitUntil(() => Tabs(p).Length == 2);
                Assert.True(p.Ui(() => p.Fw.Face.Windows.ContainsKey("report")));

                CloseActiveTab(p);
                Answer(p.Dialog(f => f.Text == "Face Tests"), "No");
                p.WaitUntil(() => Tabs(p).SequenceEqual(new[] { "Notes" }));
                Assert.False(p.Ui(() => p.Fw.Face.Windows.ContainsKey("report")));
                Assert.DoesNotContain(report, p.Fw.DocumentManager.Documents);

                // Windows taken out of Face.Windows leave the main window.
                p.Ui(() => { p.Fw.Face.Windows.Remove("log"); p.Fw.Face.Windows.Remove("notes"); });
                Assert.Empty(p.Ui(() => Program.Controls(p.Main).OfType<DockPanel>().ToList()));
                Assert.Empty(Tabs(p));
                p.Close();
            }
        }

        /// <summary>A form the caller asks to show in a dock panel.</summary>
        class ToolForm : Form, IWindow
        {
            public WindowDocking Docking { get { return WindowDocking.AnchorLeft; } }
            public string Title { get { return "Tools"; } }
            public object Control { get { return this; } }
        }

        [Fact]
        public void ThePlainRibbonFaceRemovesFormWindowsAndShowsATabAddedAfterTheLastClosed()
        {
            using (var p = Program.Start(fw => fw.Face = new DxRibbonFace()))
            {
                var log = p.Ui(() => new PanelWindow("Log", WindowDocking.DockAsTab));
                p.Ui(() => { p.Fw.Face.Windows["tools"] = new ToolForm(); p.Fw.Face.Windows["notes"] = new TabWindow("Notes"); });
                Assert.Equal(2, p.Ui(() => Program.Controls(p.Main).OfType<RichTextBox>().Count(b => b.Visible)));

                p.Ui(() => { p.Fw.Face.Windows.Remove("tools"); p.Fw.Face.Windows.Remove("notes"); });
                Assert.Empty(p.Ui(() => Program.Controls(p.Main).OfType<RichTextBox>().ToList()));
                p.Ui(() => p.Fw.Face.Windows["log"] = log);
                Assert.True(p.Ui(() => log.Box.Visible));
                p.Close();
            }
        }

        [Fact]
        public void ANewDocumentGroupShowsAWindowBesideTheOtherUntilItMovesBack()
        {
            using (var p = Program.Start())
            {
                var notes = new TabWindow("Notes");
                var plots = new TabWindow("Plots");
                p.Ui(() => { p.Fw.Face.Windows["notes"] = notes; p.Fw.Face.Windows["plots"] = plots; });
                var groups = (IDocumentGroupManager)p.Fw.Face;
                Rectangle area = p.Ui(() => Program.Controls(p.Main).OfType<MdiClient>().Single().ClientRectangle);

                Assert.True(p.Ui(() => groups.CreateNewDocumentGroup(plots, Orientation.Vertical)));
                Rectangle left = p.Ui(() => notes.Bounds), right = p.Ui(() => plots.Bounds);
                Assert.True(p.Ui(() => notes.Visible && plots.Visible));
                Assert.True(area.Contains(left) && area.Contains(right) && left.Right <= right.Left, left + " " + right);
                Rectangle[] strips = p.Ui(() => Program.Controls(p.Main).OfType<ToolStrip>().Where(s => s.Name == "documentTabs").Select(s => s.Bounds).OrderBy(b => b.X).ToArray());
                Assert.True(strips.Length == 2 && strips[0].Right <= strips[1].Left);

                Assert.True(p.Ui(() => groups.MoveToDocumentGroup(plots, false)));
                Assert.Equal(p.Ui(() => notes.Bounds), p.Ui(() => plots.Bounds));
                Assert.Equal(new[] { "Notes", "Plots" }, Tabs(p));
                Assert.False(p.Ui(() => groups.MoveToDocumentGroup(plots, false)));
                p.Close();
            }
        }

        [Fact]
        public void ClosingTheMainWindowAsksOnceForAllModifiedDocumentsAndCancelKeepsTheProgram()
        {
            using (var p = Program.Start())
            {
                var report = new Document(new NoteType(), null, "Report") { IsModified = true };
                var summary = new Document(new NoteType(), null, "Summary") { IsModified = true };
                p.Ui(() =>
                {
                    p.Fw.DocumentManager.Documents.Add(report);
                    p.Fw.DocumentManager.Documents.Add(summary);
                    p.Fw.Face.Windows["report"] = new DocumentWindow(report);
                    p.Fw.Face.Windows["summary"] = new DocumentWindow(summary);
                });
                p.Later(() => p.Main.Close());
                var box = p.Dialog(f => f.Text == "Face Tests");
                Assert.Equal("Do you want to save the changes to the following documents?\r\n\r\nReport\r\nSummary", p.Ui(() => Program.MessageText(box)));
                Answer(box, "Cancel");
                p.WaitUntil(() => !box.Visible);
                Assert.True(p.Ui(() => p.Main.Visible));
                Assert.Equal(new[] { "Report *", "Summary *" }, Tabs(p));

                p.Later(() => p.Main.Close());
                Answer(p.Dialog(f => f.Text == "Face Tests"), "No");
                Assert.True(SpinWait.SpinUntil(() => p.Exited, 10000));
            }
        }

        [Fact]
        public void TheMainWindowComesBackInTheSizeItWasClosed()
        {
            var bounds = new Rectangle(40, 50, 700, 480);
            using (var p = Program.Start())
            {
                p.Ui(() => p.Main.Bounds = bounds);
                p.Close();
            }
            using (var p = Program.Start(keepSettings: true))
            {
                // The size comes back; where the window opens is the start position's business.
                Assert.Equal(bounds.Size, p.Ui(() => p.Main.Size));
                p.Close();
            }
        }

        /// <summary>Presses the button with this text in a message box.</summary>
        internal static void Answer(Form box, string button)
        {
            box.Invoke((MethodInvoker)(() => Program.Controls(box).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick()));
        }
    }
}
