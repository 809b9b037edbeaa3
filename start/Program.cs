using System;
using System.Windows.Forms;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Security.Users;

namespace BioWes.ProjectManager.Start
{
    static class Program
    {
        /// <summary>
        /// Runs the application framework; App.config says which face, modules, databases and
        /// users it has.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            AppFramework appFramework = new AppFramework();
            // Saved credentials log the user on at start; the logon form offers to save them.
            appFramework.UserManager.AutoLogonOption = AutoLogonOption.Interactive;
            appFramework.Run();
            appFramework.Dispose();
        }
    }
}
