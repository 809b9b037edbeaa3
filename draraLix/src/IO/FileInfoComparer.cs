/*
 * Sorts FileInfo objects by one attribute (creation, last access or last write time, name,
 * extension or size) in a fixed direction. Mode and direction are set once in the constructor and
 * read by every comparison. The untyped Compare casts and calls the typed one, which switches on
 * the mode. A shared ascending last-write-time instance is created on first use and then reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace draraLix.IO
{
    public class FileInfoComparer : IComparer<FileInfo>, IComparer
    {                        
        // fields
        FileInfoComparison      _mode;
        /// <summary>
        /// Ascending keeps the natural order, and any other value reverses it.
        /// </summary>
        Collections.SortDirection  _direction;

        // by LastWriteTimeAscending, 只对这一种comparer做了cache, 因为比较常用
        static FileInfoComparer _lastWriteTimeAscending;

        // constructors
        public FileInfoComparer(FileInfoComparison mode, Collections.SortDirection direction)
        {
            _mode = mode;
            _direction = direction;
        }

        // properties
        public FileInfoComparison Mode
        {
            get
            {
                return _mode;
            }
        }

        public Collections.SortDirection Direction
        {
            get
            {
                return _direction;
            }
        }

        // methods
        
        // IComparer<FileInfo> Members
        public int Compare(FileInfo x, FileInfo y)
        {
            // A mode outside the handled cases is accepted by the constructor and fails only here,
            // with NotSupportedException.
            switch (_mode)
            {
                case FileInfoComparison.CreateTime:                    
                    // The sign of the TimeSpan decides the order, so only identical timestamps
                    // give 0. For example, if x was created one second before y, TotalDays is
                    // negative and Ascending returns -1.
                    var diff = x.CreationTime - y.CreationTime;
                    if (diff.TotalDays < 0)
                    {                        
                        // The time and size cases return only -1, 0 or 1. The name and extension
                        // cases pass through the magnitude from String.Compare.
                        return _direction == Collections.SortDirection.Ascending ? -1 : 1;
                    }
                    else if (diff.TotalDays > 0)
                    {
                        return _direction == Collections.SortDirection.Ascending ? 1 : -1;
                    }
                    else
                    {
                        return 0;
                    }                

                case FileInfoComparison.LastAccessTime:
                    diff = x.LastAccessTime - y.LastAccessTime;
                    if (diff.TotalDays < 0)
                    {                        
                        return _direction == Collections.SortDirection.Ascending ? -1 : 1;
                    }
                    else if (diff.TotalDays > 0)
                    {
                        return _direction == Collections.SortDirection.Ascending ? 1 : -1;
                    }
                    else
                    {
                        return 0;
                    }                

                case FileInfoComparison.LastWriteTime:
                    diff = x.LastWriteTime - y.LastWriteTime;
                    if (diff.TotalDays < 0)
                    {                        
                        return _direction == Collections.SortDirection.Ascending ? -1 : 1;
                    }
                    else if (diff.TotalDays > 0)
                    {
                        return _direction == Collections.SortDirection.Ascending ? 1 : -1;
                    }
                    else
                    {
                        return 0;
                    }

                case FileInfoComparison.Name:
                    // Case-insensitive and culture-sensitive, so the order can differ with the
                    // current thread's culture.
                    int result = System.String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
                    return _direction == Collections.SortDirection.Ascending ? result : -result;

                case FileInfoComparison.Extension:
                    // Extension includes the leading dot. A file with no extension has an empty
                    // string, which sorts before any other extension when ascending.
                    result = String.Compare(x.Extension, y.Extension, StringComparison.CurrentCultureIgnoreCase);
                    return _direction == Collections.SortDirection.Ascending ? result : -result;

                case FileInfoComparison.Size:
                    // Length reads the size from disk and fails for a file that does not exist.
                    if (x.Length < y.Length)
                    {                        
                        return _direction == Collections.SortDirection.Ascending ? -1 : 1;
                    }
                    else if (x.Length > y.Length)
                    {
                        return _direction == Collections.SortDirection.Ascending ? 1 : -1;
                    }
                    else
                    {
                        return 0;
                    }                

                default:
                    throw new NotSupportedException();
            }
        }

        // IComparer members
        public int Compare(object x, object y)
        {
            // A non-FileInfo argument throws InvalidCastException here. A null passes the cast,
            // and the typed overload then dereferences it.
            var fi1 = (FileInfo)x;
            var fi2 = (FileInfo)y;
            return Compare(fi1, fi2);
        }

        public static FileInfoComparer LastWriteTimeAscending
        {
            get
            {
                if (_lastWriteTimeAscending == null)
                {
                    var comparer = new FileInfoComparer(FileInfoComparison.LastWriteTime, Collections.SortDirection.Ascending);
                    // Racing threads may each build a comparer, but only the first one stored is
                    // kept, so every caller gets the same instance.
                    System.Threading.Interlocked.CompareExchange(ref _lastWriteTimeAscending, comparer, null);
                }

                return _lastWriteTimeAscending;
            }
        }
    }
}
