namespace BioWes.DataLayer.Files
{
    using System.Collections.Generic;
    using BioWes.DataLayer.Client;
    
    /// <summary>
    /// File manager must manage physical files and 
    /// store them for example in file system or database.
    /// </summary>
    public interface IFileManager
    {
        /// <summary>
        /// Checks if file manager interface is supported.
        /// </summary>
        bool SupportsInterface(FileInterface iface);

        /// <summary>
        /// Obtains some string to be used for logging purposes, e.g. connection string
        /// for database file manager, etc.
        /// </summary>
        string Configuration { get; }

        /// <summary>
        /// Returns the stored contents of the given file as a byte array.
        /// </summary>
        byte[] GetDataOfFileAsByteArray(File file);
        void SaveFileData(File file);
        /// <summary>
        /// Stores raw data under a file id, for callers holding only the id rather than a File
        /// object.
        /// </summary>
        void SaveFileData(int fileId, byte[] data);
        /// <summary>
        /// Takes a list so that several files can be removed in one call.
        /// </summary>
        void DeleteFiles(IList<File> files);
    }
}
