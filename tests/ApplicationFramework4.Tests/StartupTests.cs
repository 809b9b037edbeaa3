using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Face;
using Xunit;

namespace ApplicationFramework4.Tests
{
    /// <summary>Localization, the splash screen and the single-instance lockout.</summary>
    public class StartupTests
    {
        [Fact]
        public void ConfiguredCultureIsTheProgramsCulture()
        {
            string culture = null, uiCulture = null;
            Program.Run(app =>
            {
                culture = Thread.CurrentThread.CurrentCulture.Name;
                uiCulture = Thread.CurrentThread.CurrentUICulture.Name;
            });
            Assert.Equal("cs-CZ", culture);
            Assert.Equal("cs-CZ", uiCulture);
        }

        static Form[] SplashForms()
        {
            // The splash thread may open or close a form while the list is read.
            while (true)
            {
                try { return Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "SplashScreenForm").ToArray(); }
                catch (System.InvalidOperationException) { }
            }
        }

        [Fact]
        public void SplashShowsUntilTheMainWindowIsUpAndAgainAsAbout()
        {
            bool aboutShown = false;
            Program.Run(app =>
            {
                Program.WaitUntil(() => SplashForms().Length == 0);
                User.WhenShown(f => f.GetType().Name == "SplashScreenForm" && f.Modal, about =>
                {
                    aboutShown = true;
                    about.Close();
                });
                Assert.True(app.CommandManager.Commands["Help.About"].Execute());
            }, app =>
            {
                app.SplashScreen = new SplashScreen(new SplashImages(), "Splash");
                app.SplashScreen.SetText("Starting");
                Program.WaitUntil(() => SplashForms().Any(f => f.Visible));
            });
            Assert.True(aboutShown);
        }

        [Fact]
        public void TextSetBeforeShowAppearsOnTheSplash()
        {
            string text = null;
            Program.Run(app =>
            {
                var splash = new SplashScreen(new SplashImages(), "Splash", false);
                Assert.True(Task.Run(() => splash.SetText("Starting")).Wait(5000));
                splash.Show();
                Program.WaitUntil(() => SplashForms().Any(f => f.Visible));
                var form = SplashForms().Single();
                text = (string)form.Invoke((System.Func<string>)(() => string.Join("", form.Controls.OfType<Label>().Select(l => l.Text))));
                splash.Close();
                Program.WaitUntil(() => SplashForms().Length == 0);
            });
            Assert.Equal("Starting", text);
        }

        [Fact]
        public void HelpAboutNeedsASplashScreen()
        {
            Program.Run(app => Assert.False(app.CommandManager.Commands["Help.About"].Execute()));
        }

        [Fact]
        public void SecondInstanceIsRefused()
        {
            Program.Run(app =>
            {
                var first = new MutexAppInstanceLockout(app);
                Assert.True(first.IsFirstInstance);
                bool secondIsFirst = true;
                var second = new Thread(() => secondIsFirst = new MutexAppInstanceLockout(app).IsFirstInstance);
                second.Start();
                second.Join();
                Assert.False(secondIsFirst);
                Assert.Equal(1, Program.StartSecondInstance(app.ApplicationName + "-AppInstanceLockoutMutex"));
            });
        }
    }
}
