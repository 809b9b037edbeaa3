/*
 * Lets a user build and edit a set of data-layer files shown as a folder tree, then write them all
 * under a chosen disk folder. Every add or remove goes through the observable _files collection,
 * whose change handler keeps the net lists of added and removed files. The tree is never edited
 * node by node: after each change GetObjectTree rebuilds MyFolder/MyFile items by splitting each
 * file's Path, and RebuildNodeTree replaces all nodes. The Mode property switches the buttons on
 * or off, and saving checks each target path against the chosen folder before writing.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Collections;	//required for collection class
using System.Collections.Specialized;

using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using BioWes.DataLayer.Client;


using log4net;

using File = BioWes.DataLayer.Client.File;

namespace BioWes.ProjectManager.FileManagement
{
	#region FileManagement Classes

	public class FileManagerControl : XtraUserControl
	{
		#region Fields

			/// <summary>
			/// Master list of files. Its CollectionChanged handler keeps _addedFiles and
			/// _removedFiles in step, so files should be added or removed only through this
			/// collection.
			/// </summary>
			PausableObservableCollection<BioWes.DataLayer.Client.File> _files;
			/// <summary>
			/// Net changes since construction: a file removed and then re-added drops out of
			/// _removedFiles instead of being listed in both.
			/// </summary>
			List<BioWes.DataLayer.Client.File> _addedFiles;
			List<BioWes.DataLayer.Client.File> _removedFiles;

		#endregion

		#region External Fields

			FileManagerOptions _options;
			FileManagerMode _mode;

		#endregion

		#region Properties

			/// <summary>
			/// Returns the live list that Files_CollectionChanged updates, not a snapshot.
			/// </summary>
			internal List<BioWes.DataLayer.Client.File> AddedFiles
			{
				get { return _addedFiles; }
			}
			internal List<BioWes.DataLayer.Client.File> RemovedFiles
			{
				get { return _removedFiles; }
			}

			public FileManagerOptions Options
			{
				get { return _options; }
				set { _options = value; }
			}

			public FileManagerMode Mode
			{
				get { return _mode; }
				// Until Mode is assigned, the buttons keep the enabled state left by
				// InitializeComponent.
				set
				{
					_mode = value;
					AllowItemsAccordingToMode();
				}
			}

		#endregion

		#region Methods

			public FileManagerControl()
			{
				InitializeComponent();

				_options = new FileManagerOptions();

				_files = new PausableObservableCollection<File>();
				_addedFiles = new List<File>();
				_removedFiles = new List<File>();

				_files.CollectionChanged += Files_CollectionChanged;
			}

			public FileManagerControl(IEnumerable<File> startingFiles)
				: this()
			{
				AssignFiles(startingFiles);
			}

			/// <summary>
			/// Standard enables all four buttons, AddOnly disables only Remove, ReadOnly leaves
			/// only Save, and any other value disables all of them.
			/// </summary>
			private void AllowItemsAccordingToMode()
			{
				if (_mode == FileManagerMode.Standard)
				{
					simpleAddButton.Enabled = true;
					multiAddButton.Enabled = true;
					removeButton.Enabled = true;
					saveButton.Enabled = true;
				}
				else if (_mode == FileManagerMode.AddOnly)
				{
					simpleAddButton.Enabled = true;
					multiAddButton.Enabled = true;
					removeButton.Enabled = false;
					saveButton.Enabled = true;
				}
				else if (_mode == FileManagerMode.ReadOnly)
				{
					simpleAddButton.Enabled = false;
					multiAddButton.Enabled = false;
					removeButton.Enabled = false;
					saveButton.Enabled = true;
				}
				else
				{
					simpleAddButton.Enabled = false;
					multiAddButton.Enabled = false;
					removeButton.Enabled = false;
					saveButton.Enabled = false;
				}
			}

			/// <summary>
			/// Duplicates already in the collection are skipped here, unlike the add buttons, which
			/// add without checking.
			/// </summary>
			public void AssignFiles(IEnumerable<File> files)
			{
				// Suppression covers only the loading loop; the tree is then rebuilt once rather
				// than per file.
				_files.SuppressEvents = true;

				foreach (File file in files)
				{
					if (!_files.Contains(file))
						_files.Add(file);
				}

				_files.SuppressEvents = false;

				RebuildNodeTree();
				//collapse all nodes
				treeList1.CollapseAll();
				if (treeList1.Nodes.Count > 0)
					treeList1.FocusedNode = treeList1.Nodes.FirstNode;
			}

			private void RebuildNodeTree()
			{
				RebuildNodeTree(GetObjectTree(_files), null);
			}

			private void RebuildNodeTree(File selectedFile)
			{
				RebuildNodeTree(GetObjectTree(_files), selectedFile);
			}

			/// <summary>
			/// Discards every node and rebuilds from the item tree between BeginInit and EndInit,
			/// then focuses the node that holds selectedFile, if any.
			/// </summary>
			private void RebuildNodeTree(List<MyItem> objectTree, File selectedFile)
			{
				treeList1.BeginInit();
				treeList1.Nodes.Clear();
				foreach (var item in objectTree)
					AppendNode(item, null);
				treeList1.EndInit();

				if (selectedFile != null)
				{
					foreach (TreeListNode node in treeList1.Nodes)
						TryFocusNode(node, selectedFile);
				}

			}

			/// <summary>
			/// Walks the tree depth first; a file node is a leaf, so recursion stops there whether
			/// or not it matches.
			/// </summary>
			private void TryFocusNode(TreeListNode node, File fileToFocus)
			{
				MyFile myFile = node.Tag as MyFile;
				if (myFile != null)
				{
					if (myFile.File == fileToFocus)
						treeList1.FocusedNode = node;
					return;
				}

				if (node.Nodes != null)
				{
					foreach (TreeListNode subNode in node.Nodes)
						TryFocusNode(subNode, fileToFocus);
				}
			}

			/// <summary>
			/// Each node's Tag holds its MyItem; the image handler, focusing, removing and
			/// single-add all read it back.
			/// </summary>
			private TreeListNode AppendNode(MyItem item, TreeListNode parent)
			{
				var node = treeList1.AppendNode(new object[] { item.Name }, parent);
				node.Tag = item;
				if (item is MyFolder)
				{
					MyFolder folder = item as MyFolder;
					foreach (MyItem subItem in folder.SubItems)
						AppendNode(subItem, node);
				}
				return node;
			}

		#endregion

		#region Event Handling

			/// <summary>
			/// Example: a starting file removed goes into _removedFiles; adding it back only takes
			/// it out again. A file added and then removed cancels out and appears in neither list.
			/// </summary>
			private void Files_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
			{
				if (e.NewItems != null)
				{
					foreach (var item in e.NewItems)
					{
						File file = item as File;
						if (_removedFiles.Contains(file))
							_removedFiles.Remove(file); //removed and added again
						else
							_addedFiles.Add(file);
					}
				}
				if (e.OldItems != null)
				{
					foreach (var item in e.OldItems)
					{
						File file = item as File;
						if (_addedFiles.Contains(file))
							_addedFiles.Remove(file); //removed because never added --> cancel
						else
							_removedFiles.Add(file);
					}
				}

			}

			/// <summary>
			/// Indexes 0 and 1 match the folder and file images inserted into imageCollection1 in
			/// InitializeComponent.
			/// </summary>
			private void TreeList1_GetStateImage(object sender, GetStateImageEventArgs e)
			{
				if (e.Node.Tag == null) //i.e. root
					return;
				if (e.Node.Tag is MyFolder)
					e.NodeImageIndex = 0;
				else if (e.Node.Tag is MyFile)
					e.NodeImageIndex = 1;
			}

			private void simpleAddButton_Click(object sender, EventArgs e)
			{
				FileSelector fs = new FileSelector();
				fs.Mode = FileSelectorMode.Single;
				fs.Options.Filter = Options.Filter;
				fs.Options.ReplaceFullPath = true;
				// When the first selected node is a folder, its WholePath becomes the replacement
				// path for the new file; a selected file node sets an empty replacement.
				if (treeList1.Selection != null && treeList1.Selection.Count > 0)
				{
					MyFolder folder = treeList1.Selection[0].Tag as MyFolder;
					if (folder != null)
						fs.Options.PathReplacement = folder.WholePath;
					else
						fs.Options.PathReplacement = string.Empty;
				}
				fs.Options.InitialDirectory = Options.InitialDirectory;
				DialogResult dResult = fs.ShowDialog();
				if (dResult == DialogResult.OK)
				{
					File selectedFile = fs.SelectedFile;
					_files.Add(selectedFile);
					// Rebuilds with the new file passed in so that its node receives focus.
					RebuildNodeTree(selectedFile);
				}
			}

			private void multiAddButton_Click(object sender, EventArgs e)
			{
				FileSelector fs = new FileSelector();
				fs.Mode = FileSelectorMode.Hierarchic;
				fs.Options.Filter = Options.Filter;
				fs.Options.InitialDirectory = Options.InitialDirectory;
				fs.Options.KeepRootDirectory = true;
				DialogResult dResult = fs.ShowDialog();
				if (dResult == DialogResult.OK)
				{
					foreach (File file in fs.SelectedFiles)
						_files.Add(file);
					RebuildNodeTree();
				}
			}

			/// <summary>
			/// Only file nodes are removed; a selected folder node is skipped, and the files under
			/// it stay.
			/// </summary>
			private void removeButton_Click(object sender, EventArgs e)
			{
				if (treeList1.Selection != null)
				{
					foreach (TreeListNode node in treeList1.Selection)
					{
						MyFile item = node.Tag as MyFile;
						if (item != null)
							_files.Remove(item.File);
					}
					RebuildNodeTree();
				}
			}

			private void saveButton_Click(object sender, EventArgs e)
			{
				using (FolderBrowserDialog fbd = new FolderBrowserDialog())
				{
					var dResult = fbd.ShowDialog();
					if (dResult == DialogResult.OK)
					{
						bool createdWithErrors = false;

						foreach (File file in _files)
						{
							// The destination joins the chosen folder and the file's stored
							// relative path, so the stored subfolders are recreated beneath it.
							string fileName = fbd.SelectedPath + "/" + file.Path;
							// A relative path containing ".." segments can resolve outside the
							// chosen folder; such files are logged and skipped.
							if (!IsInsideFolder(fbd.SelectedPath, fileName))
							{
								_log.Error(string.Format(Resources.Messages.FileManagerControl_FileCreationException, fileName, "The path leads outside of the selected folder."));
								createdWithErrors = true;
								continue;
							}
							FileInfo fi = new FileInfo(fileName);
							
							//create directory if it doesn't exist
							try
							{
								// A failure here is logged and the write is still attempted, so
								// CreateLocalFile logs the resulting error as well.
								fi.Directory.Create();
							}
							catch (Exception exe)
							{
								_log.Error(string.Format(Resources.Messages.FileManagerControl_DirectoryCreationException, fbd.SelectedPath, exe));
							}
							
							//create file
							bool ok = CreateLocalFile(fileName, file.Data);
							if(ok == false)
								createdWithErrors = true;
						}
						
					}
				}
			}

			private static bool IsInsideFolder(string baseFolder, string fileName)
			{
				try
				{
					// The trailing separator keeps a sibling folder from matching by prefix.
					// Example: base "C:\out" becomes "C:\out\"; "C:\out/../x.txt" resolves to
					// "C:\x.txt" and gives false, and "C:\outside\a" gives false as well.
					string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
					string fullPath = Path.GetFullPath(fileName);
					return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
				}
				catch (Exception)
				{
					return false;
				}
			}

			/// <summary>
			/// FileMode.Create overwrites an existing file. Any exception is logged and reported as
			/// false.
			/// </summary>
			private bool CreateLocalFile(string fileName, byte[] data)
			{
				try
				{
					FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
					stream.Write(data, 0, data.Length);
					stream.Close();
					return true;
				}
				catch (Exception exe)
				{
					_log.Error(string.Format(Resources.Messages.FileManagerControl_FileCreationException, fileName, exe));
					return false;
				}
			}

		#endregion
		
		#region Helper Methods
		
			/// <summary>
			/// Example: Path "data/raw/x.csv" yields folder "data" (WholePath "/data"), its child
			/// folder "raw" ("/data/raw") and file "x.csv". Both separators split, empty segments
			/// are dropped, and a path with no segments adds nothing.
			/// </summary>
			private static List<MyItem> GetObjectTree(IEnumerable<File> files)
			{
				List<MyItem> rootItems = new List<MyItem>();

				foreach (File file in files)
				{
					string[] splittedPath = file.Path.Split(new string[] { "/", "\\" }, StringSplitOptions.RemoveEmptyEntries);
					MyFolder currentFolder = null;
					for (int i = 0; i < splittedPath.Length; i++)
					{
						if (i == splittedPath.Length - 1)
						{
							//current element is a file

							List<MyItem> itemList;
							if (currentFolder != null)
								itemList = currentFolder.SubItems;
							else
								itemList = rootItems;
							var file2 = new MyFile(file, splittedPath[i]);
							AddOrdered(file2, itemList);

						}
						else
						{
							//.. is a directory
							//look if it already exists in current node. If yes, set it as currentItem, if not, create it.

							List<MyItem> itemList;
							if (currentFolder != null)
								itemList = currentFolder.SubItems;
							else
								itemList = rootItems;

							MyFolder newFolder;
							// Reusing an existing folder of the same name at this level lets files
							// that share a directory appear under one folder node.
							bool alreadyExist = FindFolder(itemList, splittedPath[i], out newFolder);
							if (alreadyExist)
							{
								currentFolder = newFolder;
							}
							else
							{
								string fileWholeName = string.Empty;
								for (int j = 0; j <= i; j++)
									fileWholeName += "/" + splittedPath[j];
								var folder = new MyFolder(splittedPath[i], fileWholeName);
								AddOrdered(folder, itemList);
								currentFolder = folder;
							}
						}
					}
				}

				return rootItems;
			}

			/// <summary>
			/// Adds a given item in a list and sorts the members of the list alphabetically.
			/// If it is a folder, this item is added that way that all other folders are first, than all files.
			/// </summary>
			/// <param name="item">Item to be added to the list</param>
			/// <param name="list">List, the item belongs to</param>
			private static void AddOrdered(MyItem item, List<MyItem> list)
			{
				//check if it's already been added
				if (list.Contains(item))
					return;

				if (item is MyFolder)
				{
					int i = 0;
					foreach (MyItem o in list)
					{
						if (o is MyFile)
							break;
						if (item.Name.CompareTo(o.Name) < 0)
							break;
						i++;
					}
					list.Insert(i, item);
				}
				else if (item is MyFile)
				{
					int i;
					for (i = list.Count - 1; i >= 0; i--)
					{
						if (list[i] is MyFolder)
							break;
						if (item.Name.CompareTo(list[i].Name) > 0)
							break;
					}
					list.Insert(i + 1, item);
				}
			}

			private static bool FindFolder(List<MyItem> list, string name, out MyFolder folder)
			{
				foreach (MyItem item in list)
				{
					MyFolder mf = item as MyFolder;
					if (mf != null && mf.Name == name)
					{
						folder = mf;
						return true;
					}
				}
				folder = null;
				return false;
			}

			#endregion

		#region Logging

			/// <summary>
			/// Shared by the save path to report directory and file creation errors.
			/// </summary>
			private ILog _log = LogManager.GetLogger(typeof(FileManagerControl));

		#endregion

		#region Component Designer generated code

			private System.ComponentModel.IContainer components = null;
			private DevExpress.XtraTreeList.TreeList treeList1;
			private DevExpress.XtraEditors.PanelControl panelControl1;
			/// <summary>
			/// The image order set here is the index order that TreeList1_GetStateImage depends on.
			/// </summary>
			private DevExpress.Utils.ImageCollection imageCollection1;
			private DevExpress.XtraEditors.SimpleButton removeButton;
			private DevExpress.XtraEditors.SimpleButton multiAddButton;
			private DevExpress.XtraEditors.SimpleButton simpleAddButton;
			private DevExpress.XtraTreeList.Columns.TreeListColumn treeColName;
			private DevExpress.XtraEditors.SimpleButton saveButton;

			protected override void Dispose(bool disposing)
			{
				if (disposing && (components != null))
				{
					components.Dispose();
				}
				base.Dispose(disposing);
			}

			private void InitializeComponent()
			{
				this.components = new System.ComponentModel.Container();
				System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileManagerControl));
				this.treeList1 = new DevExpress.XtraTreeList.TreeList();
				this.treeColName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
				this.imageCollection1 = new DevExpress.Utils.ImageCollection(this.components);
				this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
				this.saveButton = new DevExpress.XtraEditors.SimpleButton();
				this.removeButton = new DevExpress.XtraEditors.SimpleButton();
				this.multiAddButton = new DevExpress.XtraEditors.SimpleButton();
				this.simpleAddButton = new DevExpress.XtraEditors.SimpleButton();
				((System.ComponentModel.ISupportInitialize)(this.treeList1)).BeginInit();
				((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).BeginInit();
				((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
				this.panelControl1.SuspendLayout();
				this.SuspendLayout();
				// 
				// treeList1
				// 
				this.treeList1.ColumnPanelRowHeight = 20;
				this.treeList1.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
				this.treeColName});
				this.treeList1.Dock = System.Windows.Forms.DockStyle.Fill;
				this.treeList1.Location = new System.Drawing.Point(0, 0);
				this.treeList1.Name = "treeList1";
				this.treeList1.OptionsBehavior.AllowIncrementalSearch = true;
				this.treeList1.OptionsBehavior.Editable = false;
				this.treeList1.OptionsBehavior.PopulateServiceColumns = true;
				this.treeList1.OptionsSelection.MultiSelect = true;
				this.treeList1.OptionsView.ShowIndicator = false;
				this.treeList1.Size = new System.Drawing.Size(599, 399);
				this.treeList1.StateImageList = this.imageCollection1;
				this.treeList1.TabIndex = 0;
				this.treeList1.GetStateImage += new DevExpress.XtraTreeList.GetStateImageEventHandler(this.TreeList1_GetStateImage);
				// 
				// treeColName
				// 
				this.treeColName.Caption = "Files";
				this.treeColName.FieldName = "Name";
				this.treeColName.MinWidth = 33;
				this.treeColName.Name = "treeColName";
				this.treeColName.Visible = true;
				this.treeColName.VisibleIndex = 0;
				this.treeColName.Width = 92;
				// 
				// imageCollection1
				// 
				this.imageCollection1.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection1.ImageStream")));
				this.imageCollection1.InsertImage(global::BioWes.ProjectManager.Properties.Resources.folder1, "folder1", typeof(global::BioWes.ProjectManager.Properties.Resources), 0);
				this.imageCollection1.Images.SetKeyName(0, "folder1");
				this.imageCollection1.InsertImage(global::BioWes.ProjectManager.Properties.Resources.file1, "file1", typeof(global::BioWes.ProjectManager.Properties.Resources), 1);
				this.imageCollection1.Images.SetKeyName(1, "file1");
				// 
				// panelControl1
				// 
				this.panelControl1.Controls.Add(this.saveButton);
				this.panelControl1.Controls.Add(this.removeButton);
				this.panelControl1.Controls.Add(this.multiAddButton);
				this.panelControl1.Controls.Add(this.simpleAddButton);
				this.panelControl1.Dock = System.Windows.Forms.DockStyle.Right;
				this.panelControl1.Location = new System.Drawing.Point(599, 0);
				this.panelControl1.Name = "panelControl1";
				this.panelControl1.Size = new System.Drawing.Size(125, 399);
				this.panelControl1.TabIndex = 1;
				// 
				// saveButton
				// 
				this.saveButton.Image = global::BioWes.ProjectManager.Properties.Resources.SaveFiles;
				this.saveButton.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopCenter;
				this.saveButton.Location = new System.Drawing.Point(24, 249);
				this.saveButton.Name = "saveButton";
				this.saveButton.Size = new System.Drawing.Size(75, 70);
				this.saveButton.TabIndex = 3;
				this.saveButton.ToolTip = "Save all files to disk";
				this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
				// 
				// removeButton
				// 
				this.removeButton.Image = global::BioWes.ProjectManager.Properties.Resources.RemoveFiles;
				this.removeButton.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopCenter;
				this.removeButton.Location = new System.Drawing.Point(24, 173);
				this.removeButton.Name = "removeButton";
				this.removeButton.Size = new System.Drawing.Size(75, 70);
				this.removeButton.TabIndex = 2;
				this.removeButton.ToolTip = "Remove selected files";
				this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
				// 
				// multiAddButton
				// 
				this.multiAddButton.Image = global::BioWes.ProjectManager.Properties.Resources.AddFiles;
				this.multiAddButton.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopCenter;
				this.multiAddButton.Location = new System.Drawing.Point(24, 97);
				this.multiAddButton.Name = "multiAddButton";
				this.multiAddButton.Size = new System.Drawing.Size(75, 70);
				this.multiAddButton.TabIndex = 1;
				this.multiAddButton.ToolTip = "Add a whole directory";
				this.multiAddButton.Click += new System.EventHandler(this.multiAddButton_Click);
				// 
				// simpleAddButton
				// 
				this.simpleAddButton.Image = global::BioWes.ProjectManager.Properties.Resources.AddFile;
				this.simpleAddButton.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopCenter;
				this.simpleAddButton.Location = new System.Drawing.Point(24, 21);
				this.simpleAddButton.Name = "simpleAddButton";
				this.simpleAddButton.Size = new System.Drawing.Size(75, 70);
				this.simpleAddButton.TabIndex = 0;
				this.simpleAddButton.ToolTip = "Add a single file";
				this.simpleAddButton.Click += new System.EventHandler(this.simpleAddButton_Click);
				// 
				// FileManagerControl
				// 
				this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				this.Controls.Add(this.treeList1);
				this.Controls.Add(this.panelControl1);
				this.Name = "FileManagerControl";
				this.Size = new System.Drawing.Size(724, 399);
				((System.ComponentModel.ISupportInitialize)(this.treeList1)).EndInit();
				((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
				((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
				this.panelControl1.ResumeLayout(false);
				this.ResumeLayout(false);
			}

		#endregion
    }

	/// <summary>
	/// Base node item. _name is set only by the subclass constructors and is the text shown in the
	/// tree's Name column.
	/// </summary>
	internal class MyItem
	{
		protected string _name;

		public string Name
		{
			get { return _name; }
		}

		public override string ToString()
		{
			return _name;
		}
	}
	internal class MyFolder : MyItem
	{
		private List<MyItem> _subItems;

		public List<MyItem> SubItems
		{
			get { return _subItems; }
			set { _subItems = value; }
		}

		/// <summary>
		/// Starts with "/" and joins every segment from the root down to this folder; the
		/// single-add button passes it on as the path replacement.
		/// </summary>
		string _wholePath;
		public string WholePath
		{
			get { return _wholePath; }
		}

		internal MyFolder(string name, string wholePath)
		{
			_name = name;
			_wholePath = wholePath;
			_subItems = new List<MyItem>();
		}
	}
	/// <summary>
	/// Pairs the data-layer file with the last segment of its path, which is the name shown in the
	/// tree.
	/// </summary>
	internal class MyFile : MyItem
	{
		BioWes.DataLayer.Client.File _file;

		public BioWes.DataLayer.Client.File File
		{
			get { return _file; }
		}

		internal MyFile(BioWes.DataLayer.Client.File file, string name)
		{
			_file = file;
			_name = name;
		}
	}

	#endregion
}
