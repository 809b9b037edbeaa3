/*
 * Keeps a queue of items as serialized files in one directory, each named prefix + the item's
 * unique id (or a new Guid) + suffix. Enqueue creates the file exclusively and deletes it again if
 * serializing fails. Dequeue and peek scan the files that match prefix*suffix, pick the lowest one
 * under the comparer (by default the oldest last write time), deserialize it, and delete it when
 * removing. Count and Purge scan with the same filter. Every operation reads _dirPath, which only
 * the Directory setter assigns, so Directory must be set through the full constructor, the
 * property or Configure before the queue is used.
 */
namespace draraLix.IO.Queues
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Xml.XPath;

    using draraLix.ComponentModel;
    using draraLix.Configuration;

    using log4net;

    using IOPath = System.IO.Path;
    using Path = draraLix.IO.Path;

    public class FileQueue<T> : IOSerializingQueue<T>, IDictionaryConfigurable
    {
        #region Members

        /// <summary>
        /// Absolute, canonical directory path; assigned only by the Directory setter.
        /// </summary>
        private Path _dirPath;
        private string _filePrefix = string.Empty;
        private string _fileSuffix = ".xml";
        /// <summary>
        /// Dequeue keeps the file that compares lowest; on a tie the first file enumerated wins.
        /// </summary>
        private IComparer<FileInfo> _fileComparer;

        #endregion

        #region Properties

        public string Directory
        {
            get
            {
                return _dirPath.ToString();
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("Directory");
                }

                Path path = new Path(value);
                // The path is resolved through the library's Path type before it is stored, so the
                // getter returns the stored full path rather than the string that was set.
                _dirPath = path.GetFullPathRelativeToEntryAssembly().Canonicalize();

                // Creation failures caused by IO or access errors are only logged, so the setter
                // still succeeds; later directory scans will then fail because the directory is
                // missing.
                TryCreateDirectory();
            }
        }

        public string FilePrefix
        {
            get
            {
                return _filePrefix;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FilePrefix");
                }
                // The prefix goes into both the file names and the search pattern, so invalid file
                // name characters are rejected here.
                if (!Path.CheckInvalidFileNameChars(value, false))
                {
                    throw new ArgumentException("FilePrefix");
                }

                _filePrefix = value;
            }
        }

        public string FileSuffix
        {
            get
            {
                return _fileSuffix;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FileSuffix");
                }
                if (!Path.CheckInvalidFileNameChars(value, false))
                {
                    throw new ArgumentException("FileSuffix");
                }

                _fileSuffix = value;
            }
        }

        #endregion

        static readonly ILog _log = LogManager.GetLogger(typeof(FileQueue<T>));

        #region constructors
        public FileQueue()
        {
            // The default order is oldest write first, which makes the queue first in, first out
            // by file timestamp.
            _fileComparer = FileInfoComparer.LastWriteTimeAscending;
        }

        public FileQueue(string dirPath, IComparer<FileInfo> comparer,
            IOSerializer serializer, string filePrefix, string fileSuffix)
            : base(serializer)
        {
            _fileComparer = comparer;
            // Null arguments keep the defaults, an empty prefix and ".xml".
            if (filePrefix != null)
                FilePrefix = filePrefix;
            if (fileSuffix != null)
                FileSuffix = fileSuffix;
            // Directory is set last because its setter also creates the folder.
            Directory = dirPath;
        }

        public FileQueue(Type[] extraTypes)
            : base(extraTypes)
        {
            _fileComparer = FileInfoComparer.LastWriteTimeAscending;
        }

        public FileQueue(IOSerializer serializer)
            : base(serializer)
        {
            _fileComparer = FileInfoComparer.LastWriteTimeAscending;
        }
        #endregion

        #region IOQueue
        public override int Count
        {
            get
            {
                int count = 0;
                foreach (FileInfo fileInfo in new DirectoryInfo(_dirPath.ToString()).EnumerateFiles(this.FileFilter))
                {
                    // Entries with the directory attribute are excluded from the count.
                    if ((fileInfo.Attributes & FileAttributes.Directory) == 0)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public override bool Remove(IOQueueNode<T> node)
        {
            CheckNodeParentQueue(node);

            // The cast relies on every node of this queue being a FileQueueNode, as EnqueueItem,
            // DequeueItem and Purge create.
            FileQueueNode queueNode = (FileQueueNode)node;
            try
            {
                // File.Delete does not throw for a file that is already gone, so this returns true
                // then. A missing directory, a locked file or denied access returns false instead.
                File.Delete(queueNode.FileName);
                return true;
            }
            catch (DirectoryNotFoundException)
            {
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return false;
        }

        /// <summary>
        /// Deletes every file of the queue; a file that is locked or gone is skipped and not counted.
        /// </summary>
        public override int Purge()
        {
            int count = 0;
            foreach (FileInfo fileInfo in new DirectoryInfo(_dirPath.ToString()).EnumerateFiles(this.FileFilter))
            {
                // Builds a throwaway node with a default value only so that Remove can be reused
                // for the delete.
                if ((fileInfo.Attributes & FileAttributes.Directory) == 0 && Remove(new FileQueueNode(this, fileInfo.FullName, default(T))))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Carries the full file path so that Remove can delete exactly the file this node came
        /// from.
        /// </summary>
        private class FileQueueNode : IOQueueNode<T>
        {
            public readonly string FileName;

            public FileQueueNode(FileQueue<T> parentQueue, string fileName, T item)
                : base(parentQueue, item)
            {
                FileName = fileName;
            }
        }

        protected override IOQueueNode<T> EnqueueItem(T item)
        {
            // An item whose unique id matches a file still in the directory makes
            // FileMode.CreateNew throw IOException, so duplicate ids cannot be enqueued twice.
            string itemFilePath = GetItemUniqueFullFilePath(item);

            using (FileStream stream = new FileStream(itemFilePath,
                FileMode.CreateNew, FileAccess.Write, FileShare.None))
            {
                try
                {
                    this.Serializer.Serialize(stream, item);
                }
                catch
                {
                    // The stream is closed before the delete so a partly written file can be
                    // removed. The exception is then rethrown, and the second Dispose from the
                    // using block has no effect.
                    stream.Dispose();
                    File.Delete(itemFilePath);
                    throw;
                }
            }

            FileQueueNode node = new FileQueueNode(this, itemFilePath, item);

            return node;
        }

        protected override bool DequeueItem(out IOQueueNode<T> node, bool remove)
        {
            FileInfo oldestFile = null;

            // Every dequeue or peek scans the whole directory, so its cost grows with the number
            // of queued files.
            foreach (FileInfo fi in new DirectoryInfo(_dirPath.ToString())
                .EnumerateFiles(this.FileFilter).Where(e => ((e.Attributes & FileAttributes.Directory) == 0)))
            {
                if (oldestFile == null ||
                    _fileComparer.Compare(oldestFile, fi) > 0)
                {
                    oldestFile = fi;
                }
            }
            // No matching file means the queue is empty.
            if (oldestFile == null)
            {
                node = null;
                return false;
            }

            // Sharing only delete keeps other readers off the file while deserializing, but another
            // process can still take the same file between the scan and this open.
            FileStream file;
            // A file that was deleted or locked between the scan and this open is reported as an
            // empty queue rather than retried.
            try
            {
                file = new FileStream(oldestFile.FullName, FileMode.Open, FileAccess.Read, FileShare.Delete);
            }
            catch (IOException)
            {
                node = null;
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                node = null;
                return false;
            }
            using (file)
            {
                // If deserializing fails, the exception propagates and the file stays in the
                // queue.
                T item = (T)Serializer.Deserialize(file);
                node = new FileQueueNode(this, oldestFile.FullName, item);
                if (remove)
                {
                    // The delete succeeds while the stream is still open because the stream was
                    // opened with FileShare.Delete.
                    File.Delete(oldestFile.FullName);
                }
            }
            return true;
        }

        #endregion

        private string FileFilter
        {
            get
            {
                // For example, the prefix "job" and the default suffix give the pattern
                // "job*.xml".
                return _filePrefix + "*" + _fileSuffix;
            }
        }

        /// <summary>
        /// Retrieves the unique id of <paramref name="item"/>, or a new <c>Guid</c>
        /// when the item carries no unique id.
        /// </summary>
        /// <param name="item">Queue item.</param>
        /// <returns>Unique id as string</returns>
        private string GetItemUniqueId(T item)
        {
            IUniqueId uniqueIdItem = item as IUniqueId;
            if (uniqueIdItem != null)
            {
                return uniqueIdItem.UniqueId.ToString();
            }
            // Items without an id get a random Guid, so their file names never collide.
            return Guid.NewGuid().ToString();
        }

        private string GetItemUniqueFullFilePath(T item)
        {
            string uniqueFileName = this.GetItemUniqueId(item);
            // For example, the prefix "job", the id "42" and the suffix ".xml" give
            // "<directory>/job42.xml".
            string itemFilePath = System.IO.Path.Combine(_dirPath.ToString(),
                 _filePrefix + uniqueFileName + _fileSuffix);
            return itemFilePath;
        }

        private bool TryCreateDirectory()
        {
            try
            {
                System.IO.Directory.CreateDirectory(this.Directory);
                return true;
            }
            catch (Exception ex)
            {
                _log.Error(string.Format(Resources.Messages.FileQueue_DirectoryCreationFailed,_dirPath, this), ex);
                // Only IO and access errors are swallowed. Any other exception is logged and then
                // rethrown.
                if (!(ex is IOException) && !(ex is UnauthorizedAccessException))
                {
                    throw;
                }
            }
            return false;
        }

        #region IDictionaryConfigurable Members

        public void Configure(IDictionary<string, object> parameters)
        {
            // The "Directory" key is required and the IDictionary indexer throws when it is
            // missing. Prefix and suffix are optional.
            Directory = parameters["Directory"].ToString();

            object fileFilter;
            if (parameters.TryGetValue("FilePrefix", out fileFilter))
            {
                FilePrefix = fileFilter.ToString();
            }
            if (parameters.TryGetValue("FileSuffix", out fileFilter))
            {
                FileSuffix = fileFilter.ToString();
            }
        }

        #endregion
    }

}
