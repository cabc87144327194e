/*
 * Requests spectrum data from a file within a transaction. Three subclasses narrow the request to
 * a list of indices, an index range or a retention time range. The base class carries the file
 * through RawFileCommandBase along with the transaction id, and each subclass adds its own data
 * members.
 */
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  [DataContract( Namespace = RawFileServiceDiscovery.Namespace )]
  public class GetSpectraDataCommand : RawFileCommandBase
  {
    public GetSpectraDataCommand( FileIdentification file, Guid transactionId )
      : base( file )
    {
      TransactionId = transactionId;
    }

    [DataMember]
    public Guid TransactionId { get; set; }
  }

  [DataContract( Namespace = RawFileServiceDiscovery.Namespace )]
  public class GetSpectraByIndicesCommand : GetSpectraDataCommand
  {
    /// <summary>
    /// The array reference is stored as given, so a caller that changes the array afterwards
    /// changes the request.
    /// </summary>
    public GetSpectraByIndicesCommand( FileIdentification file, Guid transactionId, int[] indices )
      : base( file, transactionId )
    {
      Indices = indices;
    }

    /// <summary>
    /// Because the setter is private, the indices are fixed at construction, whereas the range and
    /// time bounds of the sibling commands stay settable.
    /// </summary>
    [DataMember]
    public int[] Indices { get; private set; }
  }

  [DataContract( Namespace = RawFileServiceDiscovery.Namespace )]
  public class GetSpectraByIndexRangeCommand : GetSpectraDataCommand
  {
    public GetSpectraByIndexRangeCommand( FileIdentification file, Guid transactionId, int indexFrom, int indexTo )
      : base( file, transactionId )
    {
      IndexFrom = indexFrom;
      IndexTo = indexTo;
    }

    [DataMember]
    public int IndexFrom { get; set; }

    [DataMember]
    public int IndexTo { get; set; }
  }

  [DataContract( Namespace = RawFileServiceDiscovery.Namespace )]
  public class GetSpectraByTimeRangeCommand : GetSpectraDataCommand
  {
    public GetSpectraByTimeRangeCommand( FileIdentification file, Guid transactionId, double timeFrom, double timeTo )
      : base( file, transactionId )
    {
      TimeFrom = timeFrom;
      TimeTo = timeTo;
    }

    [DataMember]
    public double TimeFrom { get; set; }

    [DataMember]
    public double TimeTo { get; set; }
  }
}
