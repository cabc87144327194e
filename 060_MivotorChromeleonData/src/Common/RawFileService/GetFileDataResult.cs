/*
 * Wraps the bytes read from a file in a data contract result; the bytes are set at construction
 * and can be replaced later.
 */
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  [DataContract( Namespace = RawFileServiceDiscovery.Namespace )]
  public class GetFileDataResult
  {
    public GetFileDataResult( byte[] data )
    {
      Data = data;
    }

    [DataMember]
    public byte[] Data { get; set; }
  }
}
