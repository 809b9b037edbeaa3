using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BioWes.DataLayer.Client;
using BioWes.ProjectManager.FileManagement;

using DevExpress.XtraEditors;

namespace BioWes.ProjectManager.FileManagement
{
    public partial class FileManagerDialog : XtraForm
    {
		#region Properties

			/// <summary>
			/// The control owns the options object; setting this replaces the object, it does not
			/// copy values into it.
			/// </summary>
			public FileManagerOptions Options
			{
				get { return fileManagerControl1.Options; }
				set { fileManagerControl1.Options = value; }
			}

			public FileManagerMode Mode
			{
				get { return fileManagerControl1.Mode; }
				set { fileManagerControl1.Mode = value; }
			}
	
			/// <summary>
			/// These lists track changes made since AssignFiles was called, and stay live after the
			/// dialog closes.
			/// </summary>
			internal List<File> AddedFiles
			{
				get { return fileManagerControl1.AddedFiles; }
			}
			internal List<File> RemovedFiles
			{
				get { return fileManagerControl1.RemovedFiles; }
			}

		#endregion

		#region Methods
			public FileManagerDialog()
			{
				InitializeComponent();
			}

			/// <summary>
			/// Call this before showing the dialog so the starting files are not reported as added.
			/// </summary>
			public void AssignFiles(IEnumerable<File> files)
			{
				fileManagerControl1.AssignFiles(files);
			}
		#endregion
    }

	/// <summary>
	/// Holds the settings passed to the file selector. The constructor starts in the user's
	/// Personal folder with the all-files filter and no path replacement.
	/// </summary>
	public class FileManagerOptions
	{
		#region Fields

			private string _initialDirectory;
			private string _filter;
			private bool _keepRootDirectory;
			private bool _replaceFullPath;
			private string _pathReplacement;

		#endregion

		#region Properties

			/// <summary>
			/// String containing the directory where the search dialog box initially searches for files. If this member is a null reference or an empty string, the initial directory varies on the current user settings. 
			/// </summary>
			public string InitialDirectory
			{
				get { return _initialDirectory; }
				set { _initialDirectory = value; }
			}

			/// <summary>
			/// Filter containing the file types that are displayed by the FileDialog's typelist-box control. The possible values for this member are same as template files definition for Filter property of FileDialog component. 
			/// </summary>
			public string Filter
			{
				get { return _filter; }
				set { _filter = value; }
			}

			/// <summary>
			/// This property controls, if only the file's name should be added during hierarchic import 
			/// or if also files' directories will be kept. I.e. if the file 
			/// <para><code>
			/// c:\home\foo\bar\test.txt
			/// </code></para>
			/// is added to a file selection where in <i>InitialDirectory</i> <code>c:\home\foo</code> is defined, and <i>KeepRootDirectory</i>
			/// is <i>false</i>, than the path will get saved as "bar/test.txt". If set to <i>true</i>, the path would be saved as "foo/bar/test.txt"
			/// </summary>
			public bool KeepRootDirectory
			{
				get { return _keepRootDirectory; }
				set { _keepRootDirectory = value; }
			}

			/// <summary>
			/// Only the single-file add sets this to true, together with PathReplacement taken from
			/// the selected folder.
			/// </summary>
			public bool ReplaceFullPath
			{
				get { return _replaceFullPath; }
				set { _replaceFullPath = value; }
			}

			public string PathReplacement
			{
				get { return _pathReplacement; }
				set { _pathReplacement = value; }
			}

		#endregion

		#region Methods
			internal FileManagerOptions()
			{
				_initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				_filter = Resources.Messages.FileFilter_AllFiles;
				_keepRootDirectory = false;
				_replaceFullPath = false;
				_pathReplacement = string.Empty;
			}
		#endregion
	}
}
