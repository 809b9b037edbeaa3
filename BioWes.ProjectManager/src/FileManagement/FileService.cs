/*
 * Returns a new instance on every call, so each caller gets its own file manager, selector or
 * chooser; nothing is cached.
 */
namespace BioWes.ProjectManager.FileManagement
{
    /// <summary>
    /// Factory class to create file manager objects.
    /// </summary>
    internal class FileService : IFileService
    {
        public IFileManager CreateFileManager()
        {
            return new FileManager();
        }

        public IFileSelector CreateFileSelector()
        {
            return new FileSelector();
        }

        public IFileChooser CreateFileChooser()
        {
            return new FileChooser();
        }
    }
}
