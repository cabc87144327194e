using System.IO;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Data class for custom raw item
  /// </summary>
  [CmDataContract]
  public class CustomRawItemData : ItemData, IHashable
  {
    #region Properties

    /// <summary>
    /// the raw file data source of the item
    /// </summary>
    public IDataSource RawFileDataSource { get; set; }

    /// <summary>
    /// File ID (filename/identifier).
    /// </summary>
    public string FileId { get; set; }

    /// <summary>
    /// Hash over the raw file.
    /// </summary>
    public byte[] RawFileHash { get; set; }

    /// <summary>
    /// Temporary file from which the raw data is copied into the raw file.
    /// </summary>
    public FileInfo TempFileInfo { get; set; }

    public static readonly string PropertyFileId = "FileId";

    #endregion

    /// <summary>
    /// initial position in the change file where the data was written during this session.
    /// </summary>
    internal long FirstWrittenFilePosition { get; set; }
    
    /// <summary>
    /// last position in the change file where the data was written during this session.
    /// </summary>
    internal long LastWrittenFilePosition { get; set; }
    // ----------------------------------------------------------------------------------------------------------------
    
    public CustomRawItemData(DataItem item)
      : base(item)
    {
      // -1 marks that nothing was written in this session; CustomRawItemMapper returns
      // RawDataRange.Unspecified for it.
      FirstWrittenFilePosition = -1;
      LastWrittenFilePosition = -1;
    }

    internal CustomRawItemData(CustomRawItemData data, DataItem item)
      : base(data, item)
    {
      // A copy starts a new session, so the write positions are reset rather than copied.
      FirstWrittenFilePosition = -1;
      LastWrittenFilePosition = -1;
    }

    internal override ItemData Copy(DataItem newItem)
    {
      return new CustomRawItemData(this, newItem);
    }

    /// <summary>
    /// Left empty on purpose; the raw file hash is written by
    /// CustomRawItemMapper.WriteRawDataHashToHashStream, which reads it from the file server.
    /// </summary>
    public void AddToHash(IHashWriter writer)
    {
      // RawFileHash is not added to the hash here. It is added in the CustomRawItemMapper.
    }
  }
}
