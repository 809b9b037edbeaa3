using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using BioWes.DataLayer.Client;
using BioWes.DataLayer.Client.Authentication;
using BioWes.DataLayer.Client.Connection;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Face;
using draraLix.ApplicationFramework4.Face.Dx;
using draraLix.ApplicationFramework4.Security.Users;
using draraLix.Data.Common;
using draraLix.Tests;
using Xunit;

namespace BioWes.ProjectManager.Tests
{
    [CollectionDefinition("ProjectManager")]
    public class ProjectManagerCollection : ICollectionFixture<Storages> { }

    /// <summary>
    /// One stand-in for the run with the local and the central storage and their file storages,
    /// made by the project's own setup command (as tools/setup-databases.sh runs it).
    /// </summary>
    public sealed class Storages : IDisposable
    {
        public const string Admin = "admin@biowes.local", AdminPassword = "admin";
        /// <summary>A second user, in the local storage and in the central one.</summary>
        public const string Eve = "eve@biowes.local", EvePassword = "eve";
        public const string Local = "BIOWES_LOCAL", Central = "BIOWES_CENTRAL", LocalFiles = "BIOWES_LOCAL_FILES", CentralFiles = "BIOWES_CENTRAL_FILES";

        public SqlServerStandIn Server { get; }

        public Storages()
        {
            Server = new SqlServerStandIn();
            string files = Path.Combine(Server.DataDirectory, "files");
            Directory.CreateDirectory(files);
            Server.CreateBioWesStorages(Local, Central, LocalFiles, CentralFiles, files);
            // Passwords are stored as MD5 hex ("eve").
            const string user = "INSERT INTO SYS_USERS (U_EMAIL, U_FIRST_NAME, U_LAST_NAME, U_UPLOADS_PROTOCOLS, U_READS_PROTOCOLS, U_IS_ADMIN, U_PASSWORD) " +
                "VALUES (@p0, 'Eve', 'Guest', 1, 1, 0, @p1)";
            Scalar(Local, user, Eve, "fa6a91ef9baa242de0b354a212e8cf82");
            Scalar(Central, user, Eve, "fa6a91ef9baa242de0b354a212e8cf82");
            DatabaseSetupListSection.GetSection(true).Databases["LocalBioWes"]["Data Source"] = Server.DataSource;
        }

