using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Mivotor.Chromeleon.Common.UserManagement.FileAccess
{
    /// <summary>
    /// A memory based <see cref="ICmUserFileAccessLayer"/> for demonstration and unit tests.
    /// The project 'Mivotor.Chromeleon.Common' have <see cref="ICmUserFileAccessLayer"/>
    /// because it is used from WPF whic don't allow manual access to the file system.
    /// </summary>
    public class UnitTestCmUserFileAccessLayer : ICmUserFileAccessLayer
    {
        /// <summary>
        /// Wraps information of directory.
        /// </summary>
        private class DirectoryObject
        {
            /// <summary>
            /// The parent key is the dictionary key of the parent directory, not its full path. It
            /// is null only for the root entry.
            /// </summary>
            public DirectoryObject(string pathName, string parentFolderKey)
            {
                PathName = pathName;
                ParentFolderKey = parentFolderKey;
            }
            /// <summary>
            /// Gets or sets the name of the file, including path.
            /// </summary>
            /// <value>
            /// The path name.
            /// </value>
            public string PathName { get; set; }

            /// <summary>
            /// Gets or sets <see cref="PathName"/> of the parent folder.
            /// Null if parent folder doesn't exists.
            /// </summary>
            /// <value>
            /// The parent folder key.
            /// </value>
            public string ParentFolderKey { get; set; }
        }

        /// <summary>
        /// Wraps file and folder information and file content.
        /// </summary>
        private class FileObject
        {
            /// <summary>
            /// The file content
            /// </summary>
            private byte[] m_FileContent;
            /// <summary>
            /// Initializes a new instance of the <see cref="FileObject"/> class.
            /// </summary>
            /// <param name="pathName">Name of the path.</param>
            /// <param name="parentFolderKey">The parent folder <see cref="DirectoryObject.PathName"/>.</param>
            public FileObject(string pathName, string parentFolderKey, string fileContent)
            {
                PathName = pathName;
                ParentFolderKey = parentFolderKey;
                // The string is stored as UTF-8 bytes without a BOM through the
                // FileContentAsString setter.
                FileContentAsString = fileContent;
                SetLastWriteTimeUtcNow();
            }
            /// <summary>
            /// Initializes a new instance of the <see cref="FileObject"/> class.
            /// </summary>
            /// <param name="pathName">Name of the path.</param>
            /// <param name="parentFolderKey">The parent folder <see cref="DirectoryObject.PathName"/>.</param>
            public FileObject(string pathName, string parentFolderKey, byte[] fileContent)
            {
                PathName = pathName;
                ParentFolderKey = parentFolderKey;
                FileContent = fileContent;
                SetLastWriteTimeUtcNow();
            }

            public FileObject(FileObject other)
            {
                PathName = other.PathName;
                ParentFolderKey = other.ParentFolderKey;
                // The content array is copied so the new object does not share its bytes with the
                // source.
                if(other.m_FileContent == null)
                {
                    m_FileContent = null;
                }
                else
                {
                    m_FileContent = new byte[other.m_FileContent.Length];
                    other.m_FileContent.CopyTo(m_FileContent, 0);
                }
                LastWriteTimeUtc = other.LastWriteTimeUtc;
            }

            /// <summary>
            /// Gets or sets the file content.
            /// </summary>
            /// <value>
            /// The file content.
            /// </value>
            public byte[] FileContent
            {
                get
                {
                    return m_FileContent;
                }
                set
                {
                    m_FileContent = value;
                }
            }

            /// <summary>
            /// Gets or sets the last write time UTC, same as <see cref="File.GetLastWriteTimeUtc(string)"/>
            /// </summary>
            /// <value>
            /// The last write time UTC.
            /// </value>
            public DateTime LastWriteTimeUtc { get; set; }

            /// <summary>
            /// Gets or sets the name of the file, including path.
            /// </summary>
            /// <value>
            /// The path name.
            /// </value>
            public string PathName { get; set; }
            /// <summary>
            /// Gets or sets <see cref="DirectoryObject.PathName"/> of the parent folder.
            /// Null if parent folder doesn't exists.
            /// </summary>
            /// <value>
            /// The parent folder key.
            /// </value>
            public string ParentFolderKey { get; set; }


            /// <summary>
            /// Gets or sets the file content as string. The string is UTF8 encoded, no BOM included.
            /// </summary>
            /// <value>
            /// The file content as string.
            /// </value>
            public string FileContentAsString
            {
                get
                {
                    if (m_FileContent == null)
                    {
                        return null;
                    }
                    // StreamReader detects a UTF-8 BOM and leaves it out of the text, so content
                    // with or without a BOM reads the same.
                    using (var memory = new MemoryStream(m_FileContent, false))
                    {
                        using (TextReader textstream = new StreamReader(memory))
                        {
                            return textstream.ReadToEnd();
                        }
                    }
                }
                set
                {
                    // A null string is stored as null content rather than an empty array.
                    if (value == null)
                    {
                        m_FileContent = null;
                        return;
                    }
                    using (var memory = new MemoryStream())
                    {
                        // We don't want the transfer of BOM chars to Xml Documents, so we use false:
                        using (TextWriter textstream = new StreamWriter(memory, new UTF8Encoding(false)))
                        {
                            textstream.Write(value);
                            // The writer must be closed before ToArray so that buffered bytes are
                            // flushed into the stream. ToArray still works on a closed
                            // MemoryStream.
                            textstream.Close();
                            memory.Close();
                            m_FileContent = memory.ToArray();
                        }
                    }
                }
            }

            /// <summary>
            /// Sets the last write time UTC to now.
            /// </summary>
            public void SetLastWriteTimeUtcNow()
            {
                LastWriteTimeUtc = DateTime.Now;
            }
        }

        /// <summary>
        /// The files. Key is <see cref="FileObject.PathName" /> converted to upper case, all
        /// chars below local directory removed.
        /// </summary>
        private Dictionary<string, FileObject> m_Files;

        /// <summary>
        /// The directories. Key is <see cref="DirectoryObject.PathName" /> converted to upper case, all
        /// chars below local directory removed.
        /// </summary>
        private Dictionary<string, DirectoryObject> m_Directories;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitTestCmUserFileAccessLayer"/> class.
        /// </summary>
        /// <param name="rootFolder">The root folder to store files.</param>
        public UnitTestCmUserFileAccessLayer(string rootFolder)
        {
            // The root directory is stored under the empty key, which is what GetLocalPathName
            // returns for the root folder itself.
            m_RootFolder = rootFolder;
            m_Directories = new Dictionary<string, DirectoryObject>();
            // Every other directory must be created below this entry, because CreateDirectory
            // needs an existing parent.
            m_Directories[string.Empty] = new DirectoryObject(rootFolder, null);
            m_Files = new Dictionary<string, FileObject>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitTestCmUserFileAccessLayer"/> class.
        /// </summary>
        public UnitTestCmUserFileAccessLayer() : this(CmUserFileAccess.UserManagementRootFolderBefore72SR1)
        {
        }

        private string m_RootFolder;

        /// <summary>
        /// Gets the root folder to store files.
        /// </summary>
        /// <value>
        /// The root folder.
        /// </value>
        public string RootFolder
        {
            get
            {
                return m_RootFolder;
            }
        }

        /// <summary>
        /// This returns at most the first len characters, and an empty string for null or empty
        /// input. For example, LeftOf("abcdef", 3) gives "abc".
        /// </summary>
        private static string LeftOf(string str, int len)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            if (str.Length <= len)
            {
                return str;
            }
            return str.Substring(0, len);
        }

        /// <summary>
        /// Gets the local <see cref="FileObject.PathName"/> or <see cref="DirectoryObject.PathName"/>, so removing the start of
        /// <paramref name="pathName"/> located above <see cref="RootFolder"/>. It ensures, the path is really below <see cref="RootFolder"/>.
        /// And it converts the path to upper case, because storing with Dictionary.
        /// </summary>
        /// <param name="pathName">Path name.</param>
        /// <returns>The local </returns>
        /// <exception cref="System.Exception">Invalid unit test folder. It must be located below \"" + RootFolder + "\\\".</exception>
        private string GetLocalPathName(string pathName)
        {
            var root = RootFolder;
            if (pathName == null)
            {
                throw new Exception("Invalid unit test folder, it is null. It must be located below \"" + root + "\\\".");
            }
            if (string.IsNullOrEmpty(pathName))
            {
                throw new Exception("Invalid unit test folder, it is empty. It must be located below \"" + root + "\\\".");
            }
            // The root folder itself maps to the empty key. The check ignores case.
            if(pathName.Equals(root, StringComparison.InvariantCultureIgnoreCase))
            {
                return string.Empty;
            }
            // A trailing backslash is added so that a sibling folder such as "C:\RootX" is not
            // taken as lying below "C:\Root".
            root = root + "\\";
            var prefix = LeftOf(pathName, root.Length);
            if (!prefix.Equals(root, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new Exception("Invalid unit test folder \"" + pathName + "\". It must be located below \"" + root + "\".");
            }
            // Keys are the relative path in upper case. For a root of "C:\Root", the path
            // "C:\Root\a\b.xml" becomes "A\B.XML", which makes lookups case-insensitive.
            return pathName.Substring(root.Length).ToUpperInvariant();
        }

        /// <summary>
        /// Gets an identifier of the access layer like "file" or "database", "hub" etc.
        /// </summary>
        /// <value>Identifier of the access layer.</value>
        public string AccessLayerTypeId
        {
            get
            {
                return "unittest";
            }
        }

        
        /// <summary>
        /// Copies an existing file to a new file. Overwriting a file of the same name is allowed.
        /// </summary>
        /// <param name="pathNameFrom">The file to copy.</param>
        /// <param name="pathNameTo">The name of the destination file. This cannot be a directory.</param>
        /// <param name="overwrite">true if the destination file can be overwritten; otherwise, false.</param>
        public void CopyFile(string pathNameFrom, string pathNameTo, bool overwrite)
        {
            var localPathFrom = GetLocalPathName(pathNameFrom);
            var localPathTo = GetLocalPathName(pathNameTo);
            if (m_Files.ContainsKey(localPathFrom))
            {
                // Without overwrite, an existing target is an error rather than a silent skip.
                if (overwrite || !m_Files.ContainsKey(localPathTo))
                {
                    var dirNameTo = Path.GetDirectoryName(pathNameTo);
                    var localDirNameTo = GetLocalPathName(dirNameTo);
                    if (!DirectoryExists(dirNameTo))
                    {
                        throw new Exception("CopyFile: Cannot copy file \"" + pathNameFrom + "\" to \"" + pathNameTo + "\". The target folder not exists.");
                    }
                    // The copy is made from a clone of the byte content, so it gets a fresh
                    // write time instead of the source's.
                    var contentFrom = m_Files[localPathFrom].FileContent;
                    m_Files[localPathTo] = new FileObject(pathNameTo, localDirNameTo, contentFrom == null ? null : (byte[])contentFrom.Clone());
                    return;
                }
                throw new Exception("CopyFile: Cannot overwrite file \"" + pathNameTo + "\".");
            }
            throw new Exception("CopyFile: Source file \"" + pathNameFrom + "\" not found.");
        }

        /// <summary>
        /// Creates the specified directory.
        /// </summary>
        /// <param name="pathName">The directory to create.</param>
        public void CreateDirectory(string pathName)
        {
            var localPath = GetLocalPathName(pathName);
            string localPathParent = null;
            // The root folder has no parent key. Every other directory needs its parent to already
            // exist, so nested paths must be created one level at a time.
            if (!string.IsNullOrEmpty(localPath)) // Only root folder can have ParentFolderKey = null.
            {
                var parentDir = Path.GetDirectoryName(pathName);
                if (!DirectoryExists(parentDir))
                {
                    throw new Exception("CreateDirectory: Cannot create directory \"" + pathName + "\". Parent directory \"" + parentDir + "\" not exists.");
                }
                localPathParent = GetLocalPathName(parentDir);
            }
            // Creating a directory that already exists throws here. CreateDirectoryIfNotExists is
            // the non-throwing way.
            if (m_Directories.ContainsKey(localPath))
            {
                throw new Exception("CreateDirectory: Directory \"" + pathName + "\" already exists.");
            }
            m_Directories[localPath] = new DirectoryObject(pathName, localPathParent);
        }

        /// <summary>
        /// Deletes an empty directory, if <paramref name="recursive" /> is false.
        /// </summary>
        /// <param name="pathName">The name of the directory to remove.</param>
        /// <param name="recursive">
        /// true to remove directories, subdirectories, and files in path;
        /// otherwise, false.
        ///   </param>
        /// <exception cref="System.IO.DirectoryNotFoundException">Directory " + pathName + " not found.</exception>
        /// <exception cref="System.IO.IOException">
        /// Directory " + pathName + " is not empty.
        /// or
        /// Directory " + pathName + " is not empty.
        /// </exception>
        public void DeleteDirectory(string pathName, bool recursive)
        {
            var localPath = GetLocalPathName(pathName);
            if (!m_Directories.ContainsKey(localPath))
            {
                throw new DirectoryNotFoundException("Directory " + pathName + " not found.");
            }
            // Files and subdirectories are found through their parent key, so only direct children
            // are listed. Deeper levels are handled by the recursive call.
            var files = GetFilesOfDirectory(pathName);
            if (!recursive && files.Count() > 0)
            {
                throw new IOException("Directory " + pathName + " is not empty.");
            }
            var dirs = GetDirectoriesOfDirectory(pathName);
            if (!recursive && dirs.Count() > 0)
            {
                throw new IOException("Directory " + pathName + " is not empty.");
            }
            if (recursive)
            {
                foreach (var file in files)
                {
                    DeleteFile(file);
                }
                foreach (var dir in dirs)
                {
                    DeleteDirectory(dir, true);
                }
            }
            // The directory entry is removed only after all of its children are gone when
            // recursive is set.
            m_Directories.Remove(localPath);
        }

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="pathName">The name of the file to be deleted.</param>
        /// <exception cref="System.Exception">DeleteFile: File \"" + pathName + "\" not found.</exception>
        public void DeleteFile(string pathName)
        {
            var localPath = GetLocalPathName(pathName);
            if (m_Files.ContainsKey(localPath))
            {
                m_Files.Remove(localPath);
                return;
            }
            throw new Exception("DeleteFile: File \"" + pathName + "\" not found.");
        }

        /// <summary>
        /// Determines whether the given path refers to an existing directory on disk.
        /// </summary>
        /// <param name="pathName">The path to test.</param>
        /// <returns>True: a directory exist at this path. False: no directory found.</returns>
        public bool DirectoryExists(string pathName)
        {
            var localPath = GetLocalPathName(pathName);
            return m_Directories.ContainsKey(localPath);
        }

        /// <summary>
        /// Renames the directory, including all files and directories in this.
        /// </summary>
        /// <param name="pathName">Path of parent directory.</param>
        /// <param name="oldName">Old name (without parent path).</param>
        /// <param name="newName">New name (without parent path).</param>
        /// <exception cref="System.IO.DirectoryNotFoundException">Directory " + oldName + " not found.</exception>
        /// <exception cref="System.IO.IOException">Directory " + newName + " already exists.</exception>
        public void RenameDirectory(string pathName, string oldName, string newName)
        {
            // Both names are single segments joined to the common parent, so a rename never moves
            // a directory to another parent.
            var oldPathName = Path.Combine(pathName, oldName);
            var newPathName = Path.Combine(pathName, newName);
            var localOldPath = GetLocalPathName(oldPathName);
            var localNewPath = GetLocalPathName(newPathName);

            if (!m_Directories.ContainsKey(localOldPath))
            {
                throw new DirectoryNotFoundException("Directory " + oldName + " not found.");
            }
            if (m_Directories.ContainsKey(localNewPath))
            {
                throw new IOException("Directory " + newName + " already exists.");
            }

            // Update parent directory.
            var dobj = m_Directories[localOldPath]; // Copy value
            m_Directories.Remove(localOldPath);
            // The renamed entry keeps its old parent key, because the parent does not change.
            m_Directories[localNewPath] = new DirectoryObject(newPathName, dobj.ParentFolderKey); // restore value, with new path.

            // Update all child directories.
            var keys = new List<string>(m_Directories.Keys);
            foreach (var key in keys)
            {
                var dir = m_Directories[key];
                var fn = dir.PathName;
                // Only paths starting with the old path plus a backslash count as children. The
                // directory itself and a sibling like "Old2" are excluded.
                var prefix = LeftOf(fn, oldPathName.Length + 1);
                if (prefix.Equals(oldPathName + "\\"))
                {
                    // The remainder, including its leading backslash, is appended to the new path.
                    // For example, "R\Old\x" becomes "R\New\x", with a parent key derived from the
                    // new path.
                    var ending = fn.Substring(oldPathName.Length);
                    var fn2 = newPathName + ending;
                    var dirname = Path.GetDirectoryName(fn2);
                    var m2 = new DirectoryObject(fn2, GetLocalPathName(dirname));
                    m_Directories.Remove(key);
                    m_Directories[GetLocalPathName(fn2)] = m2;
                }
            }

            // Update all child files
            var keys2 = new List<string>(m_Files.Keys);
            foreach (var key in keys2)
            {
                var f = m_Files[key];
                var fn = f.PathName;
                var prefix = LeftOf(fn, oldPathName.Length + 1);
                if (prefix.Equals(oldPathName + "\\"))
                {
                    var ending = fn.Substring(oldPathName.Length);
                    var fn2 = newPathName + ending;
                    var dirname = Path.GetDirectoryName(fn2);
                    // Moved files share the same content array and get a new write time.
                    var f2 = new FileObject(fn2, GetLocalPathName(dirname), f.FileContent);
                    m_Files.Remove(key);
                    m_Files[GetLocalPathName(fn2)] = f2;
                }
            }

        }

        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        /// <param name="pathName">The file to check.</param>
        /// <returns>True if <paramref name="pathName" /> refers to an existing file. False
        /// if the file does not exist or if <paramref name="pathName" /> is a directory.</returns>
        public bool FileExists(string pathName)
        {
            var localPath = GetLocalPathName(pathName);
            if (m_Files.ContainsKey(localPath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the last write time UTC, see <see cref="File.GetLastWriteTimeUtc(string)"/>
        /// </summary>
        /// <param name="pathName">The path of the file.</param>
        /// <returns>Last write time UTC. If file is not found, its <see cref="DateTime.MinValue"/>.</returns>
        public DateTime GetFileLastWriteTimeUtc(string pathName)
        {
            var localPath = GetLocalPathName(pathName);
            if (m_Files.ContainsKey(localPath))
            {
                return m_Files[localPath].LastWriteTimeUtc;
            }
            // A missing file gives DateTime.MinValue instead of an exception.
            return DateTime.MinValue;
        }

        /// <summary>
        /// Sets the last write time UTC, see <see cref="File.SetLastWriteTimeUtc(string, DateTime)"/>
        /// </summary>
        /// <param name="pathName">The path of the file.</param>
        /// <param name="time">The time.</param>
        /// <exception cref="System.Exception">SetFileLastWriteTimeUtc: File \"" + pathName + "\" not found.</exception>
        public void SetFileLastWriteTimeUtc(string pathName, DateTime time)
        {
            var localPath = GetLocalPathName(pathName);
            if (m_Files.ContainsKey(localPath))
            {
                m_Files[localPath].LastWriteTimeUtc = time;
                return;
            }
            throw new Exception("SetFileLastWriteTimeUtc: File \"" + pathName + "\" not found.");
        }

        /// <summary>
        /// Moves the specified file to a new location.
        /// </summary>
        /// <param name="pathNameFrom">The name of the file to move, including path.</param>
        /// <param name="pathNameTo">The new path for the file.</param>
        /// <exception cref="System.Exception">
        /// Cannot move file \"" + pathNameFrom + "\" to itself.
        /// or
        /// MoveFile: Cannot overwrite file \"" + pathNameTo + "\".
        /// or
        /// MoveFile: Source file \"" + pathNameFrom + "\" not found.
        /// </exception>
        public void MoveFile(string pathNameFrom, string pathNameTo)
        {
            var localPathFrom = GetLocalPathName(pathNameFrom);
            var localPathTo = GetLocalPathName(pathNameTo);
            if (m_Files.ContainsKey(localPathFrom))
            {
                // Keys are compared case-insensitively, so a move that only changes case counts as
                // a move onto itself.
                if (localPathFrom == localPathTo)
                {
                    throw new Exception("Cannot move file \"" + pathNameFrom + "\" to itself.");
                }
                if (!m_Files.ContainsKey(localPathTo))
                {
                    var dirNameTo = Path.GetDirectoryName(pathNameTo);
                    var localDirNameTo = GetLocalPathName(dirNameTo);
                    // The new entry gets a clone of the content, and the source entry is removed
                    // only after the target is stored.
                    m_Files[localPathTo] = new FileObject(pathNameTo, localDirNameTo, (byte[])(m_Files[localPathFrom].FileContent.Clone()));
                    m_Files.Remove(localPathFrom);
                    return;
                }
                throw new Exception("MoveFile: Cannot overwrite file \"" + pathNameTo + "\".");
            }
            throw new Exception("MoveFile: Source file \"" + pathNameFrom + "\" not found.");
        }

        /// <summary>
        /// Reads the specified XML file.
        /// </summary>
        /// <param name="pathName">The path name of the XML file to be read.</param>
        /// <returns>XmlDocument of the file content.</returns>
        /// <exception cref="System.Exception">
        /// ReadXmlFile: Folder \"" + parentFolderName + "\" not found. Cannot read XML file \"" + pathName + "\"
        /// or
        /// ReadXmlFile: File \"" + pathName + "\" not found.
        /// </exception>
        public XmlDocument ReadXmlFile(string pathName)
        {
            var parentFolderName = Path.GetDirectoryName(pathName);
            var localParentFolderName = GetLocalPathName(parentFolderName);
            // A missing parent folder is reported separately from a missing file.
            if (!m_Directories.ContainsKey(localParentFolderName))
            {
                throw new Exception("ReadXmlFile: Folder \"" + parentFolderName + "\" not found. Cannot read XML file \"" + pathName + "\".");
            }
            var localPath = GetLocalPathName(pathName);
            if (!m_Files.ContainsKey(localPath))
            {
                throw new Exception("ReadXmlFile: File \"" + pathName + "\" not found.");
            }
            var doc = new XmlDocument();
            var content = m_Files[localPath].FileContentAsString;
            // LoadXml would fail on a leading BOM character. The content is written without a BOM,
            // and a BOM that was written is dropped when the content is read back.
            doc.LoadXml(content);
            return doc;
        }

        /// <summary>
        /// Writes the specified XML file.
        /// </summary>
        /// <param name="pathName">Path of the file.</param>
        /// <param name="xml">The XML document.</param>
        /// <exception cref="System.Exception">WriteXmlFile: Folder \"" + parentFolderName + "\" not found. Cannot write XML file \"" + pathName + "\".</exception>
        public void WriteXmlFile(string pathName, XmlDocument xml)
        {
            var parentFolderName = Path.GetDirectoryName(pathName);
            var localParentFolderName = GetLocalPathName(parentFolderName);
            if (!m_Directories.ContainsKey(localParentFolderName))
            {
                throw new Exception("WriteXmlFile: Folder \"" + parentFolderName + "\" not found. Cannot write XML file \"" + pathName + "\".");
            }
            var localPath = GetLocalPathName(pathName);
            // Writing replaces any existing file at this path completely.
            m_Files[localPath] = new FileObject(pathName, localParentFolderName, xml.OuterXml);
        }


        /// <summary>
        /// Appends the text to the text file. If the file does not yet exists, a new file
        /// will be created.
        /// </summary>
        /// <param name="pathName">The file path and -name.</param>
        /// <param name="text">The text to append. If this is null or empty, then the function do nothing.</param>
        /// <exception cref="System.Exception">
        /// AppendTextToFile: Folder \"" + parentFolderName + "\" not found. Cannot write to file \"" + pathName + "\".
        /// </exception>
        public void AppendTextToFile(string pathName, string text)
        {
            // Null or empty text changes nothing and creates no file.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            var parentFolderName = Path.GetDirectoryName(pathName);
            var localParentFolderName = GetLocalPathName(parentFolderName);
            if (!m_Directories.ContainsKey(localParentFolderName))
            {
                throw new Exception("AppendTextToFile: Folder \"" + parentFolderName + "\" not found. Cannot write to file \"" + pathName + "\".");
            }
            var localPath = GetLocalPathName(pathName);
            if (m_Files.ContainsKey(localPath))
            {
                var fobj = m_Files[localPath];
                // The text is appended by decoding, concatenating and re-encoding the whole file
                // content.
                fobj.FileContentAsString += text;
                fobj.SetLastWriteTimeUtcNow();
                return;
            }
            m_Files[localPath] = new FileObject(pathName, localParentFolderName, text);
        }


        /// <summary>
        /// Appends the data to binary file. If the file does not yet exists, a new file
        /// will be created.
        /// </summary>
        /// <param name="pathName">The file path and -name.</param>
        /// <param name="data">Data to append. must not be null, but 0-len arrays are allowed.</param>
        /// <exception cref="System.ArgumentNullException">data</exception>
        /// <exception cref="System.Exception">
        /// AppendToFile: Folder \"" + parentFolderName + "\" not found. Cannot write to file \"" + pathName + "\".
        /// </exception>
        public void AppendToFile(string pathName, byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            var parentFolderName = Path.GetDirectoryName(pathName);
            var localParentFolderName = GetLocalPathName(parentFolderName);
            if (!m_Directories.ContainsKey(localParentFolderName))
            {
                throw new Exception("AppendToFile: Folder \"" + parentFolderName + "\" not found. Cannot write to file \"" + pathName + "\".");
            }
            var localPath = GetLocalPathName(pathName);
            if (m_Files.ContainsKey(localPath))
            {
                var fobj = m_Files[localPath];
                var lenOld = fobj.FileContent.Length;
                var lenAdd = data.Length;
                // An empty array leaves an existing file and its write time untouched. It still
                // creates a new, empty file when none exists.
                if(lenAdd < 1)
                {
                    return;
                }
                var lenAll = lenOld + lenAdd;
                var all = new byte[lenAll];
                fobj.FileContent.CopyTo(all, 0);
                data.CopyTo(all, lenOld);
                fobj.FileContent = all;
                fobj.SetLastWriteTimeUtcNow();
                return;
            }
            // The caller's array is cloned so later changes to it do not alter the stored file.
            m_Files[localPath] = new FileObject(pathName, localParentFolderName, (byte[])data.Clone());
        }


        /// <summary>
        /// Reads the specified text file. Supports UTF-8 or UFT-8 with BOM.
        /// </summary>
        /// <param name="pathName">The path name of the text file to be read.</param>
        /// <returns>The text content of the file.</returns>
        /// <exception cref="System.IO.FileNotFoundException">
        /// ReadTextFile: File \"" + pathName + "\" not found.
        /// </exception>
        public string ReadTextFile(string pathName)
        {
            var localPath = GetLocalPathName(pathName);
            if (!m_Files.ContainsKey(localPath))
            {
                throw new FileNotFoundException("ReadTextFile: File \"" + pathName + "\" not found.");
            }
            return m_Files[localPath].FileContentAsString;
        }


        /// <summary>
        /// Gets the path names and file names of files (not directories) of a directory.
        /// </summary>
        /// <param name="pathName">PathName of requested directory</param>
        /// <returns>Path + name of contained files</returns>
        public IEnumerable<string> GetFilesOfDirectory(string pathName)
        {
            var localPath = GetLocalPathName(pathName);
            var retlist = new List<string>();
            foreach (var f in m_Files.Values)
            {
                // The parent key equals the requested directory's key only for direct children, so
                // subfolder contents are not listed.
                if (f.ParentFolderKey == localPath)
                {
                    retlist.Add(f.PathName);
                }
            }
            return retlist;
        }

        /// <summary>
        /// Gets the direcory names of all directories of a directory.
        /// </summary>
        /// <param name="pathName">PathName of requested directory</param>
        /// <returns>Path + name of contained directories</returns>
        public IEnumerable<string> GetDirectoriesOfDirectory(string pathName)
        {
            var localPath = GetLocalPathName(pathName);
            var retlist = new List<string>();
            foreach (var f in m_Directories.Values)
            {
                if (f.ParentFolderKey == localPath)
                {
                    retlist.Add(f.PathName);
                }
            }
            return retlist;
        }


        /// <summary>
        /// Writes the specified file, overriding if this exists.
        /// </summary>
        /// <param name="pathName">The path name of the file to be write.</param>
        /// <param name="data">The data to write.</param>
        /// <exception cref="System.ArgumentNullException">data</exception>
        /// <exception cref="System.Exception">
        /// WriteFile: Cannot write file \"" + pathName + "\". The target folder not exists.
        /// </exception>
        public void WriteFile(string pathName, byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            var parentFolderName = Path.GetDirectoryName(pathName);
            if (!DirectoryExists(parentFolderName))
            {
                throw new Exception("WriteFile: Cannot write file \"" + pathName + "\". The target folder not exists.");
            }
            var localParentFolderName = GetLocalPathName(parentFolderName);
            var localPath = GetLocalPathName(pathName);
            // The caller's array is stored without cloning, unlike in AppendToFile.
            m_Files[localPath] = new FileObject(pathName, localParentFolderName, data);
        }


        /// <summary>
        /// Reads the specified file.
        /// </summary>
        /// <param name="pathName">The path name of the file to be read.</param>
        /// <returns>The byte content of the file.</returns>
        public byte[] ReadFile(string pathName)
        {
            var localPath = GetLocalPathName(pathName);
            if (!m_Files.ContainsKey(localPath))
            {
                throw new FileNotFoundException("ReadTextFile: File \"" + pathName + "\" not found.");
            }
            var fobj = m_Files[localPath];
            // A clone is returned so the caller cannot change the stored content.
            return (byte[])(fobj.FileContent.Clone());
        }
    }
}
