using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Face;
using draraLix.ApplicationFramework4.Security.Users;
using Xunit;

namespace ApplicationFramework4.Tests
{
    /// <summary>Log on and off through UserManager with the SimpleAuthenticationProvider of App.config.</summary>
    public class UserTests
    {
        /// <summary>
        /// The logon form's tasks: they run on the thread pool, as on the default scheduler, and are counted until
        /// done. The view model saves the credentials on its task after it reports success, and Mono's registry keeps
        /// one entry per key name: a key that another thread opens and closes meanwhile is taken from that task. So
        /// the tests read the registry only when no logon task is left.
        /// </summary>
        sealed class LogonTasks : TaskScheduler
        {
            int _running;
            public bool Done { get { return Volatile.Read(ref _running) == 0; } }

            protected override void QueueTask(Task task)
            {
                Interlocked.Increment(ref _running);
                ThreadPool.QueueUserWorkItem(_ => { TryExecuteTask(task); Interlocked.Decrement(ref _running); });
            }

            protected override bool TryExecuteTaskInline(Task task, bool previouslyQueued) { return !previouslyQueued && TryExecuteTask(task); }
            protected override IEnumerable<Task> GetScheduledTasks() { return Enumerable.Empty<Task>(); }
        }

        static readonly LogonTasks Logons = new LogonTasks();

        static void LogOn(LogonFormViewModel form, string name, string password, bool autoLogon, List<string> log)
        {
            form.LogonFinished += (s, e) => { lock (log) log.Add(e.LogonResult + " " + e.ErrorMessage); };
            form.AutoLogonDesired = autoLogon;
            var logon = new Task(() => form.Logon(name, password));
            logon.RunSynchronously(Logons);
            logon.Wait();
        }

        /// <summary>The logon form reported success and its task, which saves the credentials, is done.</summary>
        static bool LoggedOn(List<string> log)
        {
            lock (log) return log.Contains("Success ") && Logons.Done;
        }

        static void Events(AppFramework app, List<string> log)
        {
            var users = app.UserManager;
            users.UserLoggedOn += (s, e) => { lock (log) log.Add("on " + e.User.Identity.Name); };
            users.UserLoggedOff += (s, e) => { lock (log) log.Add("off " + e.User.Identity.Name); };
            users.UnsuccessfulLogOn += (s, e) => { lock (log) log.Add("refused"); };
            // EndSucceeded and EndFailed share their values with Successful and Failed.
            users.AutoLoggedOn += (s, e) => { lock (log) log.Add(e.State == AutoLogonOperationState.Begin ? "auto Begin"
                : e.State == AutoLogonOperationState.EndSucceeded ? "auto EndSucceeded" : "auto EndFailed"); };
        }

        static TestFace Face(List<string> log, string password = "secret")
        {
            return new TestFace
            {
                LogonForm = form =>
                {
                    lock (log) log.Add("form " + form.LogonOption.DefaultUser.Name);
                    LogOn(form, "anna", password, true, log);
                },
            };
        }

        static void Interactive(AppFramework app)
        {
            // What the start program sets: nothing in the configuration does.
            app.UserManager.AutoLogonOption = AutoLogonOption.Interactive;
        }

        [Fact]
        public void LogonSavesCredentialsThatTheNextStartLogsOnWithAndLogoffForgets()
        {
            Program.ForgetSettings();
            var first = new List<string>();
            Program.Run(app =>
            {
                // The view model saves the credentials after it reports success.
                Program.WaitUntil(() => LoggedOn(first));
                Assert.True(Program.LogonSaved());
            }, app => { Interactive(app); Events(app, first); }, Face(first));
            Assert.Equal(new[] { "form anna", "on anna", "Success " }, first);

            var second = new List<string>();
            Program.Run(app =>
            {
                Program.WaitUntil(() => second.Contains("auto EndSucceeded"));
                Assert.Equal("anna", app.UserManager.CurrentUser.Identity.Name);
                Assert.True(app.CommandManager.Commands["User.Logoff"].Execute());
                Assert.Null(app.UserManager.CurrentUser);
            }, app => { Interactive(app); Events(app, second); }, Face(second));
            Assert.Equal(new[] { "auto Begin", "on anna", "auto EndSucceeded", "off anna" }, second);

            var third = new List<string>();
            Program.Run(app => Program.WaitUntil(() => LoggedOn(third)), Interactive, Face(third));
            Assert.Equal(new[] { "form anna", "Success " }, third);
        }

        [Fact]
        public void FailedAutoLogonShowsTheLogonFormOnTheUIThread()
        {
            Program.ForgetSettings();
            Program.Run(app => app.ConfigurationManager.SaveAutoLogonCredentials("anna", "changed since"));

            var log = new List<string>();
            int formThread = 0, uiThread = 0;
            var face = Face(log);
            var showForm = face.LogonForm;
            face.LogonForm = form => { formThread = System.Threading.Thread.CurrentThread.ManagedThreadId; showForm(form); };
            Program.Run(app =>
            {
                uiThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
                Program.WaitUntil(() => LoggedOn(log));
            }, app => { Interactive(app); Events(app, log); }, face);
            Assert.Equal(new[] { "auto Begin", "refused", "auto EndFailed", "form anna", "on anna", "Success " }, log);
            Assert.Equal(uiThread, formThread);
        }

        [Fact]
        public void WrongPasswordIsRefusedAndNotSavedForAutoLogon()
        {
            Program.ForgetSettings();
            var log = new List<string>();
            Program.Run(app =>
            {
                Events(app, log);
                app.CommandManager.Commands["User.Logon"].Execute();
                Program.WaitUntil(() => log.Count == 3);
                Assert.Null(app.UserManager.CurrentUser);
            }, app => app.UserManager.AutoLogonOption = AutoLogonOption.Silent, Face(log, "Secret"));
            Assert.Equal(new[] { "form anna", "refused", "Error The provided user name or password is incorrect." }, log);

            var next = new List<string>();
            Program.Run(app => Assert.Null(app.UserManager.CurrentUser),
                app => { app.UserManager.AutoLogonOption = AutoLogonOption.Silent; Events(app, next); });
            Assert.Empty(next);
        }

        [Fact]
        public void CancelledLogonKeepsTheUserLoggedOff()
        {
            var log = new List<string>();
            Program.Run(app =>
            {
                Events(app, log);
                app.UserManager.UserLoggingOn += (s, e) => e.Cancel = true;
                app.UserManager.Logon("anna", "secret");
                Assert.Null(app.UserManager.CurrentUser);
            });
            Assert.Empty(log);
        }

        [Fact]
        public void LogonToggleLogsOnOrOffByTheCurrentUser()
        {
            var log = new List<string>();
            Program.Run(app =>
            {
                var toggle = (IVisualCommand)app.CommandManager.Commands["User.LogonToggle"];
                string logonTitle = toggle.Title;
                toggle.Execute();
                Program.WaitUntil(() => LoggedOn(log));
                Assert.NotEqual(logonTitle, toggle.Title);
                toggle.Execute();
                Assert.Null(app.UserManager.CurrentUser);
                Assert.Equal(logonTitle, toggle.Title);
            }, face: Face(log));
            Assert.Equal("form anna", log.First());
        }
    }
}
