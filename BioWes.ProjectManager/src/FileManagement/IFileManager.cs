/*
 * Declares the three modes and the contract of a file dialog that takes files through AssignFiles
 * and exposes them as an ObservableCollection, so callers can watch the list change.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using BioWes.DataLayer;
using draraLix.ApplicationFramework4;
using File = BioWes.DataLayer.Client.File;

namespace BioWes.ProjectManager.FileManagement
{
	public enum FileManagerMode
	{
		Standard,
		ReadOnly,
		AddOnly
	}

	public interface IFileManager
	{
		FileManagerOptions Options { get; }

		FileManagerMode Mode { get; set; }

		DialogResult ShowDialog();

		void AssignFiles(IEnumerable<File> files);

		ObservableCollection<File> Files { get; }

		IWin32Window DialogOwner { get; set; }
	}
}
