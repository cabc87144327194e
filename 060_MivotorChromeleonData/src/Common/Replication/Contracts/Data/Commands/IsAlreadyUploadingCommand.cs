using System.Runtime.Serialization;

using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    /// <summary>
    /// Determine if an upload is already in progress.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class IsAlreadyUploadingCommand : CommandHeaderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IsAlreadyUploadingCommand"/> class.
        /// </summary>
        public IsAlreadyUploadingCommand()
        {
        }
    }
}
