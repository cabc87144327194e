/*
 * One piece of a byte payload that has been split for transfer. Bytes holds the data, Position is
 * its byte offset in the whole payload, and IsLast marks the final piece. It is both a data
 * contract and a protobuf contract, using field numbers 1 to 3.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.TxpCreation.Data
{
    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    [ProtoContract]
   
    public class Chunk
    {
        #region methods
        /// <summary>
        /// The parameterless constructor lets the serializers create an empty instance before
        /// filling its members.
        /// </summary>
        public Chunk()
        {
        }

        public Chunk(byte[] bytes, long position, bool isLast)
        {
            Bytes = bytes;
            Position = position;
            IsLast = isLast;
        }

        #endregion

        #region properties

        [DataMember]
        [ProtoMember(1)]
        public byte[] Bytes { get; set; }

        /// <summary>
        /// Position can only be set by the constructor or by deserialization.
        /// </summary>
        [DataMember(Name = "Position")]
        [ProtoMember(2)]
        public long Position { get; private set; }

        [DataMember(Name = "IsLast")]
        [ProtoMember(3)]
        public bool IsLast { get; set; }

        #endregion
    }
}
