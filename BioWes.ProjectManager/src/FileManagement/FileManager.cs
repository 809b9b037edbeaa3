using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using BioWes.DataLayer.Client;


namespace BioWes.ProjectManager.FileManagement
{
    /// <summary>
    /// This type supports the BioWes infrastructure and is not 
    /// intended to be used directly from your code.
    /// </summary>
    public class FileManager : IFileManager
    {
        private FileManagerOptions _options;
        private FileManagerMode _mode;
        private IWin32Window _dialogOwner;

        #region Constructor

        /// <summary>
        /// Create a new instance of FileManager.  This is an internal class
        /// invoked by FileManagerFactory.CreateFileManager().
        /// </summary>
        internal FileManager()
        {
            _options = new FileManagerOptions();
            _mode = FileManagerMode.Standard;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets detailed dialog options related to this dialog.
        /// </summary>
        public FileManagerOptions Options
        {
            get { return _options; }
        }

        /// <summary>
        /// Gets or sets the mode of file manager.
        /// </summary>
        public FileManagerMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// Gets files that are in the file manager.
        /// </summary>
        public ObservableCollection<File> Files
        {
            get { return _files; }
        }
        /// <summary>
        /// Always non-null. AssignFiles replaces this instance, so handlers attached to an earlier
        /// Files value stop seeing changes.
        /// </summary>
        private PausableObservableCollection<File> _files = new PausableObservableCollection<File>();
        #endregion


        #region Public methods

        /// <summary>
        /// Displays a common dialog box with a specified owner.
        /// </summary>
        /// <returns></returns>
        public DialogResult ShowDialog()
        {
            FileManagerDialog dialog = new FileManagerDialog();
            if (_dialogOwner is Form)
            {
                dialog.Owner = (Form)_dialogOwner;
            }

            dialog.Mode = _mode;
            // The dialog works on the live collection.
            if(_files != null)
            {
                dialog.AssignFiles(_files);
            }
            DialogResult result = dialog.ShowDialog();

            // Changes are applied only on OK. Removals run before additions, so a file that was
            // both removed and re-added ends up present, at the end of the collection.
            if (result == DialogResult.OK)
            {
                foreach (File file in dialog.RemovedFiles)
                {
                    _files.Remove(file);
                }
                foreach (File file in dialog.AddedFiles)
                {
                    _files.Add(file);
                }
            }
            return result;
        }

        /// <summary>
        /// Assigns files to the file manager.
        /// </summary>
        /// <param name="files"></param>
        public void AssignFiles(IEnumerable<File> files) {
            // Events are suppressed while the collection is filled; a caller holding the old Files
            // value is not notified of the swap.
            _files = new PausableObservableCollection<File>();
            _files.SuppressEvents = true;
            foreach (File f in files)
            {
                _files.Add(f);
            }
            // Events are turned back on after the fill. Items added while they were off raise no
            // notifications.
            _files.SuppressEvents = false;
        }

        /// <summary>
        /// Gets or sets the owner window for the dialog.
        /// </summary>
        public IWin32Window DialogOwner 
        {
            get { return _dialogOwner; }
            set { _dialogOwner = value; }
        }
        
        #endregion
    }
}
