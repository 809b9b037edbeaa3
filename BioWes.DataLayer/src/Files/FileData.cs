using System;
using System.Data.SqlClient;

using draraLix.Data;
using draraLix.Data.Common;
using BioWes.DataLayer.Resources;
using BioWes.DataLayer.Client;

namespace BioWes.DataLayer.Files
{
    /// <summary>
    /// Exception which is raised when the FileData (TBL_FILES_STORAGE) row is attempted to be obtained, but an exception has been raised.
    /// </summary>
    public class FileDataObtainFailedException : DataLayerException
    {
        /// <summary>
        /// Initializes a new instance of the FileDataObtainFailedException class
        /// </summary>
        public FileDataObtainFailedException(Exception innerException)
            : base(Messages.FileData_ObtainFailed, innerException)
		{
		}
    }

    /// <summary>
    /// Exception which is raised when the FileData (TBL_FILES_STORAGE) row is attempted to be saved, but an exception has been raised.
    /// </summary>
    public class FileDataSaveFailedException : DataLayerException
    {
        /// <summary>
        /// Initializes a new instance of the FileDataSaveFailedException class
        /// </summary>
        public FileDataSaveFailedException(Exception innerException)
            : base(Messages.FileData_SaveFailed, innerException)
		{
		}
    }
}
