using System.Runtime.Serialization;

using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;

using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    /// <summary>
    /// Set the redirect info for both database and file paths.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class SetRedirectInfoCommand : CommandHeaderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetRedirectInfoCommand"/> class.
        /// </summary>
        public SetRedirectInfoCommand()
        {
        }
    }
}
