using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Commands.Standard;

namespace BioWes.ProjectManager.Commands
{
    /// <summary>
    /// Represents a command that is only enabled if a user is logged in.
    /// </summary>
    public class CommandRequiringLoggedUser : StandardCommand
    {
        public override bool Enabled
        {
            // Enabled only while the user manager reports a current user.
            get { return (AppFramework.UserManager.CurrentUser != null); }
        }
    }
}
