/*
 * Ribbon command that asks the GUI module to raise a selection of its currently marked protocol
 * template group for editing. Enabled is true only while a group is marked. ExecuteDefault calls
 * RaiseProtocolTemplateGroupSelection and shows any exception through AppFramework.Face.
 */
using System;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands.Standard;

namespace BioWes.ProjectManager.Commands
{
    /// <summary>
    /// Provides methods for selecting the protocol template group for editing. 
    /// </summary>
    internal class SelectProtocolTemplateGroupCommand : StandardCommand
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
        /// Initializes a new instance of the SelectProtocolTemplateGroupCommand class.
        /// </summary>
        /// <param name="guiModule">The GUI module.</param>
        /// <param name="appFramework">The application framework instance.</param>
        public SelectProtocolTemplateGroupCommand(ProjectManagerGuiModule guiModule, IAppFramework appFramework)
        {
            // The module holds the marked group and raises the selection; a null module leaves the
            // command disabled and execution empty.
            this._guiModule = guiModule;
            // Needed by the catch block, which reports errors through AppFramework.Face.
            AppFramework = appFramework;
        }

        #endregion

        #region standard command methods

        //-----------------------------------------------------------------
        public override string Title
        {
            get { return Resources.Messages.SelectProtocolTemplateGroupCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTipTitle
        {
            // The tool tip heading reuses the title string.
            get { return Resources.Messages.SelectProtocolTemplateGroupCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTip
        {
            get { return Resources.Messages.SelectProtocolTemplateGroupCommand_ToolTip; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image LargeIcon
        {
            // The icons reuse the EditProtocolTemplateGroupCommand resources.
            get { return Properties.Resources.EditProtocolTemplateGroupCommand32; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image SmallIcon
        {
            get { return Properties.Resources.EditProtocolTemplateGroupCommand16; }
        }

        //-----------------------------------------------------------------
        public override void ExecuteDefault()
        {
            // Execute
            if (_guiModule != null)
            {
                // Execution checks only the module; the marked-group requirement is applied
                // through Enabled.
                try
                {
                    // The module decides what the selection carries and who is notified of it.
                    _guiModule.RaiseProtocolTemplateGroupSelection();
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
                // The module is tested before MarkedProtocolTemplateGroup is read, so a missing
                // module yields false. No protocol storage is needed for this command.
                result = (_guiModule != null && _guiModule.MarkedProtocolTemplateGroup != null);
                return result;
            }
        }

        #endregion
    }
}
