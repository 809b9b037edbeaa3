/*
 * Ribbon command that opens the protocols window through the GUI module. Its Enabled value is
 * inherited from CommandRequiringLoggedUser, which is true only when AppFramework.UserManager
 * reports a current user. ExecuteDefault calls ShowProtocolsWindow without its own error handling.
 */
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands.Standard;

namespace BioWes.ProjectManager.Commands
{
    /// <summary>
    /// Provides methods for showing the window for editing protocols. 
    /// </summary>
    public class ShowProtocolsCommand : CommandRequiringLoggedUser
    {
        // ================================================================
        #region Private attributes

        //-----------------------------------------------------------------
        /// <summary>
        /// The gui module.
        /// </summary>
        private ProjectManagerGuiModule _guiModule = null;

        #endregion

        #region Constructor

        //-----------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the ShowProtocolsCommand class.
        /// </summary>
        /// <param name="guiModule">The GUI module.</param>
        /// <param name="appFramework">The application framework instance.</param>
        public ShowProtocolsCommand(ProjectManagerGuiModule guiModule, IAppFramework appFramework)
        {
            // A null module makes ExecuteDefault do nothing; Enabled does not look at it.
            this._guiModule = guiModule;
            // Required before Enabled is read, because the inherited check goes through
            // AppFramework.UserManager.
            AppFramework = appFramework;
        }

        #endregion

        #region standard command methods

        //-----------------------------------------------------------------
        public override string Title
        {
            get { return Resources.Messages.ShowProtocolsCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTipTitle
        {
            // The tool tip heading reuses the title string.
            get { return Resources.Messages.ShowProtocolsCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTip
        {
            get { return Resources.Messages.ShowProtocolsCommand_ToolTip; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image LargeIcon
        {
            get { return Properties.Resources.ShowProtocolsCommand32; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image SmallIcon
        {
            get { return Properties.Resources.ShowProtocolsCommand16; }
        }

        //-----------------------------------------------------------------
        public override void ExecuteDefault()
        {
            // Execute
            if (_guiModule != null)
            {
                // Not wrapped in a try, so exceptions from opening the window reach the caller.
                _guiModule.ShowProtocolsWindow();
            }
        }

        //-----------------------------------------------------------------
        public override bool Enabled
        {
            get
            {
                bool result;
                // Returns the base class's logged-user test unchanged: true only while a current
                // user exists.
                result = base.Enabled;

                return result;
            }
        }

        #endregion

    }
}
