using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  /// <summary>
  /// StartPosition ranges from 0 to the file length, and a MaxNumberOfBytes of 0 asks for the whole
  /// file.
  /// </summary>
  [DataContract( Namespace = RawFileServiceDiscovery.Namespace )]
  public class GetFileDataCommand : RawFileCommandBase
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="GetFileDataCommand"/> class.
    /// </summary>
    /// <param name="file">The file.</param>
    /// <param name="start">The byte position within the file to start copying. Range 0 to file length.</param>
    /// <param name="numBytes">The max. number of bytes to copy. If 0 the whole file will be copied.</param>
    /// <param name="transactionId">A transaction id.</param>
    public GetFileDataCommand( FileIdentification file, long start, long numBytes, Guid transactionId )
      : base( file )
    {
      StartPosition = start;
      MaxNumberOfBytes = numBytes;
      TransactionId = transactionId;
    }

    [DataMember]
    public long StartPosition { get; set; }

    [DataMember]
    public long MaxNumberOfBytes { get; set; }

    [DataMember]
    public Guid TransactionId { get; set; }
  }

}
