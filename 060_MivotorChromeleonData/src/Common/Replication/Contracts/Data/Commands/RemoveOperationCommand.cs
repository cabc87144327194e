namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// Provides the task id for an operation task to be removed by the task cache. 
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class RemoveOperationCommand : CommandHeaderBase
    {
        /// <summary>
        /// Constructs a <see cref="RemoveOperationCommand"/> object. 
        /// </summary>
        public RemoveOperationCommand()
        { }
    }
}
