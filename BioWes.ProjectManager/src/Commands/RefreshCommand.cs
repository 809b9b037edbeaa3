using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands.Standard;
using System.Windows.Forms;

namespace BioWes.ProjectManager.Commands
{
    /// <summary>
    /// Represents the refresh view command.
    /// </summary>
    public class RefreshCommand : StandardCommand
    {
        /// <summary>
        /// Name of this command
        /// </summary>
        /// <value>The name.</value>
        public static string Name
        {
            // Fixed key by which this command can be looked up; changing it breaks any lookup by
            // name.
            get { return "RefreshCommand"; }
        }

        /// <summary>
        /// Creates a new instance of the RefreshCommand class.
        /// </summary>
        /// <param name="appFramework">Provides access to the application framework.</param>
        public RefreshCommand(IAppFramework appFramework)
        {
            // The command has no module reference and takes only the framework.
            AppFramework = appFramework;
        }

        /// <summary>
        /// Gets the title of the command.
        /// </summary>
        public override string Title
        {
            get { return Resources.Messages.RefreshCommand_Title; }
        }

        /// <summary>
        /// Gets the tool tip title.
        /// </summary>
        public override string ToolTipTitle
        {
            get { return Resources.Messages.RefreshCommand_Title; }
        }

        /// <summary>
        /// Gets the tool tip of the command.
        /// </summary>
        public override string ToolTip
        {
            get { return Resources.Messages.RefreshCommand_ToolTip; }
        }

        /// <summary>
        /// Gets the large icon of the command.
        /// </summary>
        public override System.Drawing.Image LargeIcon
        {
            get { return Properties.Resources.RefreshCommand32; }
        }

        /// <summary>
        /// Gets the small icon of the command.
        /// </summary>
        public override System.Drawing.Image SmallIcon
        {
            get { return Properties.Resources.RefreshCommand16; }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        public override void ExecuteDefault()
        {
        }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public override bool Enabled
        {
            // Always enabled, although running it does nothing.
            get { return true; }
        }
    }
}
