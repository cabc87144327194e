using System.Runtime.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    /// <summary>
    /// command structure for uploading the Txp sequences from the client.  
    /// </summary>
    [ProtoContract, DataContract]
    public class TransmitTxpCommand : CommandHeaderBase
    {
        /// <summary>
        /// Parameterless form needed by the serializers.
        /// </summary>
        public TransmitTxpCommand()
        {
        }

        /// <summary>
        /// Tells the receiver whether the chunks are binary serialized.
        /// </summary>
        public TransmitTxpCommand(bool useBinary)
        {
            IsUsingBinarySerializedChunks = useBinary;
        }
    }
}
