/*
 * Ribbon command that asks the GUI module to raise a selection of its currently marked protocol
 * template for editing. Enabled is true only while a template is marked. ExecuteDefault calls
 * RaiseProtocolTemplateSelection and shows any exception through AppFramework.Face.
 */
using System;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands.Standard;

namespace BioWes.ProjectManager.Commands
{
    /// <summary>
    /// Provides methods for selecting the protocol template for editing. 
    /// </summary>
    internal class SelectProtocolTemplateCommand : StandardCommand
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
        /// Initializes a new instance of the SelectProtocolTemplateCommand class.
        /// </summary>
        /// <param name="guiModule">The GUI module.</param>
        /// <param name="appFramework">The application framework instance.</param>
        public SelectProtocolTemplateCommand(ProjectManagerGuiModule guiModule, IAppFramework appFramework)
        {
            // The module holds the marked template and raises the selection; a null module
            // disables the command and makes execution a no-op.
            this._guiModule = guiModule;
            // Needed by the catch block, which reports errors through AppFramework.Face.
            AppFramework = appFramework;
        }

        #endregion

        #region standard command methods

        //-----------------------------------------------------------------
        public override string Title
        {
            get { return Resources.Messages.SelectProtocolTemplateCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTipTitle
        {
            // The tool tip heading reuses the title string.
            get { return Resources.Messages.SelectProtocolTemplateCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTip
        {
            get { return Resources.Messages.SelectProtocolTemplateCommand_ToolTip; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image LargeIcon
        {
            // The icons reuse the EditProtocolTemplateCommand resources.
            get { return Properties.Resources.EditProtocolTemplateCommand32; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image SmallIcon
        {
            get { return Properties.Resources.EditProtocolTemplateCommand16; }
        }

        //-----------------------------------------------------------------
        public override void ExecuteDefault()
        {
            // Execute
            if (_guiModule != null)
            {
                // Execution checks only the module; whether a template is marked is applied
                // through Enabled.
                try
                {
                    // The module decides what the selection carries and who receives it.
                    _guiModule.RaiseProtocolTemplateSelection();
                }
                catch (Exception ex)
                {
                    // An exception from handling the selection becomes an error box instead of
                    // leaving the command.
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
                // The module is checked before MarkedProtocolTemplate is read, so a missing module
                // gives false. Protocol storage plays no part in this condition.
                result = (_guiModule != null && _guiModule.MarkedProtocolTemplate != null);
                return result;
            }
        }

        #endregion
    }
}
