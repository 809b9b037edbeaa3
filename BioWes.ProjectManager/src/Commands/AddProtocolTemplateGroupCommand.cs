/*
 * Ribbon command that asks for a new protocol template group name and passes it to the GUI module.
 * ExecuteDefault acts only when the module and its protocol storage exist. It opens
 * AddProtocolTemplateGroupDialog and, on OK, calls CreateNewProtocolTemplateGroup with the entered
 * group name. Any exception is shown through AppFramework.Face, and the command always reports
 * itself enabled.
 */
using System;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands.Standard;
using BioWes.ProjectManager.UserControls;

namespace BioWes.ProjectManager.Commands
{
    /// <summary>
    /// Provides methods for creating a new protocol template group. 
    /// </summary>
    internal class AddProtocolTemplateGroupCommand : StandardCommand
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
        /// Initializes a new instance of the AddProtocolTemplateGroupCommand class.
        /// </summary>
        /// <param name="guiModule">The GUI module.</param>
        /// <param name="appFramework">The application framework instance.</param>
        public AddProtocolTemplateGroupCommand(ProjectManagerGuiModule guiModule, IAppFramework appFramework)
        {
            // Held for ExecuteDefault; with a null module execution does nothing.
            this._guiModule = guiModule;
            // Required by the catch block, which reports errors through AppFramework.Face.
            AppFramework = appFramework;
        }

        #endregion

        #region standard command methods

        //-----------------------------------------------------------------
        public override string Title
        {
            get { return Resources.Messages.AddProtocolTemplateGroupCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTipTitle
        {
            // The tool tip heading reuses the title string.
            get { return Resources.Messages.AddProtocolTemplateGroupCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTip
        {
            get { return Resources.Messages.AddProtocolTemplateGroupCommand_ToolTip; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image LargeIcon
        {
            get { return Properties.Resources.AddProtocolTemplateGroupCommand32; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image SmallIcon
        {
            get { return Properties.Resources.AddProtocolTemplateGroupCommand16; }
        }

        //-----------------------------------------------------------------
        public override void ExecuteDefault()
        {
            // Show the dialog
            if (_guiModule != null && _guiModule.ProtocolStorage != null)
            {
                // The storage is only checked above, not used here, so the guard simply stops
                // execution when the module lacks storage.
                try
                {
                    // The dialog is built without arguments and disposed by the using block after
                    // it closes.
                    using (AddProtocolTemplateGroupDialog addProtocolTemplateGroupDialog = new AddProtocolTemplateGroupDialog())
                    {
                        // Creation happens only on OK; the group name is read while the dialog
                        // still exists, before the using block disposes it.
                        if (addProtocolTemplateGroupDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            _guiModule.CreateNewProtocolTemplateGroup(addProtocolTemplateGroupDialog.ProtocolTemplateGroupName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the dialog or from CreateNewProtocolTemplateGroup becomes
                    // an error box rather than leaving the command.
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
                // Always true; the module and storage checks happen only at execution time.
                result = true;

                return result;
            }
        }

        #endregion
    }
}
