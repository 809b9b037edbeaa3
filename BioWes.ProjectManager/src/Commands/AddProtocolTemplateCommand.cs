/*
 * Ribbon command that asks for a new protocol template name and hands it to the GUI module.
 * ExecuteDefault runs only when the module and its protocol storage both exist. It shows
 * AddProtocolTemplateDialog and, on OK, calls CreateNewProtocolTemplate with the entered name; any
 * exception is shown through AppFramework.Face. The command always reports itself enabled.
 */
using System;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands.Standard;
using BioWes.ProjectManager.UserControls;

namespace BioWes.ProjectManager.Commands
{
    /// <summary>
    /// Provides methods for creating a new protocol template. 
    /// </summary>
    internal class AddProtocolTemplateCommand : StandardCommand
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
        /// Initializes a new instance of the AddProtocolTemplateCommand class.
        /// </summary>
        /// <param name="guiModule">The GUI module.</param>
        /// <param name="appFramework">The application framework instance.</param>
        public AddProtocolTemplateCommand(ProjectManagerGuiModule guiModule, IAppFramework appFramework)
        {
            // Held for ExecuteDefault; a null module turns execution into a no-op.
            this._guiModule = guiModule;
            // Needed by the catch block in ExecuteDefault, which reports errors through
            // AppFramework.Face.
            AppFramework = appFramework;
        }

        #endregion

        #region standard command methods

        //-----------------------------------------------------------------
        public override string Title
        {
            get { return Resources.Messages.AddProtocolTemplateCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTipTitle
        {
            // The tool tip heading reuses the title string.
            get { return Resources.Messages.AddProtocolTemplateCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTip
        {
            get { return Resources.Messages.AddProtocolTemplateCommand_ToolTip; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image LargeIcon
        {
            get { return Properties.Resources.AddProtocolTemplateCommand32; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image SmallIcon
        {
            get { return Properties.Resources.AddProtocolTemplateCommand16; }
        }

        //-----------------------------------------------------------------
        public override void ExecuteDefault()
        {
            // Show the dialog
            if (_guiModule != null && _guiModule.ProtocolStorage != null)
            {
                // The storage is checked above but not passed on; that check only blocks execution
                // when the module has no storage.
                try
                {
                    // The dialog takes no arguments and is disposed by the using block once it
                    // closes.
                    using (AddProtocolTemplateDialog addProtocolTemplateDialog = new AddProtocolTemplateDialog())
                    {
                        // Only OK leads to creation; the name is read after the dialog closes but
                        // before it is disposed.
                        if (addProtocolTemplateDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            _guiModule.CreateNewProtocolTemplate(addProtocolTemplateDialog.ProtocolTemplateName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the dialog or from CreateNewProtocolTemplate is shown to
                    // the user instead of propagating.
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
                // Returns true unconditionally, so the presence of the module and storage is
                // tested only inside ExecuteDefault.
                result = true;

                return result;
            }
        }

        #endregion
    }
}
