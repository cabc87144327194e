/*
 * Implements ICmUserFileAccessLayer by passing each call directly to System.IO on the local file
 * system, under the type id "filesystem". Most methods are one-line wrappers and throw the
 * System.IO exceptions of the call they wrap. GetFileLastWriteTimeUtc, AppendToFile,
 * AppendTextToFile, GetFilesOfDirectory and WriteFile add handling for missing paths or null or
 * empty input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Mivotor.Chromeleon.Common.UserManagement.FileAccess
{
  internal class DirectFileSystemFileAccessLayer : ICmUserFileAccessLayer
  {
    public DirectFileSystemFileAccessLayer()
    {
    }

    public string AccessLayerTypeId
    {
      get { return "filesystem"; }
    }

    public bool FileExists(string pathName)
    {
      return File.Exists(pathName);
    }

    public DateTime GetFileLastWriteTimeUtc(string pathName)
    {
      var file = new FileInfo(pathName);
      // A missing file yields DateTime.MinValue rather than an exception.
      return file.Exists ? file.LastWriteTimeUtc : DateTime.MinValue;
    }

    public void SetFileLastWriteTimeUtc(string pathName, DateTime time)
    {
      File.SetLastWriteTimeUtc(pathName, time);
    }

    public bool DirectoryExists(string pathName)
    {
      return Directory.Exists(pathName);
    }

    public void CreateDirectory(string pathName)
    {
      Directory.CreateDirectory(pathName);
    }

    /// <summary>
    /// Both names are relative to pathName. Directory.Move throws if the new name already exists.
    /// </summary>
    public void RenameDirectory(string pathName, string oldName, string newName)
    {
      var oldPathName = Path.Combine(pathName, oldName);
      var newPathName = Path.Combine(pathName, newName);
      Directory.Move(oldPathName, newPathName);
    }

    /// <summary>
    /// With overwrite false, File.Copy throws IOException when the target exists.
    /// </summary>
    public void CopyFile(string pathNameFrom, string pathNameTo, bool overwrite)
    {
      File.Copy(pathNameFrom, pathNameTo, overwrite);
    }

    public void MoveFile(string pathNameFrom, string pathNameTo)
    {
      File.Move(pathNameFrom, pathNameTo);
    }

    public void DeleteFile(string pathName)
    {
      // File.Delete does not throw when the file is missing.
      File.Delete(pathName);
    }

    public void DeleteDirectory(string pathName, bool recursive)
    {
      // With recursive false, a directory that is not empty cannot be deleted and IOException is
      // thrown.
      Directory.Delete(pathName, recursive);
    }

    public XmlDocument ReadXmlFile(string pathName)
    {
      var doc = new XmlDocument();
      doc.Load(pathName);
      return doc;
    }

    public void WriteXmlFile(string pathName, XmlDocument xml)
    {
      xml.Save(pathName);
    }

    public void AppendToFile(string pathName, byte[] data)
    {
      if (data == null)
      {
        throw new ArgumentNullException("data");
      }
      // An empty array returns before the file is opened, so no file is created.
      if (data.Length < 1)
      {
        return;
      }

      // OpenOrCreate plus seeking to the end appends to an existing file or creates a new one.
      using (var file = File.Open(pathName, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite))
      {
        file.Seek(0, SeekOrigin.End);
        using (new BinaryWriter(file))
        {
          file.Write(data, 0, data.Length);
        }
      }
    }

    public void AppendTextToFile(string pathName, string text)
    {
      // Null or empty text returns early; otherwise AppendAllText creates a missing file.
      if (String.IsNullOrEmpty(text))
      {
        return;
      }

      File.AppendAllText(pathName, text);
    }

    public string ReadTextFile(string pathName)
    {
      return File.ReadAllText(pathName);
    }

    public IEnumerable<string> GetFilesOfDirectory(string pathName)
    {
      // A missing directory gives an empty list, while GetDirectoriesOfDirectory lets
      // DirectoryNotFoundException through.
      if (!DirectoryExists(pathName))
      {
        return new List<string>();
      }

      return Directory.GetFiles(pathName);
    }

    public IEnumerable<string> GetDirectoriesOfDirectory(string pathName)
    {
      return Directory.GetDirectories(pathName);
    }

    public void WriteFile(string pathName, byte[] data)
    {
      if (data == null)
      {
        throw new ArgumentNullException("data");
      }

      // WriteAllBytes creates the file or replaces its whole content.
      File.WriteAllBytes(pathName, data);
    }

    public byte[] ReadFile(string pathName)
    {
      return File.ReadAllBytes(pathName);
    }

  }
}
