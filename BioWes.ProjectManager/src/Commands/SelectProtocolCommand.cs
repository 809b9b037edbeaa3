/*
 * Ribbon command that asks the GUI module to raise a selection of its currently marked protocol
 * for editing. Enabled depends only on a protocol being marked. ExecuteDefault calls
 * RaiseProtocolSelection and shows any exception through AppFramework.Face.
 */
using System;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands.Standard;

namespace BioWes.ProjectManager.Commands
{
    /// <summary>
    /// Provides methods for selecting the protocol for editing. 
    /// </summary>
    internal class SelectProtocolCommand : StandardCommand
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
        /// Initializes a new instance of the SelectProtocolCommand class.
        /// </summary>
        /// <param name="guiModule">The GUI module.</param>
        /// <param name="appFramework">The application framework instance.</param>
        public SelectProtocolCommand(ProjectManagerGuiModule guiModule, IAppFramework appFramework)
        {
            // The module holds the marked protocol and raises the selection; with a null module
            // the command is disabled and does nothing.
            this._guiModule = guiModule;
            // Needed by the catch block, which reports errors through AppFramework.Face.
            AppFramework = appFramework;
        }

        #endregion

        #region standard command methods

        //-----------------------------------------------------------------
        public override string Title
        {
            get { return Resources.Messages.SelectProtocolCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTipTitle
        {
            // The tool tip heading reuses the title string.
            get { return Resources.Messages.SelectProtocolCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTip
        {
            get { return Resources.Messages.SelectProtocolCommand_ToolTip; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image LargeIcon
        {
            // The icons come from the EditProtocolCommand resources rather than resources named
            // after this command.
            get { return Properties.Resources.EditProtocolCommand32; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image SmallIcon
        {
            get { return Properties.Resources.EditProtocolCommand16; }
        }

        //-----------------------------------------------------------------
        public override void ExecuteDefault()
        {
            // Execute
            if (_guiModule != null)
            {
                // Execution checks only the module; the marked-protocol requirement is applied
                // through Enabled.
                try
                {
                    // The module decides what the selection carries and who is notified.
                    _guiModule.RaiseProtocolSelection();
                }
                catch (Exception ex)
                {
                    // Exceptions raised while handling the selection are shown instead of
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
                // The module is tested first so MarkedProtocol is never read on null. Unlike the
                // replicate commands, no protocol storage is required here.
                result = (_guiModule != null && _guiModule.MarkedProtocol != null);
                return result;
            }
        }

        #endregion
    }
}
