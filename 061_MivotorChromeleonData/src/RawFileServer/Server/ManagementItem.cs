using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Xml;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server {
  [CmDataContract]
  internal class ManagementItem {
    public enum ManagementAction {
      DeleteFileAfterBackup,
      UnknownEnumValue
    }

    public const string FILE_EXTENSION = "mmi";
    public const string FILE_EXTENSION_DOT = "." + FILE_EXTENSION;
    public const string FILE_TEMP_EXTENSION = "~mi";
    public const string FILE_TEMP_EXTENSION_DOT = "." + FILE_TEMP_EXTENSION;
    public const string SAVE_NAME = "Item";

    // representative property
    // will be excluded from serialization, provided by the enclosing context
    private readonly InstalledDatasource m_Datasource;

    // representative property
    // will be excluded from serialization, since we implement the file-save by file management
    // only a temp file will be written, file shifting will be done by directory routine
    private string m_FileName;

    [CmDataMember(MemberName = "File")] private FileIdentification m_AffectedFile;

    [CmDataMember(MemberName = "Action")]
    private readonly EnumSerializationAdapter<ManagementAction> m_Action =
      new EnumSerializationAdapter<ManagementAction>();


    public ManagementItem(InstalledDatasource datasource) { m_Datasource = datasource; }

    public InstalledDatasource Datasource => m_Datasource;

    public ManagementAction Action {
      get { return m_Action.Value; }
      set { m_Action.Value = value; }
    }

    public FileIdentification AffectedFile {
      get { return m_AffectedFile; }
      set { m_AffectedFile = value; }
    }

    public string FileName => m_FileName;

    // if temp file exists, delete it
    // rename file to temp file
    [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode",
      Justification = "one day, we might need it.")]
    private void RenameFileToTempFile() {
      if (File.Exists(m_FileName + FILE_TEMP_EXTENSION_DOT)) {
        File.Delete(m_FileName + FILE_TEMP_EXTENSION_DOT);
      }

      if (File.Exists(m_FileName + FILE_EXTENSION_DOT)) {
        File.Move(m_FileName + FILE_EXTENSION_DOT, m_FileName + FILE_TEMP_EXTENSION_DOT);
      }
    }




    // if file exists, delete it
    // rename temp file to file
    private void RenameTempFileToFile() {
      if (File.Exists(m_FileName + FILE_EXTENSION_DOT)) {
        File.Delete(m_FileName + FILE_EXTENSION_DOT);
      }

      if (File.Exists(m_FileName + FILE_TEMP_EXTENSION_DOT)) {
        File.Move(m_FileName + FILE_TEMP_EXTENSION_DOT, m_FileName + FILE_EXTENSION_DOT);
      }
    }




    private static void DeleteFileIfExists(string fileName) {
      if (File.Exists(fileName)) {
        File.Delete(fileName);
      }
    }


    private void Delete(bool fileItself, bool tempFile) {
      if (string.IsNullOrEmpty(m_FileName)) return;
      if (tempFile) {
        DeleteFileIfExists(m_FileName + FILE_TEMP_EXTENSION_DOT);
      }

      if (fileItself) {
        DeleteFileIfExists(m_FileName + FILE_EXTENSION_DOT);
      }
    }

    public void Save() {
      // A new item gets its name from the current tick count in the management folder; if that
      // name is taken as either the final or the temp file, "_0", "_1", ... are appended until
      // both are free.
      if (string.IsNullOrEmpty(m_FileName)) {
        var currentTime = DateTime.Now;
        var fileName = Path.Combine(m_Datasource.ManagementFolder,
          currentTime.Ticks.ToString(CultureInfo.InvariantCulture));
        var candidate = fileName;
        int counter = 0;
        while (File.Exists(candidate + FILE_EXTENSION_DOT) || File.Exists(candidate + FILE_TEMP_EXTENSION_DOT)) {
          candidate = string.Format("{0}_{1}", fileName, counter);
          ++counter;
        }

        m_FileName = candidate;
      }

      var writer = new CmDataWriter();
      writer.Target.WriteObject(SAVE_NAME, this);

      // first we stay on existing file only to be secure we can restore last well known state in case of errors
      Delete(false, true);

      try {
        writer.XmlDocument.Save(m_FileName + FILE_TEMP_EXTENSION_DOT);
      } catch (Exception) {
        Delete(false, true);
        throw;
      }

      // only if saving was successfull, we go to the modified state
      Delete(true, false);
      RenameTempFileToFile();
    }

    public void Load(string fileName) {
      m_FileName = fileName;

      var exists = File.Exists(m_FileName + FILE_EXTENSION_DOT);
      var existsTemp = File.Exists(m_FileName + FILE_TEMP_EXTENSION_DOT);

      // A temp file with no final file means a save stopped between deleting the old file and
      // renaming, so the temp file is promoted to the final file.
      if (existsTemp && !exists) {
        RenameTempFileToFile();
        existsTemp = false;
        exists = true;
      }
      else if (existsTemp) {
        if (exists) {
          Delete(false, true);
        }
      }

      var xmlDoc = new XmlDocument();
      // Throws if neither file exists under this base name.
      xmlDoc.Load(m_FileName + FILE_EXTENSION_DOT);
      var reader = new CmDataReader(xmlDoc, null);
      reader.Source.ReadObject(SAVE_NAME, this, true);
    }

    /// <summary>
    /// Removes both the final and the temp file; does nothing if the item was never saved or
    /// loaded.
    /// </summary>
    public void Delete() { Delete(true, true); }
  }
}
