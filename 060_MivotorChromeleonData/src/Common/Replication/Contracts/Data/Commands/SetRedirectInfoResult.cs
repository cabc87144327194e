using System.Runtime.Serialization;

using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;

using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    /// <summary>
    /// Result associated with <see cref="SetRedirectInfoCommand"/>.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class SetRedirectInfoResult : CommandHeaderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetRedirectInfoResult"/> class.
        /// </summary>
        public SetRedirectInfoResult()
        {
        }

        /// <summary>
        /// Indicates if the set redirect info task is successful or not.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public bool Success { get; set; }
    }
}
