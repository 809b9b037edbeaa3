/*
 * Declares a file dialog that is given files through AssignFiles, shown with ShowDialog, then read
 * for one or several selected files; Mode reuses FileSelectorMode.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace BioWes.ProjectManager.FileManagement
{
	public interface IFileChooser
	{
		FileManagerOptions Options { get; }

		FileSelectorMode Mode { get; set; }

		DialogResult ShowDialog();

		DataLayer.Client.File SelectedFile { get; }

		ICollection<DataLayer.Client.File> SelectedFiles { get; }

		void AssignFiles(IEnumerable<DataLayer.Client.File> files);

		IWin32Window DialogOwner { get; set; }
	}
}
