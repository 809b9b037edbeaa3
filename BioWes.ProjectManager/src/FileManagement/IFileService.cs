/*
 * Factory contract that hands out the manager, selector and chooser file dialogs.
 */
namespace BioWes.ProjectManager.FileManagement
{
	public interface IFileService
	{
		IFileManager CreateFileManager();

		IFileSelector CreateFileSelector();

		IFileChooser CreateFileChooser();
	}
}
