/*
 * Ribbon command that delegates protocol download to the GUI module. Enabled asks the module's
 * protocol storage whether downloading is possible. ExecuteDefault calls DownloadProtocol and
 * shows any exception through AppFramework.Face, so the storage decides availability and the
 * module does the work.
 */
using System;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands.Standard;

namespace BioWes.ProjectManager.Commands
{
    /// <summary>
    /// Provides methods for downloading a protocol. 
    /// </summary>
    internal class DownloadProtocolCommand : StandardCommand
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
        /// Initializes a new instance of the DownloadProtocolCommand class.
        /// </summary>
        /// <param name="guiModule">The GUI module.</param>
        /// <param name="appFramework">The application framework instance.</param>
        public DownloadProtocolCommand(ProjectManagerGuiModule guiModule, IAppFramework appFramework)
        {
            // Used by both Enabled and ExecuteDefault; a null module disables the command and
            // makes execution a no-op.
            this._guiModule = guiModule;
            // Needed by the catch block, which reports errors through AppFramework.Face.
            AppFramework = appFramework;
        }

        #endregion

        #region standard command methods

        //-----------------------------------------------------------------
        public override string Title
        {
            get { return Resources.Messages.DownloadProtocolCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTipTitle
        {
            // The tool tip heading reuses the title string.
            get { return Resources.Messages.DownloadProtocolCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTip
        {
            get { return Resources.Messages.DownloadProtocolCommand_ToolTip; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image LargeIcon
        {
            get { return Properties.Resources.DownloadProtocolCommand32; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image SmallIcon
        {
            get { return Properties.Resources.DownloadProtocolCommand16; }
        }

        //-----------------------------------------------------------------
        public override void ExecuteDefault()
        {
            // Execute
            if (_guiModule != null)
            {
                // Execution checks only that the module exists; the storage condition is applied
                // through Enabled.
                try
                {
                    // All download work, including any interaction it needs, happens inside the
                    // module.
                    _guiModule.DownloadProtocol();
                }
                catch (Exception ex)
                {
                    // Exceptions from DownloadProtocol are shown to the user instead of
                    // propagating.
                    AppFramework.Face.ShowException(Resources.Messages.MessageBoxHeader_Error, ex, true, System.Windows.Forms.MessageBoxButtons.OK);
                }
            }
        }

        //-----------------------------------------------------------------
        public override bool Enabled
        {
            get
            {
                bool result;
                // The && order matters: storage is read only when the module is non-null, and
                // CanDownloadProtocols is called only when the storage is non-null. A missing
                // module or storage therefore yields false instead of throwing.
                result = (_guiModule != null && _guiModule.ProtocolStorage != null && _guiModule.ProtocolStorage.CanDownloadProtocols());
                return result;
            }
        }

        #endregion
    }
}
