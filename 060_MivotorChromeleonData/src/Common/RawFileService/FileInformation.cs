using System;
using System.Linq;
using System.Runtime.Serialization;


namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  /// <summary>
  /// Information about a raw file.  
  /// </summary>
  /// <remarks>
  /// Note that specific members might be <c>null</c> while others
  /// might have valid values.  Refer to <see cref="GetFileInformationCommand"/> and
  /// to <see cref="GetFileInformationResult"/> for details.
  /// </remarks>
  [DataContract(Namespace = RawFileServiceDiscovery.Namespace)]
  [Mivotor.Common.Serialization.CmDataContract]
  public class FileInformation : IFileInformation
  {
    /// <summary>
    /// Defaults mark every value as unknown: a missing file, no failed check, and -1 for size and
    /// item count, which callers read as "not available".
    /// </summary>
    public FileInformation()
    {
      Exists = false;
      IntegrityCheckFailed = false;
      // A negative size means the size is unknown, so zero stays free for a real empty file.
      Size = -1;
      ItemCount = -1;
    }

    /// <summary>
    /// Indicates whether the file exists.
    /// </summary>
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "FileExists")]
    [DataMember]
    public bool Exists { get; set; }

    /// <summary>
    /// Indicates whether the integrity check for the file failed.
    /// </summary>
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "FileIntegrityCheckFailed")]
    [DataMember]
    public bool IntegrityCheckFailed { get; set; }

    /// <summary>
    /// The file's hash calculated from the whole file.
    /// </summary>
    [DataMember]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "RawFileHash")]
    public byte[] RawFileHash { get; set; }

    /// <summary>
    /// Indicates the size of the requested file or item.<br/>
    /// If this information does not exist, the value is negative.
    /// </summary>
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "Size")]
    [DataMember]
    public long Size { get; set; }

    /// <summary>
    /// Number of items in a pac file or -1
    /// This is the info how many blocks are contained in a pac file or the number of steps (splits) in a TQD file
    /// </summary>
    [DataMember]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "ItemCount")]
    public int ItemCount { get; set; }

    /// <summary>
    /// The must not be used in remoting scenarios!
    /// </summary>
    public string Location
    {
      // This always throws, so callers must use the other members; a local path has no meaning for
      // a remote client.
      get { throw new NotSupportedException(); }
    }
  }
}
