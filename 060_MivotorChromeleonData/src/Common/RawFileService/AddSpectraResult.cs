/*
 * Result holding only the transaction id handed to its constructor, in the same data contract
 * namespace as AddSpectraCommand.
 */
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class AddSpectraResult
    {
        public AddSpectraResult(Guid transactionId)
        {
            TransactionId = transactionId;
        }

        [DataMember]
        public Guid TransactionId { get; set; }
    }
}