        public object Scalar(string database, string sql, params object[] args)
        {
            using (var connection = new SqlConnection(Server.ConnectionString(database)))
            using (var command = new SqlCommand(sql, connection))
            {
                for (int i = 0; i < args.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        public int Count(string database, string sql, params object[] args) => Convert.ToInt32(Scalar(database, sql, args));

        /// <summary>Holds a write lock on a database until disposed: transfers that write there wait.</summary>
        public IDisposable Lock(string database)
        {
            var connection = new SqlConnection(Server.ConnectionString(database));
            connection.Open();
            var transaction = connection.BeginTransaction();
            new SqlCommand("UPDATE SYS_GLOBAL_PARAMS SET GP_VALUE = GP_VALUE WHERE 1 = 0", connection, transaction).ExecuteNonQuery();
            return new Releaser(() => { transaction.Rollback(); connection.Dispose(); });
        }

        sealed class Releaser : IDisposable
        {
            Action _release;
            public Releaser(Action release) { _release = release; }
            public void Dispose() { _release?.Invoke(); _release = null; }
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>
    /// The program as start/Program.cs runs it: an AppFramework built from App.config (the ribbon
    /// MDI face, the Project Manager as the startup module) with interactive automatic logon, run
    /// on an STA thread. The test is the user: it acts on the windows through their controls on
    /// the UI thread.
    /// </summary>
    sealed class Program : IDisposable
    {
        /// <summary>
        /// Mono's WinForms posts every SynchronizationContext callback to the thread that created
        /// the first control, so all programs of the run use one UI thread, one after another.
        /// </summary>
        static readonly BlockingCollection<Action> _uiWork = new BlockingCollection<Action>();
        static Thread _uiThread;

        readonly ManualResetEventSlim _ended = new ManualResetEventSlim();
        Exception _error;
        /// <summary>A control of the UI thread, to run there before the main window exists.</summary>
        static Control _marshal;

        public const string Product = "BioWes Project Manager Tests";

        public AppFramework Fw { get; private set; }
        public Form Main { get; private set; }

        Program(Action<AppFramework> setUp)
        {
            if (_uiThread == null)
            {
                _uiThread = new Thread(() => { foreach (Action work in _uiWork.GetConsumingEnumerable()) work(); }) { IsBackground = true };
                _uiThread.SetApartmentState(ApartmentState.STA);
                _uiThread.Start();
            }
            ForgetSettings();
            var running = new ManualResetEventSlim();
            _uiWork.Add(() =>
            {
                if (_marshal == null)
                {
                    _marshal = new Control();
                    _marshal.CreateControl();
                }
                EventHandler idle = null;
                idle = (s, e) => { Application.Idle -= idle; running.Set(); };
                Application.Idle += idle;
                try
                {
                    // As the program's assembly names it (xunit's domain has no entry assembly of its own).
                    Fw = new AppFramework { ApplicationName = Product, ApplicationTitle = Product };
                    Fw.UserManager.AutoLogonOption = AutoLogonOption.Interactive;
                    setUp?.Invoke(Fw);
                    Fw.Run();
                }
                catch (Exception ex)
                {
                    _error = ex;
                }
                Application.Idle -= idle;
                _ended.Set();
            });
            if (WaitHandle.WaitAny(new[] { running.WaitHandle, _ended.WaitHandle }, TimeSpan.FromSeconds(60)) == WaitHandle.WaitTimeout)
                throw new TimeoutException("The main window did not start.");
            if (_ended.IsSet) return;
            Main = (Form)((IControlOwner)Fw.Face).Control;
        }

        /// <summary>Starts the program; it asks for the logon at once. <paramref name="setUp"/> changes the framework before Run.</summary>
        public static Program Start(Action<AppFramework> setUp = null)
        {
            var p = new Program(setUp);
            if (p.Main == null) ExceptionDispatchInfo.Capture(p._error).Throw();
            return p;
        }

        /// <summary>Starts the program and logs the user on in the logon window it shows.</summary>
        public static Program StartLoggedOn(string user = Storages.Admin, string password = Storages.AdminPassword)
        {
            var p = Start();
            p.Logon(p.Dialog(f => f is LogonForm), user, password);
            p.WaitUntil(() => p.Fw.UserManager.CurrentUser != null);
            return p;
        }

        /// <summary>The exception that ended Run, if it ended.</summary>
        public Exception Error { get { _ended.Wait(TimeSpan.FromSeconds(30)); return _error; } }

        /// <summary>Removes the settings (window bounds, saved logons) earlier runs left behind.</summary>
        static void ForgetSettings()
        {
            foreach (var folder in new[] { Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolder.ApplicationData })
            {
                string path = Path.Combine(Environment.GetFolderPath(folder), "draraLix", Product);
                if (Directory.Exists(path)) Directory.Delete(path, true);
            }
        }

        /// <summary>Runs on the UI thread (a modal window opened there keeps the thread; see <see cref="Later"/>).</summary>
        public T Ui<T>(Func<T> action)
        {
            if (Thread.CurrentThread == _uiThread) return action();
            Control target = Target;
            IAsyncResult call = target.BeginInvoke(action);
            // Once the program has ended the thread runs no more windows.
            if (WaitHandle.WaitAny(new[] { call.AsyncWaitHandle, _ended.WaitHandle }) == 1 && !call.IsCompleted)
                throw new InvalidOperationException("The program has ended.", _error);
            return (T)target.EndInvoke(call);
        }

        /// <summary>The main window once it has a window, before that a control of the UI thread.</summary>
        Control Target => Main != null && Main.IsHandleCreated ? Main : _marshal;

        public void Ui(Action action) => Ui(() => { action(); return 0; });

        /// <summary>Starts an action that opens a modal window; <see cref="Dialog"/> then finds the window.</summary>
        public void Later(Action action) => Target.BeginInvoke(action);

        /// <summary>Waits for a shown window other than the main window that matches, and returns it.</summary>
        public Form Dialog(Func<Form, bool> match)
        {
            var end = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                Form form = Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Main && !f.IsMdiChild && f.Visible && match(f)));
                if (form != null) return form;
                if (DateTime.UtcNow > end) throw new TimeoutException("No such window was shown.");
                Thread.Sleep(20);
            }
        }

        public T Dialog<T>() where T : Form => (T)Dialog(f => f is T);

        /// <summary>Waits for a message box and returns its text after answering it with the button.</summary>
        public string Message(string button = "OK")
        {
            Form box = Dialog(f => f.GetType().Name == "MessageBoxForm");
            string text = Ui(() => (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
            Press(box, button);
            WaitUntil(() => !box.Visible);
            return text;
        }

        /// <summary>Clicks the dialog's button with this text.</summary>
        public void Press(Form dialog, string button)
        {
            Later(() => Controls(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick());
        }

        public void WaitUntil(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(30);
            while (!Ui(condition))
            {
                if (DateTime.UtcNow > end) throw new TimeoutException();
                Thread.Sleep(20);
            }
        }

        /// <summary>Types the user name and password into a logon window and confirms it.</summary>
        public void Logon(Form logonForm, string user, string password)
        {
            Ui(() =>
            {
                var boxes = Controls(logonForm).OfType<TextEdit>().ToList();
                boxes[0].Text = user;
                boxes[1].Text = password;
            });
            Press(logonForm, "OK");
        }

        /// <summary>The bar items on the shown ribbon page, in the header and in the status bar.</summary>
        public List<BarItem> ShownItems() => Ui(() => Controls(Main).OfType<ToolStrip>().Where(s => s.Visible)
            .SelectMany(s => s.Items.Cast<ToolStripItem>()).Select(v => v.Tag as BarItemLink)
            .Where(l => l != null).Select(l => l.Item).ToList());

        /// <summary>Clicks the shown ribbon or status bar item with this caption.</summary>
        public void Click(string caption)
        {
            BarItem item = ShownItems().First(i => i.Caption == caption);
            WaitUntil(() => item.Enabled);
            Later(() => item.PerformClick());
        }

        /// <summary>Selects the ribbon page (tab) with this title, as a click on it does.</summary>
        public void Page(string title) => Ui(() =>
        {
            TabControl pages = Controls(Main).OfType<TabControl>().First(t => t.TabPages.Cast<TabPage>().Any(page => page.Text == "Home"));
            pages.SelectedTab = pages.TabPages.Cast<TabPage>().Single(page => page.Text == title);
        });

        /// <summary>The titles of the shown ribbon pages.</summary>
        public string[] Pages() => Ui(() => Controls(Main).OfType<TabControl>().First(t => t.TabPages.Cast<TabPage>().Any(page => page.Text == "Home"))
            .TabPages.Cast<TabPage>().Select(page => page.Text).ToArray());

        /// <summary>Puts a framework command on the quick access toolbar and clicks it there, as the user reaches it.</summary>
        public void ClickCommand(string name)
        {
            var command = (IVisualCommand)Fw.CommandManager.Commands[name];
            Ui(() => Fw.Face.Ribbon.QuickAccessToolbar.Commands.Add(command.Name));
            Click(command.Title);
        }

        /// <summary>The document tab window with this title.</summary>
        public Form Window(string title) => Ui(() => Main.MdiChildren.FirstOrDefault(f => f.Text == title && f.Visible));

        /// <summary>The first column (the names) of a list in a window or dialog.</summary>
        public string[] Names(Control owner) => Ui(() => Grid(owner).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToArray());

        public static DataGridView Grid(Control owner) => Controls(owner).OfType<DataGridView>().Single();

        /// <summary>Marks the row with this name, as a click on it does.</summary>
        public void Mark(Control owner, string name) => Ui(() =>
        {
            DataGridView grid = Grid(owner);
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == name).Cells[0];
        });

        /// <summary>Double-clicks the row with this name.</summary>
        public void Pick(Control owner, string name)
        {
            Mark(owner, name);
            Ui(() =>
            {
                DataGridView grid = Grid(owner);
                typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, grid.CurrentCell.RowIndex) });
            });
        }

