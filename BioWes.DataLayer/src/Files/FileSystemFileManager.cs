/*
 * Serves file contents straight from local disk paths. Only the "path" key of the configuration is
 * parsed, into a root path; reading and deleting use each file's own LocalPath. Saving does
 * nothing here, so data saved through the provider for such an interface is not stored by this
 * class. Errors while parsing the configuration do not reach the caller: the root path falls back
 * to a fixed default.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;

using draraLix.Data;
using draraLix.Data.Common;
using BioWes.DataLayer.Resources;
using BioWes.DataLayer.Client;
using BioWes.DataLayer.Logs;
using File = BioWes.DataLayer.Client.File;

namespace BioWes.DataLayer.Files
{
    internal class FileSystemFileManager : IFileManager
    {
        internal const string ConfigurationPrefix = "FILESYSTEM";

        private string _configuration;
        /// <summary>
        /// Set from the "path" key, or to the fallback in InitializeAfterError when parsing throws.
        /// </summary>
        private string _rootPath;
        public string Configuration
        {
            get
            {
                return _configuration;
            }
        }

        internal FileSystemFileManager(string configuration)
        {
            _configuration = configuration;
            Initialize();
        }

        #region IFileManager members

        /// <summary>
        /// The configuration is upper-cased first, so the prefix matches in any case.
        /// </summary>
        public bool SupportsInterface(FileInterface iface)
        {
            if (iface.Configuration.ToUpper().StartsWith(ConfigurationPrefix))
            {
                return true;
            }
            return false;
        }

        public byte[] GetDataOfFileAsByteArray(File file)
        {
            try
            {
                // The whole file is loaded into memory; a missing file or an access error is
                // logged and wrapped below.
                byte[] data = System.IO.File.ReadAllBytes(file.LocalPath);
                return data;
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), typeof(FileSystemFileManager));
                throw new FileDataObtainFailedException(ex);
            }
        }

        public void SaveFileData(File file)
        {
            //Nothing to do
        }

        public void SaveFileData(int fileId, byte[] data)
        {
            //Nothing to do
        }

        public void DeleteFiles(IList<File> files)
        {
            if (files == null || files.Count == 0)
            {
                return;
            }
            try
            {
                // Files are deleted one at a time, and the first failure stops the loop, while
                // files already deleted stay deleted. FileInfo.Delete does not throw when the file
                // does not exist.
                foreach (File f in files)
                {
                    FileInfo fi = new FileInfo(f.LocalPath);
                    fi.Delete();
                }
            }
            catch (Exception e)
            {
                Log4NetLogger.Instance.LogError(e.ToString(), typeof(FileSystemFileManager));
                // Unlike the database manager, a delete failure here is raised as a plain
                // DataLayerException with the delete message.
                throw new DataLayerException(Messages.FileData_DeleteFailed, e);
            }
        }

        #endregion

        private bool Initialize()
        {
            try
            {
                string conf = _configuration.Substring(ConfigurationPrefix.Length);
                //"FILESYSTEM Path=;|";
                string[] parts = conf.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                string path = string.Empty;

                for (int i = 0; i < parts.Length; i++)
                {
                    // Unlike the database parser, this split has no count limit, so "path=a=b"
                    // keeps only "a", and a bare "path=" throws on kv[1] and reaches the catch.
                    string[] kv = parts[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                    string key = kv[0].ToLower();
                    switch (key)
                    {
                        case "path":
                            path = kv[1];
                            break;
                    }
                }

                _rootPath = path;
                
                return true;
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(string.Format(Messages.FileSystemFileManager_ErrorCreatingInstance, _configuration), typeof(FileSystemFileManager));
                Log4NetLogger.Instance.LogError(ex.ToString(), typeof(FileSystemFileManager));
                // The constructor ignores the false result, so an instance is still created.
                return InitializeAfterError();
            }
        }

        private bool InitializeAfterError()
        {
            // The fallback root used when the configuration cannot be parsed.
            _rootPath = @"c:/";
            return false;
        }
    }
}
