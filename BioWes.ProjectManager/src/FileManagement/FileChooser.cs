using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BioWes.DataLayer.Client;

namespace BioWes.ProjectManager.FileManagement
{
    /// <summary>
    /// This type supports the BioWes infrastructure and is not 
    /// intended to be used directly from your code.
    /// </summary>
    public class FileChooser : IFileChooser
    {
        /// <summary>
        /// Create a new instance of FileChooser.  This is an internal class
        /// invoked by FileManagerFactory.CreateFileChooser().
        /// </summary>
        internal FileChooser()
        {
            // A new chooser selects one file until Mode is changed.
            _options = new FileManagerOptions();
            _mode = FileSelectorMode.Single;
        }

        private IEnumerable<File> _files;
        private FileManagerOptions _options;
        private FileSelectorMode _mode;

        private File _selectedFile;
        private ICollection<File> _selectedFiles;
        private IWin32Window _dialogOwner;

        /// <summary>
        /// Gets detailed dialog options related to this dialog.
        /// </summary>
        public FileManagerOptions Options
        {
            get { return _options; }
        }

        /// <summary>
        /// Gets or sets the mode of files selection.
        /// </summary>
        public FileSelectorMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// Displays a common dialog box with a specified owner.
        /// </summary>
        /// <returns></returns>
        public DialogResult ShowDialog()
        {
            DialogResult result = DialogResult.Cancel;

            // The dialog is disposed on leaving this block, so its selection is copied into fields
            // before then.
            using (FileChooserDialog dialog = new FileChooserDialog())
            {
                dialog.DialogOwner = this._dialogOwner;
                dialog.Mode = this._mode;
                // AssignFiles must be called before ShowDialog: the dialog builds its tree by
                // enumerating this sequence.
                dialog.AssignFiles(this._files);
                result = dialog.ShowDialog();

                // Only OK keeps a selection; any other result clears both SelectedFile and
                // SelectedFiles, so a cancel never leaves an earlier choice visible.
                if (result == DialogResult.OK)
                {
                    _selectedFiles = dialog.SelectedFiles;
                    _selectedFile = dialog.SelectedFile;
                } else   
                {
                    ResetSelectedFiles();
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the file that was selected.
        /// </summary>
        public File SelectedFile
        {
            get { return _selectedFile; }
        }

        /// <summary>
        /// Gets the files that were selected.
        /// </summary>
        public ICollection<File> SelectedFiles
        {
            get { return _selectedFiles; }
        }

        /// <summary>
        /// Assigns files to the file manager.
        /// </summary>
        /// <param name="files"></param>
        public void AssignFiles(IEnumerable<File> files)
        {
            this._files = files;
        }
        
        /// <summary>
        /// Gets or sets the owner window for the dialog.
        /// </summary>
        public IWin32Window DialogOwner
        {
            get { return _dialogOwner; }
            set { _dialogOwner = value; }
        }

        /// <summary>
        /// Leaves both results null, not an empty collection, so callers must check for null after
        /// a cancel.
        /// </summary>
        private void ResetSelectedFiles()
        {
            _selectedFile = null;
            _selectedFiles = null;
        }

    }
}