        /// <summary>
        /// Answers Mono's open-file or folder dialog (a form around the dialog object) with a path:
        /// the file name typed in, or the folder chosen.
        /// </summary>
        public void ChoosePath(string path)
        {
            Form form = Dialog(f => f.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm");
            bool folder = Ui(() =>
            {
                object dialog = form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                var folderDialog = dialog as FolderBrowserDialog;
                if (folderDialog != null)
                    folderDialog.SelectedPath = path;
                else
                {
                    Label label = Controls(form).OfType<Label>().Single(l => l.Text == "File name:");
                    Controls(form).OfType<ComboBox>().OrderBy(c => Math.Abs(c.Top - label.Top)).First().Text = path;
                }
                return folderDialog != null;
            });
            Press(form, folder ? "OK" : "Open");
            WaitUntil(() => !form.Visible);
        }

        /// <summary>Selects the tree node with this text (a file or folder of a file tree).</summary>
        public void SelectNode(Control owner, string text) => Ui(() =>
        {
            TreeView tree = Controls(owner).OfType<TreeView>().Single();
            tree.ExpandAll();
            tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Text == text);
        });

        /// <summary>The texts of a file tree's nodes, depth first.</summary>
        public string[] NodeTexts(Control owner) => Ui(() => Nodes(Controls(owner).OfType<TreeView>().Single().Nodes).Select(n => n.Text).ToArray());

