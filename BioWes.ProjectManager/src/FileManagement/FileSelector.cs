/*
 * Lets the user pick files through a Windows Forms dialog and turns each chosen path into a File
 * holding the full path and a second, shorter name. ShowDialog branches on Mode: Single and Multi
 * use an open-file dialog, while Hierarchic uses a folder browser whose files are gathered
 * recursively and named relative to that folder. Each successful call replaces both SelectedFile
 * and SelectedFiles, and in all three modes a cancelled dialog clears them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using BioWes.DataLayer.Client;
using File = BioWes.DataLayer.Client.File;

namespace BioWes.ProjectManager.FileManagement
{
    #region FilerSelector.

    internal class FileSelector : IFileSelector
    {
        /// <summary>
        /// Created in the constructor; Options has no setter, so this instance is the one every
        /// dialog reads.
        /// </summary>
        private FileManagerOptions _options = null;
        private FileSelectorMode _mode = FileSelectorMode.Single;
        private File _selectedFile = null;
        /// <summary>
        /// Never null after construction, because ResetSelectedFiles and each successful dialog
        /// assign a fresh list, so SelectedFiles can be enumerated before any dialog has run.
        /// </summary>
        private List<File> _selectedFiles = null;
        private IWin32Window _dialogOwner = null;

        /// <summary>
        /// Gets the options.
        /// </summary>
        public FileManagerOptions Options
        {
            get { return _options; }
        }

        public FileSelectorMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// Runs a dialog box.
        /// </summary>
        public DialogResult ShowDialog()
        {
            // Stays Cancel if Mode holds none of the three handled values; then no dialog opens
            // and the previous selection is kept.
            DialogResult result = DialogResult.Cancel;

            if (_mode == FileSelectorMode.Single)
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.InitialDirectory = _options.InitialDirectory;
                    dialog.Filter = _options.Filter;
                    dialog.Multiselect = false;

                    result = dialog.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        // With ReplaceFullPath the second name drops the folders: PathReplacement
                        // "data" and a pick of C:\x\y.csv give "data/y.csv".
                        if (_options.ReplaceFullPath)
                        {
                            FileInfo fi = new FileInfo(dialog.FileName);
                            _selectedFile = new File(dialog.FileName, _options.PathReplacement + "/" + fi.Name);
                        }
                        else
                            _selectedFile = new File(dialog.FileName);

                        // Single mode still fills the list, so SelectedFiles reads the same way in
                        // every mode.
                        _selectedFiles = new List<File>();
                        _selectedFiles.Add(_selectedFile);
                    }
                    else
                        ResetSelectedFiles();
                }
            }
            else if (_mode == FileSelectorMode.Multi)
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.InitialDirectory = _options.InitialDirectory;
                    dialog.Filter = _options.Filter;
                    dialog.Multiselect = true;

                    result = dialog.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        _selectedFiles = new List<File>();

                        foreach (string fileName in dialog.FileNames)
                        {
                            if (_options.ReplaceFullPath)
                            {
                                FileInfo fi = new FileInfo(fileName);
                                _selectedFiles.Add(new File(fileName, _options.PathReplacement + "/" + fi.Name));
                            }
                            else
                                _selectedFiles.Add(new File(fileName));
                        }

                        // SelectedFile mirrors the first entry of the list.
                        _selectedFile = _selectedFiles[0];
                    }
                    else
                        ResetSelectedFiles();
                }
            }
            else if (_mode == FileSelectorMode.Hierarchic)
            {
                // This mode sets neither InitialDirectory nor Filter, so every file in the chosen
                // tree is taken whatever the options say.
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                {
                    result = dialog.ShowDialog();

                    if (result == DialogResult.OK)
                    {
                        _selectedFiles = new List<File>();
                        List<string> files = GetAllTheFilesInDirectory(dialog.SelectedPath);

                        foreach (string fileName in files)
                        {
                            _selectedFiles.Add(new File(fileName, GetRelativePath(fileName, dialog.SelectedPath, _options.KeepRootDirectory)));
                        }

                        // An empty folder tree leaves the list empty and SelectedFile null.
                        _selectedFile = _selectedFiles.Count > 0 ? _selectedFiles[0] : null;
                    }
                    else
                        ResetSelectedFiles();
                }
            }//hierarchic

            return result;
        }

        public File SelectedFile
        {
            get { return _selectedFile; }
        }

        public ICollection<File> SelectedFiles
        {
            get { return _selectedFiles; }
        }

        public IWin32Window DialogOwner
        {
            get 
            { return _dialogOwner; }
            set
            { _dialogOwner = value; }
        }

        internal FileSelector()
        {
            _options = new FileManagerOptions(); 
            ResetSelectedFiles();
        }

        private void ResetSelectedFiles()
        {
            _selectedFile = null;
            _selectedFiles = new List<File>();
        }

        /// <summary>
        /// Walks the tree depth first: a folder's own files come before those of its subfolders,
        /// each subfolder taken in the order Directory.GetDirectories returns it.
        /// </summary>
        private static List<string> GetAllTheFilesInDirectory(string directory)
        {
            List<string> result = new List<string>();

            string[] files;
            string[] subdirectories;
            try
            {
                files = Directory.GetFiles(directory, "*.*", SearchOption.TopDirectoryOnly);
                subdirectories = Directory.GetDirectories(directory);
            }
            catch (UnauthorizedAccessException)
            {
                // A folder the user may not read is skipped together with its contents.
                return result;
            }

            for (int i = 0; i < files.Length; i++)
            {
                result.Add(files[i]);
            }

            foreach (string subdirectory in subdirectories)
            {
                result.AddRange(GetAllTheFilesInDirectory(subdirectory));
            }

            return result;
        }

        /// <summary>
        /// Builds the name stored beside the full path: directory C:\Data and file C:\Data\a\b.txt
        /// give a\b.txt, or Data/a\b.txt when keepRootDirectory is set.
        /// </summary>
        private static string GetRelativePath(string fileName, string directoryName, bool keepRootDirectory)
        {
            
            Uri file = new Uri(fileName);
            string dir = directoryName;

            // A trailing separator makes Uri treat the folder as a directory; without it
            // MakeRelativeUri would resolve against the parent and give Data\a\b.txt.
            if (!dir.EndsWith("" + Path.DirectorySeparatorChar))
                directoryName += Path.DirectorySeparatorChar;

            Uri folder = new Uri(directoryName);
            // MakeRelativeUri returns an escaped, slash-separated path; the slashes become the
            // platform separator and unescaping turns, for example, a%20b back into a space.
            string result = Uri.UnescapeDataString(
                folder.MakeRelativeUri(file).ToString().Replace(
                    '/',
                    Path.DirectorySeparatorChar)
                );

            if (keepRootDirectory)
            {
                // DirectoryInfo.Name on the separator-terminated path still yields the last folder
                // name, Data in the example above.
                DirectoryInfo fi = new DirectoryInfo(directoryName);
                result = fi.Name + "/" + result;
            }

            return result; 
        }

        
    }

    #endregion //FilerSelector.
}
