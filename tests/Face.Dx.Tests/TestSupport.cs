using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Commands.Standard;
using draraLix.ApplicationFramework4.Documents;
using draraLix.ApplicationFramework4.Face;

namespace Face.Dx.Tests
{
    /// <summary>
    /// The program as the start program runs it: an AppFramework built from App.config (the ribbon
    /// MDI face) running on an STA UI thread. The test is the user: it acts on the main window
    /// through its controls on the UI thread.
    /// </summary>
    sealed class Program : IDisposable
    {
        public const string Product = "Face Tests";
        static bool _hosted;

        readonly ManualResetEventSlim _ended = new ManualResetEventSlim();
        Exception _error;

        public AppFramework Fw { get; private set; }
        public Form Main { get; private set; }
        public RibbonControl Ribbon { get { return ((RibbonForm)Main).Ribbon; } }

        /// <summary>
        /// xunit's AppDomain has no entry assembly, and the framework names the application after
        /// it. Like a program started from its .exe, the domain executes a host assembly first.
        /// </summary>
        static void EnsureEntryAssembly()
        {
            if (_hosted) return;
            string dir = Path.Combine(Path.GetTempPath(), "facedx-host-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var name = new AssemblyName("FaceTestHost") { Version = new Version(1, 0) };
            var asm = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, dir);
            asm.SetCustomAttribute(new CustomAttributeBuilder(
                typeof(AssemblyProductAttribute).GetConstructor(new[] { typeof(string) }), new object[] { Product }));
            var type = asm.DefineDynamicModule("FaceTestHost.exe").DefineType("Program");
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            main.GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            asm.SetEntryPoint(main);
            asm.Save("FaceTestHost.exe");
            AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(dir, "FaceTestHost.exe"));
            _hosted = true;
        }

        /// <summary>Removes the settings (window bounds) earlier runs left behind.</summary>
        static void ForgetSettings()
        {
            foreach (var folder in new[] { Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolder.ApplicationData })
            {
                string path = Path.Combine(Environment.GetFolderPath(folder), "draraLix", Product);
                if (Directory.Exists(path)) Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Mono's WinForms posts every SynchronizationContext callback to the thread that created
        /// the first control, so all programs of the test run use one UI thread, one after another.
        /// </summary>
        static readonly BlockingCollection<Action> _uiWork = new BlockingCollection<Action>();
        static Thread _uiThread;

        Program(Action<AppFramework> setUp)
        {
            if (_uiThread == null)
            {
                _uiThread = new Thread(() => { foreach (Action work in _uiWork.GetConsumingEnumerable()) work(); }) { IsBackground = true };
                _uiThread.SetApartmentState(ApartmentState.STA);
                _uiThread.Start();
            }
            var started = new ManualResetEventSlim();
            _uiWork.Add(() =>
            {
                try
                {
                    Fw = new AppFramework();
                    Fw.Started += (s, e) => started.Set();
                    if (setUp != null) setUp(Fw);
                    Fw.Run();
                }
                catch (Exception ex)
                {
                    _error = ex;
                }
                started.Set();
                _ended.Set();
            });
            if (!started.Wait(TimeSpan.FromSeconds(60))) throw new TimeoutException("The main window did not start.");
            Rethrow();
            Main = (Form)((IControlOwner)Fw.Face).Control;
        }

        /// <summary>Starts the program; <paramref name="setUp"/> is what a start program may do before Run.</summary>
        public static Program Start(Action<AppFramework> setUp = null, bool keepSettings = false)
        {
            EnsureEntryAssembly();
            if (!keepSettings) ForgetSettings();
            return new Program(setUp);
        }

        void Rethrow()
        {
            if (_error != null) ExceptionDispatchInfo.Capture(_error).Throw();
        }

        /// <summary>Runs on the UI thread and lets the idle refresh of the ribbon happen.</summary>
        public T Ui<T>(Func<T> action)
        {
            T result = (T)Main.Invoke(action);
            Main.Invoke((Action)(() => Application.DoEvents()));
            return result;
        }

        public void Ui(Action action)
        {
            Ui(() => { action(); return 0; });
        }

        /// <summary>Starts an action that opens a modal window; <see cref="Dialog"/> then finds the window.</summary>
        public void Later(Action action)
        {
            Main.BeginInvoke(action);
        }

        /// <summary>Waits for a shown window other than the main window that matches, and returns it.</summary>
        public Form Dialog(Func<Form, bool> match)
        {
            var end = DateTime.UtcNow.AddSeconds(20);
            while (true)
            {
                Form form = Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Main && f.Visible && match(f)));
                if (form != null) return form;
                if (DateTime.UtcNow > end) throw new TimeoutException("No such window was shown.");
                Thread.Sleep(20);
            }
        }