        static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) =>
            nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

        public T Service<T>() => (T)Fw.GetService(typeof(T));

        /// <summary>The local storage as the module opens it, for preparing data as another program would.</summary>
        public ProtocolStorage OpenStorage()
        {
            var storage = new ProtocolStorage();
            storage.Open(new LocalStorageConnection(Fw, Fw.DatabaseList["LocalBioWes"]));
            return storage;
        }

        public static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (var grandChild in Controls(child)) yield return grandChild;
            }
        }

        /// <summary>Waits until the program has ended.</summary>
        public bool WaitForExit()
        {
            // Mono posts the quit to the window its thread last took for the main window; after some
            // modal windows that is a window that is gone by then, and the quit is lost. It is sent
            // again, through a window that exists.
            for (int i = 0; i < 30 && !_ended.Wait(1000); i++)
                _marshal.BeginInvoke((Action)PostQuit);
            return _ended.IsSet;
        }

        /// <summary>
        /// Lets the UI thread run what transfers of an ended program still posted to it (their
        /// completion), so it does not run in the next program.
        /// </summary>
        public static void Drain()
        {
            Thread.Sleep(1000);
            var done = new ManualResetEventSlim();
            _uiWork.Add(() => { try { Application.DoEvents(); } catch (Exception) { } done.Set(); });
            done.Wait(TimeSpan.FromSeconds(30));
        }

        /// <summary>Closes the main window as the user does and waits for the program to end.</summary>
        public void Close()
        {
            Later(() => Main.Close());
            if (!WaitForExit()) throw new TimeoutException("The program did not end.");
            if (_error != null) ExceptionDispatchInfo.Capture(_error).Throw();
        }

        /// <summary>Posts a quit (WM_QUIT) to the UI thread's message loop through a window that exists.</summary>
        static void PostQuit()
        {
            Type xplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
            MethodInfo post = xplatUI.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .Single(m => m.Name == "PostMessage" && m.GetParameters().Length == 4 && m.GetParameters()[0].ParameterType == typeof(IntPtr));
            post.Invoke(null, new object[] { _marshal.Handle, Enum.ToObject(post.GetParameters()[1].ParameterType, 0x12), IntPtr.Zero, IntPtr.Zero });
        }

        public void Dispose()
        {
            if (!_ended.IsSet)
            {
                try
                {
                    _marshal.BeginInvoke((Action)(() =>
                    {
                        foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) form.DialogResult = DialogResult.Cancel;
                        Application.Exit();
                    }));
                }
                catch (InvalidOperationException) { }
                WaitForExit();
            }
        }
    }

    /// <summary>Data prepared through the data layer, as other programs of the storage make it.</summary>
    static class Data
    {
        static int _unique;
        public static string Name(string prefix) => prefix + " " + Interlocked.Increment(ref _unique);

        /// <summary>A saved, completed template with one numeric field.</summary>
        public static ProtocolTemplate Template(ProtocolStorage storage)
        {
            ProtocolTemplate template = storage.CreateNewProtocolTemplate(Name("Template"));
            template.ValueTemplates.Add(new ValueTemplate(storage.ValueTypes.Single(t => t.Name == "Numeric"), "Count"));
            template.IsCompleted = true;
            template.Save();
            return template;
        }

        /// <summary>A saved protocol of the template.</summary>
        public static Protocol Protocol(ProtocolTemplate template)
        {
            var protocol = new Protocol(template, Name("Protocol"), "annotation", new[] { "k" }, "description", "20 °C");
            protocol.Values.Add(new Value(template.ValueTemplates[0], 2.5));
            protocol.Save();
            return protocol;
        }

        public static ReplicationInfo Central(bool isPublic = false) =>
            new ReplicationInfo { Credentials = new NetworkCredential(Storages.Admin, Storages.AdminPassword), IsPublic = isPublic };

        public static void Run(Action<BackgroundWorker, DoWorkEventArgs> work) => work(new BackgroundWorker(), new DoWorkEventArgs(null));
    }
}
