/*
 * Declares a file selector dialog and its three modes; unlike IFileChooser it takes no files in,
 * and results come from SelectedFile or SelectedFiles.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace BioWes.ProjectManager.FileManagement
{
	public enum FileSelectorMode
	{
		Single,
		Multi,
		Hierarchic
	}

	public interface IFileSelector
	{
		FileManagerOptions Options { get; }

		FileSelectorMode Mode { get; set; }

		DialogResult ShowDialog();

		DataLayer.Client.File SelectedFile { get; }

		ICollection<DataLayer.Client.File> SelectedFiles { get; }

		IWin32Window DialogOwner { get; set; }
	}
}
