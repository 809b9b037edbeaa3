/*
 * Turns a flat sequence of File objects into a folder tree shown in a DevExpress TreeList.
 * GetObjectTree splits each file's Path into segments: it reuses or creates a MyFolder for every
 * segment but the last, and puts a MyFile leaf for the last one. AddOrdered keeps every level with
 * folders first and files after them, each group sorted by name. RebuildNodeTree clears the
 * TreeList and appends nodes recursively, storing each MyItem in the node's Tag. The selection
 * getter, the focus search and the state-image handler all read that Tag back. Mode switches the
 * list between single and multiple selection, and double-clicks are passed on through this
 * control's own DoubleClick event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using log4net;
using BioWes.DataLayer.Client;
using DevExpress.XtraTreeList.Nodes;

namespace BioWes.ProjectManager.FileManagement
{
    public partial class FileChooserControl : DevExpress.XtraEditors.XtraUserControl
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(FileChooserControl));

        private IEnumerable<File> _files;
        private FileSelectorMode _mode;

        public FileChooserControl()
        {
            InitializeComponent();
        }

        #region Public properties

        /// <summary>
        /// Builds a new list on each call and keeps only selected nodes whose Tag is a MyFile, so
        /// selected folders are left out; with nothing selected the result is an empty list, not
        /// null.
        /// </summary>
        public List<File> SelectedFiles
        {
            get
            {
                List<File> files = new List<File>();
                if (treeList1.Selection != null)
                {
                    foreach (TreeListNode node in treeList1.Selection)
                    {
                        MyFile mf = node.Tag as MyFile;
                        if (mf != null)
                        {
                            files.Add(mf.File);
                        }
                    }
                }
                return files;
            }
        }

        /// <summary>
        /// Gets or sets the mode of files selection.
        /// </summary>
        public FileSelectorMode Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                // Only Multi turns multiple selection on; Single or any other value turns it off.
                if (_mode == FileSelectorMode.Multi)
                {
                    treeList1.OptionsSelection.MultiSelect = true;
                } else
                {
                    treeList1.OptionsSelection.MultiSelect = false;
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Assigns files to the file manager.
        /// </summary>
        /// <param name="files"></param>
        public void AssignFiles(IEnumerable<File> files)
        {
            _files = files;
            // Every level is expanded so all files are visible. The first root node gets focus: by
            // the ordering, that is the first folder by name, or the first file if the top level
            // has no folders.
            RebuildNodeTree();
            treeList1.ExpandAll();

            if (treeList1.Nodes.Count > 0)
            {
                treeList1.FocusedNode = treeList1.Nodes.FirstNode;
            }
        }
        #endregion

        private void RebuildNodeTree()
        {
            RebuildNodeTree(GetObjectTree(_files), null);
        }

        private void RebuildNodeTree(File selectedFile)
        {
            RebuildNodeTree(GetObjectTree(_files), selectedFile);
        }

        /// <summary>
        /// When selectedFile is given, every root is searched after the rebuild and the node
        /// holding that file gets focus; files are compared with ==.
        /// </summary>
        private void RebuildNodeTree(List<MyItem> objectTree, File selectedFile)
        {
            // using BeginInit and EndInit for performance gain
            treeList1.BeginInit();
            treeList1.Nodes.Clear();
            foreach (MyItem directoryObject in objectTree)
            {
                AppendNode(directoryObject, null);
            }
            treeList1.EndInit();

            if (selectedFile != null)
            {
                foreach (TreeListNode node in treeList1.Nodes)
                {
                    TryFocusNode(node, selectedFile);
                }
            }
        }

        /// <summary>
        /// A MyFile node ends the descent whether or not it matches, while other nodes are searched
        /// through their children; if several nodes match, the last one visited keeps the focus.
        /// </summary>
        private void TryFocusNode(TreeListNode node, File fileToFocus)
        {
            MyFile nodeFile = node.Tag as MyFile;
            if (nodeFile != null)
            {
                if (nodeFile.File == fileToFocus)
                {
                    treeList1.FocusedNode = node;
                }
                return;
            }

            if (node.Nodes != null)
            {
                foreach (TreeListNode childNode in node.Nodes)
                {
                    TryFocusNode(childNode, fileToFocus);
                }
            }
        }

        private TreeListNode AppendNode(MyItem item, TreeListNode parent)
        {
            // The single cell value is the item's Name, which feeds the one "Name" column.
            TreeListNode node = treeList1.AppendNode(new object[] { item.Name }, parent);
            node.Tag = item;

            if (item is MyFolder)
            {
                MyFolder directoryNode = item as MyFolder;
                foreach (MyItem subdirectoryNode in directoryNode.SubItems)
                    AppendNode(subdirectoryNode, node);
            }
            return node;
        }

        #region TreeList control event handlers

        /// <summary>
        /// Index 0 is the "folder1" image and index 1 the "file1" image in the image collection the
        /// designer attaches as StateImageList.
        /// </summary>
        private void TreeList1_GetStateImage(object sender, GetStateImageEventArgs e)
        {
            if (e.Node.Tag == null) return;
            if (e.Node.Tag is MyFolder)
            {
                e.NodeImageIndex = 0;
            } else if (e.Node.Tag is MyFile)
            {
                e.NodeImageIndex = 1;
            }
        }

        #endregion

        #region GetObjectTree

        /// <summary>
        /// For example, "data\run1/a.txt" splits into ["data", "run1", "a.txt"], creating folders
        /// "/data" and "/data/run1" and then file a.txt inside run1; a later "data/b.txt" reuses
        /// "data" through FindFolder. Empty entries are dropped, so leading or doubled separators
        /// are ignored, and a path made only of separators adds nothing.
        /// </summary>
        private static List<MyItem> GetObjectTree(IEnumerable<File> files)
        {
            List<MyItem> tree = new List<MyItem>();

            foreach (File f in files)
            {
                string[] pathSep = new string[] { "/", "\\" };
                string[] path = f.Path.Split(pathSep, StringSplitOptions.RemoveEmptyEntries);

                MyFolder previousFolder = null;
                for (int i = 0; i < path.Length; i++)
                {
                    // If it is the last, then put file
                    if (i == path.Length - 1)
                    {
                        List<MyItem> list = null;
                        if (previousFolder != null)
                        {
                            list = previousFolder.SubItems;
                        }
                        else
                        {
                            list = tree;
                        }

                        MyFile thisFile = new MyFile(f, path[i]);
                        AddOrdered(thisFile, list);
                    }
                    else
                    {
                        List<MyItem> list = null;
                        if (previousFolder != null)
                        {
                            list = previousFolder.SubItems;
                        }
                        else
                        {
                            list = tree;
                        }

                        MyFolder existingFolder;
                        bool found = FindFolder(list, path[i], out existingFolder);
                        if (found)
                        {
                            previousFolder = existingFolder;
                        }
                        else
                        {
                            // The stored folder path always uses "/" and starts with one,
                            // whichever separator the source path used.
                            string pathToFolder = String.Empty;
                            for (int endIndex = 0; endIndex <= i; endIndex++)
                            {
                                pathToFolder += "/" + path[endIndex];
                            }
                            MyFolder folder = new MyFolder(path[i], pathToFolder);
                            AddOrdered(folder, list);
                            previousFolder = folder;
                        }
                    }
                }
            }

            return tree;
        }

        /// <summary>
        /// An item already in the list by Equals is skipped. For a file the scan runs back from the
        /// end and stops at a folder or at a file with a smaller name: adding y.txt to [A/, x.txt,
        /// z.txt] stops at x.txt and gives [A/, x.txt, y.txt, z.txt]. A file whose name equals an
        /// existing file's name is placed before it.
        /// </summary>
        private static void AddOrdered(MyItem item, List<MyItem> list)
        {
            if (list.Contains(item)) return;

            if (item is MyFolder)
            {
                int i = 0;
                foreach (MyItem ci in list)
                {
                    // A folder goes before the first file or the first folder with a greater name:
                    // adding A/ to [B/, C/, f.txt] inserts it at 0.
                    if (ci is MyFile || item.Name.CompareTo(ci.Name) < 0)
                    {
                        break;
                    }
                    i++;
                }
                list.Insert(i, item);
            }
            else if (item is MyFile)
            {
                int i = list.Count - 1;
                for (; i >= 0; i--)
                {
                    if (list[i] is MyFolder || item.Name.CompareTo(list[i].Name) > 0)
                    {
                        break;
                    }
                }
                list.Insert(i + 1, item);
            }
        }

        /// <summary>
        /// Only MyFolder entries with exactly the same name count, so a file of that name does not
        /// stop a folder from being created beside it.
        /// </summary>
        private static bool FindFolder(List<MyItem> list, String name, out MyFolder folder)
        {
            // Remember: path can contain directories and files.
            foreach (MyItem obj in list)
            {
                MyFolder thisFolder = obj as MyFolder;
                if (thisFolder != null && thisFolder.Name == name)
                {
                    folder = thisFolder;
                    return true;
                }
            }
            folder = null;
            return false;
        }
        #endregion


        #region DoubleClick event

        /// <summary>
        /// This event hides the inherited DoubleClick; handlers receive the tree list as sender,
        /// and the dialog uses it to press OK.
        /// </summary>
        public event EventHandler DoubleClick;

        private void OnSelectByDoubleClick(EventArgs e)
        {
            if (DoubleClick != null)
            {
                DoubleClick(treeList1, e);
            }
        }

        private void treeList1_DoubleClick(object sender, EventArgs e)
        {
            this.OnSelectByDoubleClick(e);
        }
        #endregion

    }
}
