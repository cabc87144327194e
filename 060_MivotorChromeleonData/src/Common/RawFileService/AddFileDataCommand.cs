/*
 * Carries a byte block for a file, identified through RawFileCommandBase, plus a transaction id.
 * The constructor stores both without checks, so null data is accepted.
 */
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class AddFileDataCommand : RawFileCommandBase
    {
        public AddFileDataCommand(FileIdentification file, Guid transactionId, byte[] data) : base(file)
        {
            TransactionId = transactionId;
            Data = data;
        }

        [DataMember]
        public Guid TransactionId { get; set; }

        [DataMember]
        public byte[] Data { get; set; }
    }
}
