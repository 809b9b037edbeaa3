/*
 * Ribbon command that creates a protocol from a template held in the GUI module's protocol
 * storage. ExecuteDefault first scans the storage's templates for a completed one. Only if it
 * finds one does it open AddProtocolDialog over the same storage, and on OK it passes the chosen
 * template, the entered name and the dialog's source protocols to CreateNewProtocolFromTemplate.
 * With no completed template it shows an information box instead, and any exception along the way
 * is reported through AppFramework.Face.
 */
using System;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands.Standard;
using BioWes.ProjectManager.UserControls;
using BioWes.DataLayer.Client;
using System.Windows.Forms;

namespace BioWes.ProjectManager.Commands
{
    /// <summary>
    /// Provides methods for creating a new protocol. 
    /// </summary>
    internal class AddProtocolCommand : StandardCommand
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
        /// Initializes a new instance of the AddProtocolCommand class.
        /// </summary>
        /// <param name="guiModule">The GUI module.</param>
        /// <param name="appFramework">The application framework instance.</param>
        public AddProtocolCommand(ProjectManagerGuiModule guiModule, IAppFramework appFramework)
        {
            // The GUI module is the only route to the protocol storage and to protocol creation;
            // when it is null, ExecuteDefault does nothing.
            this._guiModule = guiModule;
            // Must be set here because ExecuteDefault shows both its information message and
            // caught exceptions through AppFramework.Face.
            AppFramework = appFramework;
        }

        #endregion

        #region standard command methods

        //-----------------------------------------------------------------
        public override string Title
        {
            get { return Resources.Messages.AddProtocolCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTipTitle
        {
            // The tool tip heading reuses the command's title string rather than having its own
            // resource.
            get { return Resources.Messages.AddProtocolCommand_Title; }
        }

        //-----------------------------------------------------------------
        public override string ToolTip
        {
            get { return Resources.Messages.AddProtocolCommand_ToolTip; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image LargeIcon
        {
            get { return Properties.Resources.AddProtocolCommand32; }
        }

        //-----------------------------------------------------------------
        public override System.Drawing.Image SmallIcon
        {
            get { return Properties.Resources.AddProtocolCommand16; }
        }

        //-----------------------------------------------------------------
        public override void ExecuteDefault()
        {
            // Show a dialog for selecting the template
            if (_guiModule != null && _guiModule.ProtocolStorage != null)
            {
                // One try covers the template scan, the dialog and the creation call, so an
                // exception from any of them appears as an error box instead of leaving the
                // command.
                try
                {
                    bool haveTemplatesToSelectFrom = false;
                    // A null template collection is treated like an empty one: the flag stays
                    // false and the information message is shown.
                    if (_guiModule.ProtocolStorage.ProtocolTemplates != null)
                    {
                        foreach (ProtocolTemplate protocolTemplate in _guiModule.ProtocolStorage.ProtocolTemplates)
                        {
                            // Only completed templates count. For example, a storage holding one
                            // incomplete and one completed template sets the flag on the second
                            // and stops, while two incomplete templates leave it false.
                            if (protocolTemplate.IsCompleted)
                            {
                                haveTemplatesToSelectFrom = true;
                                break;
                            }
                        }
                    }

                    if (haveTemplatesToSelectFrom)
                    {
                        // The using block disposes the dialog whether or not the user confirms it.
                        using (AddProtocolDialog addProtocolDialog = new AddProtocolDialog(_guiModule.ProtocolStorage))
                        {
                            if (addProtocolDialog.ShowDialog() == DialogResult.OK)
                            {
                                // Creation runs only on OK; any other dialog result skips it.
                                _guiModule.CreateNewProtocolFromTemplate(addProtocolDialog.SelectedTemplate, addProtocolDialog.ProtocolName, addProtocolDialog.SourceProtocols);
                            }
                        }
                    }
                    else
                    {
                        // Reached when no completed template exists, so the user is told why no
                        // dialog appears.
                        AppFramework.Face.ShowMessageBox(Resources.Messages.AddProtocolCommand_NoTemplatesAvailable, Resources.Messages.MessageBoxHeader_Info, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch (Exception ex)
                {
                    AppFramework.Face.ShowException(Resources.Messages.MessageBoxHeader_Error, ex, true, MessageBoxButtons.OK);
                }
            }
        }

        //-----------------------------------------------------------------
        public override bool Enabled
        {
            get
            {
                bool result;
                // Always enabled; whether a usable template exists is decided only when the
                // command runs.
                result = true;

                return result;
            }
        }

        #endregion
    }
}
