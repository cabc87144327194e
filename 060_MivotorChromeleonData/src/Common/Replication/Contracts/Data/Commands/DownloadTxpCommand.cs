namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using System;
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// Provides all data which is needed to build single download url operation.
    ///
    /// It represents one command element in the o <see cref="IDownloadCommand"/>
    /// collection.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class DownloadTxpCommand : CommandHeaderBase, IDownloadCommand
    {
        /// <summary>
        /// The url which needs to be handled by a download token 
        /// cache service request.
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        public Uri Url;

        /// <summary>
        /// Constructs a <see cref="DownloadTxpCommand"/> object. 
        /// </summary>
        public DownloadTxpCommand()
        { }

        /// <summary>
        /// Constructs an <see cref="DownloadTxpCommand"/> message object. 
        /// </summary>
        /// <param name="useBinary">
        /// Use the binary coded data type while transmitting the message object or not.<br/>
        /// 
        /// Currently only supported for data vault and host information requests see 
        /// <see cref="DataCommunicationDataContractSurrogate.AddKnownTypeCommand"/>
        /// as well as <see cref="DataCommunicationDataContractSurrogate.TryGetKnownTxpCommand"/>. 
        /// </param>
        /// <param name="url">The url of the object to be handled by the download token cache.</param>
        /// <param name="numberOfChunks">The number of chunks for the download item.</param>
        public DownloadTxpCommand(bool useBinary, Uri url, int numberOfChunks)
        {
            // No validation is done here: a null url or a zero or negative chunk count is stored
            // as given. The parameterless constructor leaves Url null and NumberOfChunks at 0.
            Url = url;
            NumberOfChunks = numberOfChunks;
            // The binary flag lives on the base header, so it is serialized with the header fields
            // and not with the members of this class.
            IsUsingBinarySerializedChunks = useBinary;
        }

        /// <summary>
        /// Number of chunks of the source output stream of the remote transaction 
        /// pack item which should be downloaded later.
        /// </summary>
        [ProtoMember(2)]
        [DataMember]
        public int NumberOfChunks { get; set; }
    }
}
