/*
 * Result holding only the transaction id handed to its constructor, serialized under the same data
 * contract namespace as the commands.
 */
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class AddFileDataResult
    {
        public AddFileDataResult(Guid transactionId)
        {
            TransactionId = transactionId;
        }

        [DataMember]
        public Guid TransactionId { get; set; }
    }
}
