/*
 * A reply that lists Guids under protobuf tag 1. The constructor starts the list empty, and only
 * this class can replace the list.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.Serialization;
  using ProtoBuf;

  [DataContract]
  [ProtoContract]
  public class GetUploadedTxpResult : CommandHeaderBase
  {
    public GetUploadedTxpResult()
    {
      UploadedTxp = new List<Guid>();
    }

    [DataMember]
    [ProtoMember(1)]
    public List<Guid> UploadedTxp
    {
      get;
      private set;
    }
  }
}
