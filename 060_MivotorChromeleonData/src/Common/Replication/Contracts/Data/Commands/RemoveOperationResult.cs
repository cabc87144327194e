using System.Runtime.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    /// <summary>
    /// Shows up if a given operation task was removed from the replication service. 
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class RemoveOperationResult : CommandHeaderBase
    {
        /// <summary>
        /// Construct an <see cref="RemoveOperationResult"/> object. 
        /// </summary>
        public RemoveOperationResult()
        {}

        /// <summary>
        /// Flag to show if a removal was done (successfully) or not. 
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        public bool Removed { get; set; }
    }
}
