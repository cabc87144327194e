/*
 * Declares, as one interface, every file and directory operation the user management storage uses,
 * so callers depend on no concrete file system; it holds no logic of its own.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Mivotor.Chromeleon.Common.UserManagement.FileAccess
{
    /// <summary>
    /// The file operations the user management data is read and written through, so that the
    /// storage can be the file system or a stand-in.
    /// </summary>
    public interface ICmUserFileAccessLayer
    {
        string AccessLayerTypeId { get; }

        bool FileExists(string pathName);

        DateTime GetFileLastWriteTimeUtc(string pathName);

        void SetFileLastWriteTimeUtc(string pathName, DateTime time);

        bool DirectoryExists(string pathName);

        void CreateDirectory(string pathName);

        void RenameDirectory(string pathName, string oldName, string newName);

        void CopyFile(string pathNameFrom, string pathNameTo, bool overwrite);

        void MoveFile(string pathNameFrom, string pathNameTo);

        void DeleteFile(string pathName);

        void DeleteDirectory(string pathName, bool recursive);

        /// <summary>
        /// XML is read and written as whole XmlDocument objects. WriteFile, ReadFile and
        /// AppendToFile move raw bytes, and the text methods move strings.
        /// </summary>
        XmlDocument ReadXmlFile(string pathName);

        void WriteXmlFile(string pathName, XmlDocument xml);

        void AppendToFile(string pathName, byte[] data);

        void AppendTextToFile(string pathName, string text);

        string ReadTextFile(string pathName);

        IEnumerable<string> GetFilesOfDirectory(string pathName);

        IEnumerable<string> GetDirectoriesOfDirectory(string pathName);

        void WriteFile(string pathName, byte[] data);

        byte[] ReadFile(string pathName);
    }
}
