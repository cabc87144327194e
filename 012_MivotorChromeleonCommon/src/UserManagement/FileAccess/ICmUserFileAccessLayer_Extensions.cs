using System;
using System.Collections.Generic;
using System.IO;

namespace Mivotor.Chromeleon.Common.UserManagement.FileAccess
{
    /// <summary>
    /// Extension class of <see cref="ICmUserFileAccessLayer"/>.
    /// </summary>
    public static class ICmUserFileAccessLayer_Extensions
    {
        /// <summary>
        /// Creates a directory, if it does not exists yet.
        /// </summary>
        /// <param name="layer">An <see cref="ICmUserFileAccessLayer"/> object.</param>
        /// <param name="pathName">PathName of requested directory</param>
        /// <returns>True: directory created. False: directory already exists.</returns>
        public static bool CreateDirectoryIfNotExists(this ICmUserFileAccessLayer layer, string pathName)
        {
            // Called as an extension, a null layer would otherwise not fail until its first member
            // use, so the null receiver is rejected up front with the same exception an instance
            // call would give.
            if (layer == null)
            {
                throw new NullReferenceException();
            }
            // Checking first keeps this method from throwing when the directory is already
            // present, since CreateDirectory on the layer may reject an existing path.
            if (layer.DirectoryExists(pathName))
            {
                return false;
            }
            layer.CreateDirectory(pathName);
            return true;
        }

        /// <summary>
        /// Creates the parent directory of the given <paramref name="pathName"/>, if it does not exists yet.
        /// </summary>
        /// <param name="layer">An <see cref="ICmUserFileAccessLayer"/> object.</param>
        /// <param name="pathName">PathName of requested directory</param>
        /// <returns>True: directory created. False: directory already exists.</returns>
        public static bool CreateParentDirectoryIfNotExists(this ICmUserFileAccessLayer layer, string pathName)
        {
            if (layer == null)
            {
                throw new NullReferenceException();
            }
            // Path.GetDirectoryName strips the last segment, so for "C:\Root\A\file.xml" the
            // directory created is "C:\Root\A". Only this one level is created, never missing
            // ancestors above it.
            var parentDir = Path.GetDirectoryName(pathName);
            return layer.CreateDirectoryIfNotExists(parentDir);
        }

        /// <summary>
        /// Gets the file names of a directory, filtered by a given extension.
        /// </summary>
        /// <param name="layer">An <see cref="ICmUserFileAccessLayer"/> object.</param>
        /// <param name="pathName">PathName of requested directory</param>
        /// <param name="extension">The file name extension to filter</param>
        /// <returns>Path + name of the matching files</returns>
        public static IEnumerable<string> GetFilesOfDirectory(this ICmUserFileAccessLayer layer, string pathName, string extension)
        {
            if (layer == null)
            {
                throw new NullReferenceException();
            }
            // A null or empty extension is matched against an empty string, so only files without
            // any extension are returned. It does not mean "all files".
            if (string.IsNullOrEmpty(extension))
            {
                extension = string.Empty;
            }
            else
            {
                // The caller passes the extension without its dot, for example "xml".
                // Path.GetExtension returns it with the dot, so ".xml" is the form compared.
                extension = "." + extension;
            }
            var list = new List<string>();
            var files = layer.GetFilesOfDirectory(pathName);
            foreach (var file in files)
            {
                // The comparison ignores case, so "A.XML" and "a.xml" both match "xml".
                var extFile = Path.GetExtension(file) ?? string.Empty;
                if (extFile.Equals(extension, StringComparison.InvariantCultureIgnoreCase))
                {
                    list.Add(file);
                }
            }
            return list;
        }

        /// <summary>
        /// Deletes the specified file if this exists.
        /// </summary>
        /// <param name="layer">An <see cref="ICmUserFileAccessLayer"/> object.</param>
        /// <param name="pathName">The path name of the file to delete.</param>
        /// <returns>
        /// True: The file has been deleted. False: No file found for deletion.
        /// </returns>
        public static bool DeleteFileIfExists(this ICmUserFileAccessLayer layer, string pathName)
        {
            if (layer == null)
            {
                throw new NullReferenceException();
            }
            if (!layer.FileExists(pathName))
            {
                return false;
            }
            layer.DeleteFile(pathName);
            return true;
        }

        /// <summary>
        /// Deletes the specified file and the according tmp- and bak-file if this exists.
        /// </summary>
        /// <param name="layer">An <see cref="ICmUserFileAccessLayer"/> object.</param>
        /// <param name="pathName">The path name of the file to delete.</param>
        /// <returns>
        /// The number of deleted files.
        /// </returns>
        public static int DeleteFileInclusiveBakAndTmpIfExists(this ICmUserFileAccessLayer layer, string pathName)
        {
            if (layer == null)
            {
                throw new NullReferenceException();
            }
            // The temporary file goes first, then the backup, then the main file. The result
            // counts only files that actually existed, from 0 to 3.
            var nDeleted = 0;
            if (layer.DeleteFileIfExists(pathName + ".tmp"))
            {
                ++nDeleted;
            }
            if (layer.DeleteFileIfExists(pathName + ".bak"))
            {
                ++nDeleted;
            }
            if (layer.DeleteFileIfExists(pathName))
            {
                ++nDeleted;
            }
            return nDeleted;
        }
    }
}
