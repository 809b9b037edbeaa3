using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using draraLix.ApplicationFramework4.Face.Dx;
using draraLix.ApplicationFramework4.Patriot;
using Xunit;

namespace Patriot.Tests
{
    /// <summary>A user changes his own password, through the API and in the change-password dialog.</summary>
    [Collection("Patriot")]
    public class PasswordTests
    {
        readonly PatriotProgram _program;
        public PasswordTests(PatriotProgram program) { _program = program; }

        PatriotIdentity LogOn(string name, string password)
        {
            var users = _program.App.UserManager;
            users.Logoff();
            users.Logon(name, password);
            return users.CurrentUser == null ? null : (PatriotIdentity)users.CurrentUser.Identity;
        }

        [Fact]
        public void ChangedPasswordIsTheOneThatLogsOn()
        {
            LogOn("dora", "dora").ChangePassword("dora", "new dora");

            Assert.Null(LogOn("dora", "dora"));
            Assert.Equal(PatriotProgram.Dora, LogOn("dora", "new dora").Id);
        }

        [Fact]
        public void WrongOldPasswordChangesNothing()
        {
            var carl = LogOn("carl", "carl");
            Assert.Throws<SecurityException>(() => carl.ChangePassword("Carl", "other"));
            Assert.NotNull(LogOn("carl", "carl"));
        }

        [Fact]
        public void DialogShowsEachMistakeAndClosesOnceThePasswordIsChanged()
        {
            var eve = LogOn("eve", "eve");
            var messages = new ResourceManager("draraLix.ApplicationFramework4.Face.Dx.Resources.Messages", typeof(ChangePasswordForm).Assembly);
            var shown = new List<string>();
            DialogResult result = DialogResult.None;

            OnSta(() =>
            {
                using (var dialog = new ChangePasswordForm(_program.App, eve))
                {
                    dialog.Shown += (s, e) => dialog.BeginInvoke((Action)(() =>
                    {
                        foreach (var entry in new[] { new[] { "wrong", "new eve", "new eve" }, new[] { "eve", "", "" }, new[] { "eve", "new eve", "new Eve" } })
                        {
                            Enter(dialog, entry);
                            var label = Find(dialog, "resultLabel");
                            shown.Add(label.Visible ? label.Text : null);
                        }
                        Enter(dialog, new[] { "eve", "new eve", "new eve" });
                        if (dialog.Visible) dialog.Close();
                    }));
                    result = dialog.ShowDialog();
                }
            });

            Assert.Equal(new[]
            {
                Messages("PatriotIdentity_PasswordMismatchException"),
                messages.GetString("ChangePasswordForm_NewPasswordTooShort"),
                messages.GetString("ChangePasswordForm_TwoPasswordsDiffer"),
            }, shown);
            Assert.Equal(DialogResult.OK, result);
            Assert.Null(LogOn("eve", "eve"));
            Assert.NotNull(LogOn("eve", "new eve"));
        }

        static string Messages(string name)
        {
            return new ResourceManager("draraLix.ApplicationFramework4.Resources.Messages", typeof(PatriotIdentity).Assembly).GetString(name);
        }

        /// <summary>Types the old, the new and the repeated password and presses the confirm button.</summary>
        static void Enter(Form dialog, string[] entry)
        {
            Find(dialog, "oldPasswordTextEdit").Text = entry[0];
            Find(dialog, "newPasswordTextEdit1").Text = entry[1];
            Find(dialog, "newPasswordTextEdit2").Text = entry[2];
            ((Button)Find(dialog, "confirmButton")).PerformClick();
        }

        static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single();
        }

        static void OnSta(Action action)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "The dialog did not close.");
            if (error != null) throw new Exception("On the UI thread", error);
        }
    }
}
