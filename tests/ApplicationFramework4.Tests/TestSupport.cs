using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Documents;
using draraLix.ApplicationFramework4.Face;
using draraLix.ApplicationFramework4.Modules;

namespace ApplicationFramework4.Tests
{
    /// <summary>
    /// Starts the framework as the start program does: from an entry assembly that carries the
    /// product name, on an STA thread, with the face handed in before Initialize.
    /// </summary>
    static class Program
    {
        public const string Product = "AF4 Tests";
        static readonly object _lock = new object();
        static bool _hosted;

        /// <summary>
        /// xunit's AppDomain has no entry assembly, and the framework names the application after
        /// it. Like a program started from its .exe, the domain executes a host assembly first.
        /// Started again with a lock name, the host is a second instance of the program: its exit
        /// code is 0 when it may run and 1 when it is refused.
        /// </summary>
        static string HostAssembly()
        {
            lock (_lock)
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AF4TestHost.exe");
                if (_hosted) return path;
                var name = new AssemblyName("AF4TestHost") { Version = new Version(4, 0) };
                var asm = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, Path.GetDirectoryName(path));
                asm.SetCustomAttribute(new CustomAttributeBuilder(
                    typeof(AssemblyProductAttribute).GetConstructor(new[] { typeof(string) }), new object[] { Product }));
                var type = asm.DefineDynamicModule("AF4TestHost.exe").DefineType("Program");
                var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(int), new[] { typeof(string[]) });
                var il = main.GetILGenerator();
                var second = il.DefineLabel();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldlen);
                il.Emit(OpCodes.Brtrue_S, second);
                il.Emit(OpCodes.Ldc_I4_0);
                il.Emit(OpCodes.Ret);
                il.MarkLabel(second);
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldc_I4_0);
                il.Emit(OpCodes.Ldelem_Ref);
                il.Emit(OpCodes.Newobj, typeof(MutexAppInstanceLockout).GetConstructor(new[] { typeof(string) }));
                il.Emit(OpCodes.Callvirt, typeof(MutexAppInstanceLockout).GetProperty("IsFirstInstance").GetGetMethod());
                il.Emit(OpCodes.Ldc_I4_0);
                il.Emit(OpCodes.Ceq);
                il.Emit(OpCodes.Ret);
                type.CreateType();
                asm.SetEntryPoint(main);
                asm.Save("AF4TestHost.exe");
                AppDomain.CurrentDomain.ExecuteAssembly(path, new string[0]);
                _hosted = true;
                return path;
            }
        }

        /// <summary>Starts the program a second time in its own process; see <see cref="HostAssembly"/>.</summary>
        public static int StartSecondInstance(string lockName)
        {
            using (var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(
                "mono", "\"" + HostAssembly() + "\" \"" + lockName + "\"") { UseShellExecute = false }))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>The framework.config folders of the global and the user levels.</summary>
        public static readonly string[] ConfigFolders =
        {
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "draraLix", Product),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "draraLix", Product),
        };

        static Microsoft.Win32.RegistryKey LogonKey()
        {
            return Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\" + Path.Combine("draraLix", Product), true);
        }

        /// <summary>Whether logon credentials are saved for the next start.</summary>
        public static bool LogonSaved()
        {
            using (var key = LogonKey()) return key != null && key.GetValue("AutoLogon") != null;
        }

        /// <summary>Removes the settings and the saved logon earlier runs left behind.</summary>
        public static void ForgetSettings()
        {
            foreach (var folder in ConfigFolders)
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            using (var key = LogonKey())
                if (key != null) key.DeleteValue("AutoLogon", false);
        }

        public static AppFramework Create(TestFace face)
        {
            HostAssembly();
            var fw = new AppFramework();
            fw.Face = face;
            return fw;
        }

        /// <summary>
        /// Runs the program on its own STA UI thread: <paramref name="setUp"/> is what the start
        /// program does before Run, <paramref name="user"/> what the user does in the main window.
        /// </summary>
        public static AppFramework Run(Action<AppFramework> user, Action<AppFramework> setUp = null, TestFace face = null)
        {
            AppFramework fw = null;
            OnSta(() =>
            {
                face = face ?? new TestFace();
                face.User = user;
                fw = Create(face);
                try
                {
                    if (setUp != null) setUp(fw);
                    fw.Run();
                }
                finally
                {
                    // The framework leaves its telemetry servers running; the next program in
                    // this process needs the port.
                    fw.Telemetry.StopServers();
                }
            });
            return fw;
        }

        static readonly System.Collections.Concurrent.BlockingCollection<Action> _uiWork = new System.Collections.Concurrent.BlockingCollection<Action>();
        static Thread _uiThread;

        /// <summary>
        /// Runs the action on the one STA UI thread all programs of this test run share: Mono's
        /// WinForms posts to the thread that first made its synchronization context.
        /// </summary>
        public static void OnSta(Action action)
        {
            lock (_uiWork)
            {
                if (_uiThread == null)
                {
                    _uiThread = new Thread(() =>
                    {
                        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                        foreach (var work in _uiWork.GetConsumingEnumerable()) work();
                    });
                    _uiThread.IsBackground = true;
                    _uiThread.SetApartmentState(ApartmentState.STA);
                    _uiThread.Start();
                }
            }
            Exception error = null;
            var done = new ManualResetEventSlim();
            _uiWork.Add(() =>
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
                finally { done.Set(); }
            });
            if (!done.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("The UI thread did not finish.");
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Keeps the UI thread's messages flowing until the condition holds.</summary>
        public static void WaitUntil(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }

    /// <summary>
    /// The face the caller hands in: a main window whose Load starts the framework (as a real face
    /// does), then lets the user act, then closes through Application.Exit like the user would.
    /// Prompts are answered through the face surface the framework asks.
    /// </summary>
    public class TestFace : BaseFace, ISaveDocumentDialog
    {
        Form _form;
        Exception _error;

        public Action<AppFramework> User { get; set; }
        public DialogResult SaveAnswer { get; set; } = DialogResult.Yes;
        public List<string> SavePrompts { get; } = new List<string>();
        public List<string> MessageBoxes { get; } = new List<string>();
        public DialogResult MessageBoxAnswer { get; set; } = DialogResult.OK;

        /// <summary>What the user does in the logon form the face shows for User.Logon.</summary>
        public Action<LogonFormViewModel> LogonForm { get; set; }

        public override void Initialize(IAppFramework appFramework)
        {
            base.Initialize(appFramework);
            if (LogonForm != null)
                appFramework.CommandManager.Commands["User.Logon"].Executed += (s, e) => LogonForm(new LogonFormViewModel(appFramework));
            _form = new Form { Text = appFramework.ApplicationTitle };
            _form.Load += (s, e) =>
            {
                // Like the real face: the main window is up, so the start-up splash goes.
                if (appFramework.SplashScreen != null) appFramework.SplashScreen.Close();
                OnStarted();
                // The user acts from a timer tick, as from any input message.
                var start = new System.Windows.Forms.Timer { Interval = 1 };
                start.Tick += (t, a) => { start.Dispose(); ActAndExit(); };
                start.Start();
            };
        }

        void ActAndExit()
        {
            var fw = (AppFramework)AppFramework;
            try
            {
                if (User != null) User(fw);
                fw.CommandManager.Commands["Application.Exit"].Execute();
            }
            catch (Exception ex)
            {
                _error = ex;
            }
            if (!_form.IsDisposed) _form.Close();
        }

        public override void Run()
        {
            Application.Run(_form);
            if (_error != null) ExceptionDispatchInfo.Capture(_error).Throw();
        }

        public override void Exit() { _form.Close(); }

        public override DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons,
            MessageBoxIcon icon, MessageBoxDefaultButton defButton)
        {
            MessageBoxes.Add(text);
            return MessageBoxAnswer;
        }

        public DialogResult ShowSaveDocumentDialog(IList<SaveDocumentInfo> saveInfo, SaveDocumentDialogOptions options)
        {
            SavePrompts.AddRange(saveInfo.Select(i => i.Document.Title));
            return SaveAnswer;
        }

        public override object GetMessageBoxOwner() { return _form; }
        public override draraLix.ApplicationFramework4.Face.StatusBar StatusBar { get { return null; } }
        public override MenuBar MenuBar { get { return null; } }
        public override Ribbon Ribbon { get { return null; } }
        public override IToolBarManager ToolBarManager { get { return null; } }
        public override IFaceMetrics Metrics { get { return null; } }
        public override WindowCollection Windows { get { return null; } }
    }

    /// <summary>Answers the dialogs the framework opens as a user at the screen would.</summary>
    static class User
    {
        /// <summary>
        /// Waits for the next file dialog with this title, types the path into its file name box
        /// and presses its default button.
        /// </summary>
        public static void WillChooseFile(string dialogTitle, string path)
        {
            WhenShown(form => form.Text == dialogTitle, dialog =>
            {
                var fileName = Controls(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                fileName.Text = path;
                dialog.AcceptButton.PerformClick();
            });
        }

        /// <summary>Runs the action on the first visible form that matches, once.</summary>
        public static void WhenShown(Func<Form, bool> match, Action<Form> action)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.Visible && match(f));
                if (form == null) return;
                timer.Dispose();
                action(form);
            };
            timer.Start();
        }

        static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (var grandChild in Controls(child)) yield return grandChild;
            }
        }
    }

    // The caller's modules, named in App.config.

    public class MainModule : BaseFaceModule
    {
        public static bool FailToRun;
        public static bool FailToInitialize;

        public override void Initialize(IModuleInfo moduleInfo, IAppFramework framework)
        {
            if (FailToInitialize) throw new InvalidOperationException("Main cannot initialize.");
            base.Initialize(moduleInfo, framework);
        }

        public override void Run()
        {
            if (FailToRun) throw new InvalidOperationException("Main cannot run.");
            base.Run();
        }
    }

    public class ReportsModule : BaseFaceModule
    {
        public static bool RefuseActivation;

        protected override void OnActivating(System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = RefuseActivation;
            base.OnActivating(e);
        }
    }

    public class FlakyModule : BaseModule
    {
        public override void Run() { throw new InvalidOperationException("Flaky cannot run."); }
    }

    // The caller's document type: a note kept as a text file.

    public class NoteDocument : Document
    {
        public NoteDocument(IDocumentType type, string location, string text) : base(type, location) { Text = text; }
        public string Text { get; set; }
    }

    public class NoteDocumentType : BaseDocumentType
    {
        public override string Title { get { return "Note"; } }
        public override string FileFilter { get { return "*.note"; } }
        public override Document CreateNewDocument() { return new NoteDocument(this, null, string.Empty); }
        public override Document OpenDocument(string location, Document hint) { return new NoteDocument(this, location, File.ReadAllText(location)); }
        public override void SaveDocument(Document document, string location) { File.WriteAllText(location, ((NoteDocument)document).Text); }
    }

    /// <summary>The caller's splash image resources.</summary>
    class SplashImages : ResourceManager
    {
        public override object GetObject(string name) { return name == "Splash" ? new Bitmap(120, 80) : null; }
    }
}
