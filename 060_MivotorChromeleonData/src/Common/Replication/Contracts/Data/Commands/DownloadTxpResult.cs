namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// Wraps the result of an download prepare request.
    /// It contains a list of url objects to be checked by the caller 
    /// if the <see cref="Ex"/> member is null.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class DownloadTxpResult : CommandHeaderBase
    {
        /// <summary>
        /// This constructor is needed for first time construction 
        /// without URL and Operation Task Id.
        /// </summary>
        public DownloadTxpResult()
        { }

        /// <summary>
        /// The id of the recently created operation of this download task.
        /// Could be <code>null</code>.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public OperationTaskId OperationTaskId { get; set; }
    }
}