        /// <summary>Waits on the test thread until the condition, checked on the UI thread, holds.</summary>
        public void WaitUntil(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!Ui(condition))
            {
                if (DateTime.UtcNow > end) throw new TimeoutException();
                Thread.Sleep(20);
            }
        }

        public bool Exited { get { return _ended.IsSet; } }

        /// <summary>Closes the main window as the user does and waits for the program to end.</summary>
        public void Close()
        {
            Later(() => Main.Close());
            if (!_ended.Wait(TimeSpan.FromSeconds(30))) throw new TimeoutException("The program did not end.");
            Rethrow();
        }

        public void Dispose()
        {
            if (!_ended.IsSet)
            {
                try { Main.BeginInvoke((Action)Application.Exit); } catch (InvalidOperationException) { }
                _ended.Wait(TimeSpan.FromSeconds(30));
            }
        }

        // What the user sees of the ribbon.

        public IEnumerable<RibbonPage> ShownPages()
        {
            return Ui(() => Controls(Ribbon).OfType<TabControl>().Single().TabPages.Cast<TabPage>().Select(t => (RibbonPage)t.Tag).ToList());
        }

        /// <summary>The bar item shown with this caption on the selected page, in the header or in the status bar.</summary>
        public BarItem Item(string caption)
        {
            return Ui(() => Controls(Main).OfType<ToolStrip>().Where(s => s.Visible)
                .SelectMany(s => s.Items.Cast<ToolStripItem>())
                .Select(v => v.Tag as BarItemLink).Where(l => l != null && l.Item.Caption == caption)
                .Select(l => l.Item).First());
        }

        /// <summary>The ToolStripItem that shows the bar item on screen.</summary>
        public ToolStripItem View(string caption)
        {
            return Ui(() => Controls(Main).OfType<ToolStrip>().Where(s => s.Visible)
                .SelectMany(s => s.Items.Cast<ToolStripItem>())
                .First(v => v.Tag is BarItemLink && ((BarItemLink)v.Tag).Item.Caption == caption));
        }

        /// <summary>The text of a message box (Mono's message box form keeps it in a field).</summary>
        public static string MessageText(Form box)
        {
            return (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
        }

        public static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (var grandChild in Controls(child)) yield return grandChild;
            }
        }
    }

    // The caller's commands: a title, an enabled state, and a count of executions.

    public class TestCommand : StandardCommand
    {
        readonly string _name;
        string _title;
        bool _enabled = true;

        public TestCommand(string name) { _name = name; _title = name; }

        public int Executions;
        public override string Name { get { return _name; } }
        public override bool Enabled { get { return _enabled; } }
        public override bool HasDefaultHandler { get { return true; } }
        public override void ExecuteDefault() { Executions++; }

        public void Set(string title = null, bool? enabled = null)
        {
            _title = title ?? _title;
            _enabled = enabled ?? _enabled;
            OnChanged();
        }

        protected override string GetString(string key) { return key == "Title" ? _title : null; }
        protected override System.Drawing.Image GetIcon(System.Drawing.Size size) { return null; }
    }

    public class ToggleCommand : TestCommand, IToggleCommand
    {
        public ToggleCommand(string name) : base(name) { }
        public bool Checked { get; set; }
        public int GroupIndex { get { return 0; } }
        public bool AllowAllUnchecked { get { return true; } }
    }

    public class SpinCommand : TestCommand, IValueCommand<int>
    {
        public SpinCommand(string name) : base(name) { }
        public int Value { get; set; } = 5;
        public int MinValue { get { return 0; } }
        public int MaxValue { get { return 10; } }
        public int Delta { get { return 1; } }
        public string FormatString { get { return "0"; } }
    }

    public class MenuCommand : TestCommand, ICommandLinkCollectionCommand
    {
        public MenuCommand(string name, IAppFramework fw, params ICommand[] children) : base(name)
        {
            CommandLinks = new CommandLinkCollection(fw);
            foreach (var child in children) CommandLinks.Add(child, CommandControl.Button);
        }
        public CommandLinkCollection CommandLinks { get; private set; }
    }

    // The caller's modules, named in App.config: each merges its ribbon while it is active, as the
    // BioWes module does.

    public abstract class RibbonModule : BaseFaceModule
    {
        public Ribbon ModuleRibbon { get; private set; }

        protected abstract void Build(Ribbon ribbon);

        protected override void OnActivated()
        {
            if (ModuleRibbon == null)
            {
                ModuleRibbon = AppFramework.Face.Ribbon.CreateRibbon();
                Build(ModuleRibbon);
            }
            AppFramework.Face.Ribbon.Merge(ModuleRibbon);
            base.OnActivated();
        }

        protected override void OnDeactivated()
        {
            AppFramework.Face.Ribbon.Unmerge(ModuleRibbon);
            base.OnDeactivated();
        }
    }

    /// <summary>Home tab with a "Samples" group (and its dialog launcher); a "Sample tools" category with an "Analysis" tab.</summary>
    public class SamplesModule : RibbonModule
    {
        public TestCommand Refresh { get; } = new TestCommand("Refresh");
        public TestCommand Measure { get; } = new TestCommand("Measure");
        public TestCommand SampleSettings { get; } = new TestCommand("Sample settings");
        public RibbonTabCategory Tools { get; private set; }

        protected override void Build(Ribbon ribbon)
        {
            RibbonTab home = ribbon.Tabs.CreateTab(StandardRibbonTabUIName.Home);
            RibbonTabGroup group = home.Groups.CreateGroup(new UIName("Samples", "Samples"));
            group.Commands.Add(Refresh, CommandControl.Button);
            group.DialogLauncherCommand = SampleSettings;
            RibbonTab analysis = ribbon.Tabs.CreateTab(new UIName("Analysis", "Analysis"));
            Tools = ribbon.TabCategories.CreateTabCategory(new UIName("SampleTools", "Sample tools"));
            analysis.Category = Tools;
            analysis.Groups.CreateGroup(new UIName("Measure", "Measure")).Commands.Add(Measure, CommandControl.Button);
        }
    }

    /// <summary>A "Reports" tab with a "Print" group.</summary>
    public class ReportsModule : RibbonModule
    {
        public TestCommand Print { get; } = new TestCommand("Print");

        protected override void Build(Ribbon ribbon)
        {
            ribbon.Tabs.CreateTab(new UIName("Reports", "Reports"))
                .Groups.CreateGroup(new UIName("Print", "Print")).Commands.Add(Print, CommandControl.Button);
        }
    }

    // The caller's windows.

    /// <summary>A form shown as a tab of the main window.</summary>
    public class TabWindow : Form, IWindow
    {
        public TabWindow(string title) { Text = title; }
        public WindowDocking Docking { get { return WindowDocking.DockAsTab; } }
        public string Title { get { return Text; } }
        public object Control { get { return this; } }
    }

    /// <summary>The caller's document type: notes that can be saved.</summary>
    public class NoteType : BaseDocumentType
    {
        public override string Title { get { return "Note"; } }
        public override string FileFilter { get { return "*.note"; } }
    }

    /// <summary>A tab that edits a document.</summary>
    public class DocumentWindow : TabWindow, IDocumentOwner
    {
        public DocumentWindow(Document document) : base(document.Title) { Document = document; }
        public Document Document { get; private set; }
    }

    /// <summary>A control shown in a dock panel.</summary>
    public class PanelWindow : IWindow
    {
        public PanelWindow(string title, WindowDocking docking) { Title = title; Docking = docking; }
        public TextBox Box { get; } = new TextBox { Multiline = true, Width = 200 };
        public WindowDocking Docking { get; private set; }
        public string Title { get; private set; }
        public object Control { get { return Box; } }
    }
}

