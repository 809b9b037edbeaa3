using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using BioWes.DataLayer.Client;

namespace BioWes.ProjectManager.FileManagement
{
    /// <summary>
    /// This type supports the BioWes infrastructure and is not 
    /// intended to be used directly from your code.
    /// </summary>
    public partial class FileChooserDialog : XtraForm, IFileChooser
    {
        private FileManagerOptions _options = new FileManagerOptions();
        private FileSelectorMode _mode;
        private ICollection<File> _selectedFiles;

        #region Constructor

        /// <summary>
        /// Construct new instance.
        /// </summary>
        public FileChooserDialog() {
            InitializeComponent();
        }
        #endregion

        private void fileChooserControl1_DoubleClick(object sender, EventArgs e)
        {
            // A double-click confirms the dialog exactly as the OK button does, including
            // returning OK.
            this.okButton.PerformClick();
        }

        private void FileChooserDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The selection is read here, while the tree still exists. This happens on every
            // close, Cancel included, and FileChooser discards it unless the result was OK.
            _selectedFiles = this.fileChooserControl1.SelectedFiles;
        }

        #region Public properties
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
            set
            {
               // Passed on to the control so the tree's multi-select setting follows the mode.
               _mode = value;
               this.fileChooserControl1.Mode = value;
            }
        }

        public File SelectedFile
        {
            get
            {
                // Returns the first node in selection order, or null when nothing or only folders
                // were selected.
                if (_selectedFiles != null && _selectedFiles.Count > 0)
                {
                    return _selectedFiles.ElementAt(0);
                }
                return null;
            }
        }

        public ICollection<File> SelectedFiles
        {
            get { return _selectedFiles; }
        }

        #endregion

        #region Public methods        

        /// <summary>
        /// Assigns files to the file manager.
        /// </summary>
        /// <param name="files"></param>
        public void AssignFiles(IEnumerable<File> files)
        {
            fileChooserControl1.AssignFiles(files);
        }

        /// <summary>
        /// Gets or sets the owner window for the dialog.
        /// </summary>
        public IWin32Window DialogOwner
        {
            get { return this.Owner; }
            set
            {
                // An owner that is not a Form is ignored, and the getter then still returns the
                // previous owner.
                if (value is Form)
                {
                    this.Owner = (Form)value;
                }
            }
        }

        #endregion

        #region IFileChooser members explicit implementation

        DialogResult IFileChooser.ShowDialog()
        {
            // Explicit implementation so the interface call goes to the modal Form.ShowDialog.
            return this.ShowDialog();
        }

        #endregion

        private void FileChooserDialog_DoubleClick(object sender, EventArgs e)
        {
        }
    }
}
