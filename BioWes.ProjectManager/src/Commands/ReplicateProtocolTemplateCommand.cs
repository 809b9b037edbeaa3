/*
 * Ribbon command that replicates the protocol template currently marked in the GUI module. Enabled
 * needs the module, its protocol storage and a marked template, and then asks the storage whether
 * that template can be replicated. ExecuteDefault checks module and storage again, calls
 * ReplicateSelectedProtocolTemplate, and shows any exception through AppFramework.Face.
 */
using System;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands.Standard;

namespace BioWes.ProjectManager.Commands
{
    /// <summary>
    /// Provides methods for replicating the selected protocol template. 
    /// </summary>
    internal class ReplicateProtocolTemplateCommand : StandardCommand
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
        /// Initializes a new instance of the ReplicateProtocolTemplateCommand class.
        /// </summary>
        /// <param name="guiModule">The GUI module.</param>
        /// <param name="appFramework">The application framework instance.</param>
        public ReplicateProtocolTemplateCommand(ProjectManagerGuiModule guiModule, IAppFramework appFramework)
        {
            // Provides the storage and the marked template; when null, Enabled returns false and
            // ExecuteDefault does nothing.
            this._guiModule = guiModule;
            // Needed by the catch block, which reports errors through AppFramework.Face.
            AppFramework = appFramework;
        }

        #endregion

        #region standard command methods

        //-----------------------------------------------------------------
        public override string Title
        {
            get { return Resources.Messages.ReplicateProtocolTemplateCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTipTitle
        {
            // The tool tip heading reuses the title string.
            get { return Resources.Messages.ReplicateProtocolTemplateCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTip
        {
            get { return Resources.Messages.ReplicateProtocolTemplateCommand_ToolTip; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image LargeIcon
        {
            get { return Properties.Resources.ReplicateProtocolTemplateCommand32; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image SmallIcon
        {
            get { return Properties.Resources.ReplicateProtocolTemplateCommand16; }
        }

        //-----------------------------------------------------------------
        public override void ExecuteDefault()
        {
            // Execute
            if (_guiModule != null && _guiModule.ProtocolStorage != null)
            {
                // Execution does not re-check the marked template; that condition is applied
                // through Enabled.
                try
                {
                    // The module decides which template is replicated; the command passes no
                    // argument.
                    _guiModule.ReplicateSelectedProtocolTemplate();
                }
                catch (Exception ex)
                {
                    // A replication exception becomes an error box instead of escaping the
                    // command.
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
                // Left-to-right && ensures CanReplicateProtocolTemplate only receives a non-null
                // template and is only called on a non-null storage. For example, a marked
                // template with no storage gives false without any call.
                result = (_guiModule != null && _guiModule.ProtocolStorage != null && _guiModule.MarkedProtocolTemplate != null &&
                    _guiModule.ProtocolStorage.CanReplicateProtocolTemplate(_guiModule.MarkedProtocolTemplate));
                return result;
            }
        }

        #endregion
    }
}
