using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace draraLix.Drawing
{
    public static class IconHelper
    {
        /// <summary>
        /// Builds an Icon that destroys the native handle when the Icon is disposed.
        /// </summary>
        private delegate Icon IconFromHandleTakeOwnershipDelegate(IntPtr handle);
        private static IconFromHandleTakeOwnershipDelegate _iconFromHandleTakeOwnership;
        private static ConstructorInfo _iconFromHandleTakeOwnershipPrivateConstructor;

        /// <summary>
        /// Used when the non-public constructor is not found. The Icon from FromHandle does not own
        /// the handle, so the handle is destroyed right after wrapping. Whether the Icon stays
        /// usable then depends on FromHandle.
        /// </summary>
        private static Icon IconFromHandleTakeOwnershipFallback(IntPtr handle)
        {
            Icon result = Icon.FromHandle(handle);
            NativeMethods.DestroyIcon(handle);
            return result;
        }

        private static Icon IconFromHandleTakeOwnershipPrivateConstructor(IntPtr handle)
        {
            try
            {
                return (Icon)_iconFromHandleTakeOwnershipPrivateConstructor.Invoke(new object[] { handle, true });
            }
            catch (TargetInvocationException ex)
            {
                // Unwraps the reflection wrapper so callers see the constructor's own exception.
                // Rethrowing it this way loses its original stack trace.
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// Creates an Icon from the given handle. If takeOwnership is true, the handle will be destroyed when the Icon is destroyed.
        /// </summary>
        public static Icon IconFromHandle(IntPtr handle, bool takeOwnership)
        {
            // Without ownership, the caller stays responsible for destroying the handle.
            if (!takeOwnership)
            {
                return Icon.FromHandle(handle);
            }

            // This is a lazy, racy initialisation. Several threads may do the reflection lookup,
            // but CompareExchange keeps the first delegate stored.
            if (_iconFromHandleTakeOwnership == null)
            {
                _iconFromHandleTakeOwnershipPrivateConstructor =
                    typeof(Icon).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null,
                        new[] { typeof(IntPtr), typeof(bool) }, null);

                if (_iconFromHandleTakeOwnershipPrivateConstructor != null)
                {
                    Interlocked.CompareExchange(
                        ref _iconFromHandleTakeOwnership, IconFromHandleTakeOwnershipPrivateConstructor, null);
                }
                else
                {
                    Interlocked.CompareExchange(
                        ref _iconFromHandleTakeOwnership, IconFromHandleTakeOwnershipFallback, null);
                }
            }

            return _iconFromHandleTakeOwnership(handle);
        } // IconFromHandle

        /// <summary>
        /// Returns the icon associated with a file.
        /// </summary>
        /// <param name="fileName">The file name or folder name whose icon is returned.</param>
        /// <param name="size">Size of the returned icon</param>
        /// <param name="fileExists">true if the specified file or folder exists, otherwise false.</param>
        /// <returns>The System.Drawing.Icon object that represents the icon associated with the specified file or folder, or null if it could not be obtained.</returns>
        public static Icon GetAssociatedIcon(string fileName, IconSize size, bool fileExists)
        {
            NativeMethods.SHFILEINFO shFileInfo = new NativeMethods.SHFILEINFO();
            NativeMethods.SHGFI flags = NativeMethods.SHGFI.Icon;

            if (size == IconSize.Small)
            {
                flags |= NativeMethods.SHGFI.SmallIcon;
            }
            else if (size == IconSize.Shell)
            {
                flags |= NativeMethods.SHGFI.ShellIconSize;
            }

            // File attributes are only used when UseFileAttributes is set, which lets
            // SHGetFileInfo work out an icon for a path that does not exist.
            int fileAttributes = 0;
            if (!fileExists)
            {
                flags |= NativeMethods.SHGFI.UseFileAttributes;
                if (fileName.EndsWith("\\"))
                {
                    // If path has a trailing slash then it's a directory
                    fileAttributes = (int)NativeMethods.FileAttribute.Directory;
                }
                else
                {
                    fileAttributes = (int)NativeMethods.FileAttribute.Normal;
                }
            }

            IntPtr ilHandle = NativeMethods.SHGetFileInfo(fileName, fileAttributes, ref shFileInfo,
                Marshal.SizeOf(shFileInfo), flags);

            // A zero return means no icon information was produced, and hIcon is not used.
            if (ilHandle == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                // This takes ownership of and destroys (DestroyIcon) the icon handle.
                return IconFromHandle(shFileInfo.hIcon, true);
            }
            catch
            {
                // If wrapping fails, the handle would leak, so it is destroyed here before the
                // exception is rethrown.
                NativeMethods.DestroyIcon(shFileInfo.hIcon);
                throw;
            }
        } // GetAssociatedIcon

    }
}
