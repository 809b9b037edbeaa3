/*
 * Finds the file manager for a file interface and forwards read, save and delete calls to it.
 * Managers are chosen by the case-sensitive prefix of the configuration string, created on first
 * request and kept in a static list for reuse. A null interface, or a configuration with an
 * unknown prefix, yields no manager, and the forwarding methods then return null or do nothing.
 * Deletion sends all files in one call when they share one interface object, and otherwise deletes
 * file by file.
 */
using System;
using System.Collections.Generic;

using BioWes.DataLayer.Client;

using BioWes.DataLayer.Logs;

namespace BioWes.DataLayer.Files
{
    /// <summary>
    /// Provides safe operation for working with files.
    /// </summary>
    internal static class FileManagerProvider
    {
        /// <summary>
        /// Created on first use and kept for the life of the process; entries are never removed.
        /// </summary>
        private static List<IFileManager> _cache;

        internal static IFileManager GetFileManager(FileInterface iface)
        {
            if (_cache == null)
            {
                _cache = new List<IFileManager>();
            }

            if (iface == null)
            {
                return null;
            }
                
            foreach (IFileManager fm in _cache)
            {
                // A manager is reused only when the whole configuration string matches exactly,
                // case included, so two configurations that differ only in case or spacing get
                // separate managers.
                if (fm.SupportsInterface(iface) && fm.Configuration.Equals(iface.Configuration))
                {
                    return fm;
                }
            }

            IFileManager mgr = CreateFileManager(iface);

            if (mgr != null)
            {
                _cache.Add(mgr);
            }
            return mgr;
        }

        private static IFileManager CreateFileManager(FileInterface iface)
        {
            // These prefix checks are case-sensitive, unlike SupportsInterface, which upper-cases
            // first. If a constructor throws, the exception leaves GetFileManager and nothing is
            // cached.
            if (iface.Configuration.StartsWith(DatabaseFileManager.ConfigurationPrefix))
            {
                return new DatabaseFileManager(iface.Configuration);
            }
            else if (iface.Configuration.StartsWith(FileSystemFileManager.ConfigurationPrefix))
            {
                return new FileSystemFileManager(iface.Configuration);
            }
            else
            {
                return null;
            }

        }

        internal static byte[] GetDataOfFileAsByteArray(File file)
        {
            // Uses the interface stored on the file itself.
            return GetDataOfFileAsByteArray(file, file.FileInterface);
        }

        internal static byte[] GetDataOfFileAsByteArray(File file, FileInterface iface)
        {
            IFileManager mgr = GetFileManager(iface);
            if (mgr != null)
            {
                return mgr.GetDataOfFileAsByteArray(file);
            }
            else
            {
                return null;
            }
        }

        internal static void SaveDataOfFile(File file, FileInterface iface)
        {
            IFileManager mgr = GetFileManager(iface);
            if (mgr != null)
            {
                mgr.SaveFileData(file);
            }
        }

        internal static void SaveDataOfFile(int fileId, byte[] data, FileInterface iface)
        {
            IFileManager mgr = GetFileManager(iface);
            if (mgr != null)
            {
                mgr.SaveFileData(fileId, data);
            }
        }

        internal static void DeleteFiles(IList<File> files)
        {
            bool intfIsSame = true;
            FileInterface previousIntf = null;
            // Interfaces are compared as object references. Example: three files sharing one
            // interface object go in a single call; if the second file's interface is a different
            // object, all three are deleted one call each, and so with separate transactions.
            foreach (File f in files)
            {
                if (previousIntf == null)
                {
                    previousIntf = f.FileInterface;
                }
                else if ((object)f.FileInterface != (object)previousIntf)
                {
                    intfIsSame = false;
                    break;
                }
            }

            if (intfIsSame)
            {
                // For an empty list previousIntf stays null, GetFileManager returns null and
                // nothing is deleted.
                DeleteFiles(files, previousIntf);
            }
            else
            {
                foreach (File f in files)
                {
                    DeleteFiles(new List<File>() { f }, f.FileInterface);
                }
            }
        }

        internal static void DeleteFiles(IList<File> files, FileInterface iface)
        {
            IFileManager mgr = GetFileManager(iface);
            if (mgr != null)
            {
                mgr.DeleteFiles(files);
            }
        }
    }
}
