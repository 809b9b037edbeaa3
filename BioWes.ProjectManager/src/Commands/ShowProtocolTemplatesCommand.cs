/*
 * Ribbon command that opens the protocol templates window through the GUI module. Enabled comes
 * unchanged from CommandRequiringLoggedUser, which requires a current user in
 * AppFramework.UserManager. ExecuteDefault calls ShowProtocolTemplatesWindow without catching
 * exceptions.
 */
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands.Standard;

namespace BioWes.ProjectManager.Commands
{
    /// <summary>
    /// Provides methods for showing the window for editing protocol templates. 
    /// </summary>
    public class ShowProtocolTemplatesCommand : CommandRequiringLoggedUser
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
        /// Initializes a new instance of the ShowProtocolTemplatesCommand class.
        /// </summary>
        /// <param name="guiModule">The GUI module.</param>
        /// <param name="appFramework">The application framework instance.</param>
        public ShowProtocolTemplatesCommand(ProjectManagerGuiModule guiModule, IAppFramework appFramework)
        {
            // A null module turns ExecuteDefault into a no-op; Enabled ignores it.
            this._guiModule = guiModule;
            // Must be assigned before Enabled is queried, since the inherited check reads
            // AppFramework.UserManager.CurrentUser.
            AppFramework = appFramework;
        }

        #endregion

        #region standard command methods

        //-----------------------------------------------------------------
        public override string Title
        {
            get { return Resources.Messages.ShowProtocolTemplatesCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTipTitle
        {
            // The tool tip heading reuses the title string.
            get { return Resources.Messages.ShowProtocolTemplatesCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTip
        {
            get { return Resources.Messages.ShowProtocolTemplatesCommand_ToolTip; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image LargeIcon
        {
            get { return Properties.Resources.ShowProtocolTemplatesCommand32; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image SmallIcon
        {
            get { return Properties.Resources.ShowProtocolTemplatesCommand16; }
        }

        //-----------------------------------------------------------------
        public override void ExecuteDefault()
        {
            // Execute
            if (_guiModule != null)
            {
                // There is no try block here, so an exception from opening the window propagates
                // to whoever invoked the command.
                _guiModule.ShowProtocolTemplatesWindow();
            }
        }

        //-----------------------------------------------------------------
        public override bool Enabled
        {
            get
            {
                bool result;
                // The result is the base class's logged-user test: true only when a current user
                // is set, independent of the module.
                result = base.Enabled;

                return result;
            }
        }

        #endregion

    }
}