namespace Face.Dx.Tests
{
    using System.Collections.Generic;
    using draraLix.ApplicationFramework4.Configuration;
    using draraLix.ApplicationFramework4.Face;

    /// <summary>A settings page of the caller: a user control with one check box.</summary>
    public class SettingsPage : IConfigurationPage, IWindow
    {
        readonly DevExpress.XtraEditors.XtraUserControl _control = new DevExpress.XtraEditors.XtraUserControl();

        public SettingsPage(string title)
        {
            Title = title;
            _control.Controls.Add(new System.Windows.Forms.CheckBox { Text = title + " option" });
        }

        public int Activations;
        public string Title { get; private set; }
        public IList<IConfigurationPage> Children { get; } = new List<IConfigurationPage>();
        public bool HasChildren { get { return Children.Count > 0; } }
        public bool ShouldDisplay { get { return true; } }
        public void Activate() { Activations++; }
        public void Deactivate() { }
        public void Apply() { }
        public void Cancel() { }
        public IWindow CreateWindow() { return this; }
        public WindowDocking Docking { get { return WindowDocking.DockFill; } }
        public object Control { get { return _control; } }
    }
}

namespace Face.Dx.Tests
{
    using System.Windows.Forms;
    using draraLix.ApplicationFramework4.Commands.Standard;

    /// <summary>A tab with a text box that has its own help topic.</summary>
    public class EditorWindow : TabWindow, IContextHelpProvider
    {
        public EditorWindow(string title) : base(title) { Controls.Add(Box); }
        public TextBox Box { get; } = new TextBox { Dock = DockStyle.Top };
        public int HelpAsked;

        public bool GetContextHelpParams(out HelpNavigator navigator, out string topic)
        {
            HelpAsked++;
            navigator = HelpNavigator.Topic;
            topic = "editor.htm";
            return true;
        }
    }
}
