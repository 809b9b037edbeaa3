using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Microsoft.Win32;
using draraLix.Text;
using System.Globalization;
using draraLix.Resources;

namespace draraLix.IO
{   
    /// <summary>
    /// This class wraps a path to improve readability and usability.
    /// </summary>
    public class Path : IEquatable<Path>, IFormattable
    {
        private string _path;

        /// <summary>
        /// The shlwapi and kernel32 functions are missing under Mono; their managed equivalents run there.
        /// </summary>
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;
        /// <summary>
        /// A colon or either separator marks the string as more than a bare name. Used by
        /// IsFileSpec.
        /// </summary>
        private static readonly char[] _dirSpecChars = new char[] { ':', System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };

        /// <summary>
        /// Gets an empty path object with no backing path.
        /// </summary>
        public static readonly Path Empty = new Path();

        /// <summary>
        /// The system's temp folder.
        /// </summary>
        public static Path Temp
        {
            get
            {
                // Builds a new instance on every call. GetTempPath returns the folder with a
                // trailing separator.
                return new Path(System.IO.Path.GetTempPath());
            }
        }

        /// <summary>
        /// Initializes a new emty instance of the <see cref="Path"/> class with
        /// no path.
        /// </summary>
        private Path()
        {
            _path = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Path"/> class with the 
        /// specified path.
        /// </summary>
        public Path(string path)
        {
            // The string is stored unchecked. With a null string, members that call methods on
            // _path throw NullReferenceException.
            _path = path;
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="Path"/> class from another one, cloning the backing path.
        /// </summary>
        /// <param name="path">The other object to clone from.</param>
        public Path(Path path)
        {
            _path = path._path;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Path"/> class, representing the
        /// specified special folder.
        /// </summary>
        /// <param name="specialFolder">The special folder to create the path object from.</param>
        public Path(Environment.SpecialFolder specialFolder)
        {
            // GetFolderPath returns an empty string when the folder does not exist on this system.
            _path = Environment.GetFolderPath(specialFolder);
        }

        /// <summary>
        /// Creates a new <see cref="Path"/> instance from the specified string path.
        /// </summary>
        /// <param name="path">The path to be the backing path string for the new object.</param>
        /// <returns>A new <see cref="Path"/> instance containing the specified
        /// backing path.</returns>
        public static implicit operator Path(string path)
        {
            return new Path(path);
        }

        /// <summary>
        /// Appends another relative path to this path.
        /// </summary>
        /// <param name="path">The relative path to append.</param>
        /// <returns>A new <see cref="Path"/> object of the combined path.</returns>
        public Path Append(string path)
        {
            // Combine drops the base when the argument is rooted, so "C:\a" appended with "D:\b"
            // gives "D:\b".
            return new Path(System.IO.Path.Combine(_path, path));
        }

        /// <summary>
        /// Appends another relative path to this path.
        /// </summary>
        /// <param name="path">The relative path to append.</param>
        /// <returns>A new <see cref="Path"/> object of the combined path.</returns>
        public Path Append(Path path)
        {
            return new Path(System.IO.Path.Combine(_path, path._path));
        }

        /// <summary>
        /// Combines two <see cref="Path"/> instances by appending
        /// the latter to the former.
        /// </summary>
        /// <param name="a">The base path instance.</param>
        /// <param name="b">The relative part to be appended to <paramref name="a"/>.</param>
        /// <returns>A new <see cref="Path"/> instance that combines both
        /// <paramref name="a"/> and <paramref name="b"/>.</returns>
        public static Path operator +(Path a, Path b)
        {
            // Throws NullReferenceException when a is null.
            return a.Append(b);
        }

        /// <summary>
        /// Returns a new <see cref="Path"/> object with a trailing
        /// backslash character appended to it.
        /// </summary>
        /// <returns>A new <see cref="Path"/> instance with a trailing backslash.</returns>
        public Path IncludeTrailingBackslash()
        {
            // Either separator counts as trailing. When one is already there, this same instance
            // comes back.
            if (!HasTrailingBackslash)
            {
                return new Path(_path + System.IO.Path.DirectorySeparatorChar);
            }

            return this;
        }

        /// <summary>
        /// Returns a new <see cref="Path"/> object with any trailing
        /// backslash character removed.
        /// </summary>
        /// <returns>A new <see cref="Path"/> instance without a trailing backslash.</returns>
        public Path ExcludeTrailingBackslash()
        {
            if (HasTrailingBackslash)
            {
                // Removes only one separator: "C:\a\\" becomes "C:\a\", and "C:\" becomes "C:".
                return new Path(_path.Substring(0, _path.Length - 1));
            }

            return this;
        }

        /// <summary>
        /// Canonicalizes this path, resolving path parts such as "." and "..".
        /// </summary>
        public Path Canonicalize()
        {
            if (IsMono)
                return new Path(IsAbsolute ? System.IO.Path.GetFullPath(_path) : System.IO.Path.GetFullPath("/" + _path).Substring(1));
            // A buffer of MAX_PATH (260) characters, the size these shell path functions write
            // into. Failure yields Empty, not an exception.
            StringBuilder sb = new StringBuilder(260);
            if (SafeNativeMethods.PathCanonicalize(sb, _path))
            {
                return new Path(sb.ToString());
            }
            else
            {
                return Empty;
            }
        }

        public Path GetCommonPrefix(Path otherPath)
        {
            if (IsMono)
            {
                char sep = System.IO.Path.DirectorySeparatorChar;
                string[] a = _path.Split(sep), b = otherPath._path.Split(sep);
                int n = 0;
                while (n < a.Length && n < b.Length && a[n] == b[n]) n++;
                return n == 0 ? Empty : new Path(n == 1 && a[0].Length == 0 ? sep.ToString() : string.Join(sep.ToString(), a, 0, n));
            }

            StringBuilder sb = new StringBuilder(260);
            // The return value is the prefix length; 0 means nothing in common. For example,
            // "C:\a\b" and "C:\a\c" give "C:\a".
            if (SafeNativeMethods.PathCommonPrefix(_path, otherPath._path, sb) > 0)
            {
                return new Path(sb.ToString());
            }
            else
            {
                return Path.Empty;
            }
        }

        public string Compact(int maxLength)
        {
            // A path that already fits is returned without a native call.
            if (_path.Length <= maxLength)
            {
                return _path;
            }

            if (IsMono)
            {
                string name = FileName;
                return name.Length + 4 <= maxLength
                    ? _path.Substring(0, maxLength - name.Length - 4) + "..." + System.IO.Path.DirectorySeparatorChar + name
                    : name.Substring(0, System.Math.Max(0, maxLength - 3)) + "...";
            }

            // The extra character holds the terminating null. maxLength + 1 is passed as the
            // buffer size, so the result is at most maxLength characters. If compaction fails, the
            // full path comes back and may be longer.
            StringBuilder sb = new StringBuilder(maxLength + 1);
            if (SafeNativeMethods.PathCompactPathEx(sb, _path, maxLength + 1, 0))
            {
                return sb.ToString();
            }

            return _path;
        }

        public Path QuoteSpaces()
        {
            // Returns a new quoted Path when the path contains a space; otherwise returns this
            // instance.
            if (_path.IndexOf(' ') > 0)
            {
                StringBuilder sb = new StringBuilder(_path.Length + 2);
                sb.Append('\"');
                sb.Append(_path);
                sb.Append('\"');
                return sb.ToString();
            }
            
            return this;
        }

        /// <summary>
        /// Returns this path transformed into a path relative to the specified one.
        /// </summary>
        /// <param name="targetPath">The path that this path should be relative to.</param>
        /// <param name="options">Options to control the behaviour of the method.</param>
        public Path MakeRelativePathTo(Path targetPath, MakeRelativeOptions options)
        {
            var sb = new StringBuilder(260);
            // 16 is FILE_ATTRIBUTE_DIRECTORY and tells the native call that side is a directory; 0
            // treats it as a file.
            bool success = IsMono ? MakeRelativePathToManaged(sb, targetPath, options) : SafeNativeMethods.PathRelativePathTo(
                sb,
                this._path,
                ((options & MakeRelativeOptions.SrcIsDir) != 0 ? (int)FileAttributes.Directory : 0),
                targetPath._path,
                ((options & MakeRelativeOptions.TargetIsDir) != 0 ? (int)FileAttributes.Directory : 0));
            if (success)
            {
                // Drops a leading ".\" unless DotSlash is set, so ".\b\c.txt" becomes "b\c.txt". A
                // result of just ".\" is left as it is.
                if ((options & MakeRelativeOptions.DotSlash) == 0 && sb.Length > 2 && sb[0] == '.' && sb[1] == System.IO.Path.DirectorySeparatorChar)
                {
                    sb.Remove(0, 2);
                }

                return new Path(sb.ToString());
            }
            else
            {
                // Failure, for instance two paths on different drives, returns Empty.
                return Path.Empty;
            }
        }

        /// <summary>
        /// PathRelativePathTo for Mono, through <see cref="Uri.MakeRelativeUri"/>; both paths must be absolute.
        /// </summary>
        private bool MakeRelativePathToManaged(StringBuilder sb, Path targetPath, MakeRelativeOptions options)
        {
            if (IsRelative || targetPath.IsRelative) return false;
            Uri from = new Uri((options & MakeRelativeOptions.SrcIsDir) != 0 ? IncludeTrailingBackslash()._path : _path);
            string relative = Uri.UnescapeDataString(from.MakeRelativeUri(new Uri(targetPath._path)).ToString()).Replace('/', System.IO.Path.DirectorySeparatorChar);
            sb.Append(relative.StartsWith("..") ? relative : "." + System.IO.Path.DirectorySeparatorChar + relative);
            return true;
        }

        /// <summary>
        /// Gets the real absolute path to the file/directory ignoring junctions, reparse points and symbolic links.
        /// This needs the file/directory to exist on disk.
        /// </summary>
        /// <returns>A new <see cref="Path"/> instance with the real path to the specified object.</returns>
        public Path GetRealPath()
        {
            bool isSubst;
            return GetRealPath(out isSubst);
        }

        /// <summary>
        /// Gets the real absolute path to the file/directory ignoring junctions, reparse points and symbolic links.
        /// This needs the file/directory to exist on disk.
        /// </summary>
        /// <param name="isSubst">true if the specified path is a DOS subst'ed path; false otherwise.</param>
        /// <returns>A new <see cref="Path"/> instance with the real path to the specified object.</returns>
        public Path GetRealPath(out bool isSubst)
        {
            isSubst = false;

            // Skip if it's an UNC path (UN-Cool!), or under Mono, which has no DOS devices (SUBST)
            if (IsUnc || IsMono)
            {
                // UNC paths come back unchanged, with isSubst false.
                return this;
            }

            // QueryDosDevice takes the drive without its backslash, so the root "C:\" is passed as
            // "C:".
            string pathRoot = System.IO.Path.GetPathRoot(_path).Replace("\\", string.Empty);
            StringBuilder realPathRoot = new StringBuilder(260);
            // A return of 0 is failure; the last Win32 error is raised as a Win32Exception.
            if (SafeNativeMethods.QueryDosDevice(pathRoot, realPathRoot, 260) == 0)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            // if the returned value starts with "\\??\\" this means that a SUBST has been made to the drive path. 
            // So a \\DosDevices\\Z: is returned to Z:, in this case we need to get the subst'ed path back.
            if (realPathRoot.ToString().StartsWith("\\??\\"))
            {
                // Strips the four-character "\??\" prefix. With Z: subst'ed to C:\work,
                // "Z:\x\y.txt" becomes "C:\work\x\y.txt".
                string realPath = realPathRoot.Remove(0, 4).ToString();
                if (!InternalHasTrailingBackslash(realPath))
                {
                    realPath += System.IO.Path.DirectorySeparatorChar;
                }

                isSubst = true;
                // The string result converts to Path through the implicit operator.
                return System.IO.Path.Combine(realPath, _path.Replace(System.IO.Path.GetPathRoot(_path), string.Empty));
            }

            // For a drive that is not subst'ed, the path comes back unchanged.
            return this;
        }

        /// <summary>
        /// Returns the absolute path to this path based on the absolute path to a directory.
        /// </summary>
        /// <param name="absoluteDirPath">An absolute path (possibly real) to a directory.</param>
        /// <returns>If this path is already absolute this instance is returned unchanged;
        /// if it is relative to path a new <see cref="Path"/> instance will be created with
        /// the full path info.</returns>
        public Path GetFullPathRelativeTo(Path absoluteDirPath)
        {
            if (IsAbsolute)
            {
                return this;
            }

            // The result is not normalized: "..\x" relative to "C:\a" gives "C:\a\..\x".
            return new Path(System.IO.Path.Combine(absoluteDirPath._path, _path));
        }

        /// <summary>
        /// Gets an absolute path for this object based on the current directory
        /// (<see cref="System.Environment.CurrentDirectory"/>).
        /// </summary>
        /// <returns>If this path is already absolute this instance is returned unchanged;
        /// if it is relative to path a new <see cref="Path"/> instance will be created with
        /// the full path info.</returns>
        public Path GetFullPathRelativeToCurrentDirectory()
        {
            if (IsAbsolute)
            {
                return this;
            }

            return new Path(System.IO.Path.Combine(Environment.CurrentDirectory, _path));
        }

        public Path GetFullPathRelativeToEntryAssembly()
        {
            if (IsAbsolute)
            {
                return this;
            }

            // GetEntryAssembly returns null when no managed entry assembly exists, for example
            // under an unmanaged host. The relative path then comes back unchanged.
            Assembly entryAsm = Assembly.GetEntryAssembly();
            if (entryAsm != null)
            {
                return new Path(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(entryAsm.Location), _path));
            }
            else
            {
                return this;
            }
        }

        public Path ExpandEnvironmentVariables()
        {
            return new Path(Environment.ExpandEnvironmentVariables(_path));
        }

        public Path ExpandEnvironmentVariablesEx()
        {
            var fpe = new FilePathVariableExpander(_path);
            return new Path(fpe.Expand());
        }

        /// <summary>
        /// Check whether this path matches <paramref name="filter"/>.
        /// </summary>
        /// <param name="filter">A PathMatchSpec-compatable filter string.
        /// </param>
        /// <returns>true if the path matches the filter; false otherwise.</returns>
        public bool MatchesFilter(string filter)
        {
            if (IsMono)
                return Regex.IsMatch(_path, "^" + Regex.Escape(filter).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            return SafeNativeMethods.PathMatchSpec(_path, filter);
        }

        public bool CheckNameLegal8Dot3(out bool containsSpaces)
        {
            bool result;
            // When the native call fails, Win32Exception picks up the last Win32 error.
            if (!SafeNativeMethods.CheckNameLegalDOS8Dot3(_path, IntPtr.Zero, 0, out containsSpaces, out result))
            {
                throw new Win32Exception();
            }

            if (!result)
            {
                // containsSpaces is forced to false for illegal names, so it is true only
                // alongside a legal name.
                containsSpaces = false;
            }

            return result;
        }

        public bool CheckNameLegal8Dot3()
        {
            bool tmp;
            return CheckNameLegal8Dot3(out tmp);
        }

        public static bool CheckInvalidFileNameChars(string fileName, bool throwIfInvalid)
        {
            // The invalid file name characters include both separators, so a path with folders
            // fails this check.
            bool result = fileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
            if (!result)
            {
                if (throwIfInvalid)
                {
                    throw new ArgumentException("fileName");
                }
            }

            return result;
        }

        public static bool CheckInvalidPathChars(string path, bool throwIfInvalid)
        {
            bool result = path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) < 0;
            if (!result)
            {
                if (throwIfInvalid)
                {
                    throw new ArgumentException("path");
                }
            }

            return result;
        }

        public string GetMimeType(MimeDetectOptions options)
        {
            string mimeType = null;
            string ext = System.IO.Path.GetExtension(_path).ToLowerInvariant();
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(ext))
            {
                if (key != null)
                {
                    // The registry value wins. The .js guess and then "application/unknown" apply
                    // only if it is missing. With neither option set, the result can be null.
                    object value = key.GetValue("Content Type");
                    if (value != null)
                    {
                        mimeType = value.ToString();
                    }
                }
            }

            // Mono has no registry of content types: the framework's extension map stands in.
            if (mimeType == null && IsMono && ext.Length > 0)
            {
                mimeType = System.Web.MimeMapping.GetMimeMapping(_path);
                if (mimeType == "application/octet-stream")
                    mimeType = null;
            }

            // extra measures to support JS files
            if (mimeType == null)
            {
                if ((options & MimeDetectOptions.ExtensionGuess) != 0)
                {
                    switch (ext)
                    {
                        case ".js":
                            mimeType = "text/javascript";
                            break;
                    }
                }
            }

            // last ditch effort to set a default
            if (mimeType == null)
            {
                if ((options & MimeDetectOptions.UseApplicationUnknown) != 0)
                {
                    mimeType = "application/unknown";
                }
            }

            return mimeType;
        }

        public string GetMimeType()
        {
            return GetMimeType(MimeDetectOptions.Default);
        }

        public Path ChangeExtension(string extension)
        {
            return new Path(System.IO.Path.ChangeExtension(_path, extension));
        }

        public string Extension
        {
            get
            {
                return System.IO.Path.GetExtension(_path);
            }
        }

        public string FileName
        {
            get
            {
                return System.IO.Path.GetFileName(_path);
            }
        }

        public string FileNameWithouExtension
        {
            get
            {
                return System.IO.Path.GetFileNameWithoutExtension(_path);
            }
        }

        public Path Directory
        {
            get
            {
                // GetDirectoryName returns null for a root such as "C:\", so the new Path wraps
                // null.
                return new Path(System.IO.Path.GetDirectoryName(_path));
            }
        }

        public bool FileExists
        {
            get
            {
                return System.IO.File.Exists(_path);
            }
        }

        public bool DirectoryExists
        {
            get
            {
                return System.IO.Directory.Exists(_path);
            }
        }

        public bool PathExists
        {
            get
            {
                return FileExists || DirectoryExists;
            }
        }

        public bool IsFileSpec
        {
            get
            {
                // True only for a bare name: "a.txt" is true, while "C:a.txt" and "d\a.txt" are
                // false.
                return _path.IndexOfAny(_dirSpecChars) < 0;
            }
        }

        public bool IsRelative
        {
            get
            {
                return !System.IO.Path.IsPathRooted(_path);
            }
        }

        public bool IsAbsolute
        {
            get
            {
                return System.IO.Path.IsPathRooted(_path);
            }
        }
        
        private static bool InternalHasTrailingBackslash(string path)
        {
            return path.Length > 0 && (path[path.Length - 1] == System.IO.Path.DirectorySeparatorChar ||
                path[path.Length - 1] == System.IO.Path.AltDirectorySeparatorChar);
        }

        public bool HasTrailingBackslash
        {
            get
            {
                return InternalHasTrailingBackslash(_path);
            }
        }

        public bool IsUnc
        {
            get
            {
                // Only a double backslash counts, so "//server/share" is not treated as UNC.
                return _path.StartsWith("\\\\");
            }
        }

        public bool Equals(Path other)
        {
            if ((object)other == null)
            {
                return false;
            }

            // Ordinal and case-insensitive, with no normalization, so "C:\a" and "C:\a\" are not
            // equal.
            return other._path.Equals(_path, StringComparison.OrdinalIgnoreCase);
        }

        public static bool operator ==(Path a, Path b)
        {
            // The reference check first makes two nulls equal before the null tests below.
            if ( object.ReferenceEquals(a, b))
            {
                return true;
            }

            if ((object)a == null || (object)b == null)
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(Path a, Path b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return _path;
        }

        public override int GetHashCode()
        {
            // Must use the same comparer as Equals so that equal paths hash alike in dictionaries.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(_path);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Path);
        }

        #region IFormattable Members

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // formatProvider is ignored. A null or empty format returns the raw path.
            if (String.IsNullOrEmpty(format))
            {
                return _path;
            }

            // "C<n>" compacts to n characters, e.g. "C20". A missing, non-numeric or non-positive
            // n falls through to FormatException.
            if (format.StartsWith("C",StringComparison.Ordinal))
            {
                int numOfChars;
                if (Int32.TryParse(format.Substring(1), out numOfChars) && numOfChars > 0)
                {
                    return Compact(numOfChars);
                }
            }
            else if (format.Equals("FN", StringComparison.Ordinal))
            {
                return FileName;
            }
            else if (format.Equals("N", StringComparison.Ordinal))
            {
                return FileNameWithouExtension;
            }

            // Any format other than C<n>, FN and N ends here.
            throw new FormatException(String.Format(CultureInfo.CurrentCulture,
                Messages.Path_InvalidFormatString, format));
        }

        #endregion
    }
}
