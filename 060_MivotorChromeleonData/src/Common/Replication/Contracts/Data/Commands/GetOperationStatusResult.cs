namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// Wraps the result of a download prepare request.
    /// It contains a list of url objects to be checked by the caller 
    /// if the <see cref="CommandHeaderBase.Exception"/> member is null.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class GetOperationStatusResult : CommandHeaderBase
    {
        /// <summary>
        /// Specifies the status of the task operation initiated by a command.
        /// Includes the available notifications. 
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        private OperationStatusResponse m_OperationStatus;

        /// <summary>
        /// Constructs an object without including the notification list. 
        /// The collection is initialized empty, and references are passed 
        /// to the collection from the client.
        /// </summary>
        public GetOperationStatusResult() : this(null)
        {}

        /// <summary>
        /// Constructs an <see cref="GetOperationStatusResult"/> object.
        /// </summary>
        /// <param name="operationStatus"></param>
        public GetOperationStatusResult(OperationStatusResponse operationStatus)
        {
            // A null status is accepted. The parameterless constructor, used for deserialization,
            // leaves the status null.
            m_OperationStatus = operationStatus;
        }

        /// <summary>
        /// The result of an asynchronous data vault service method call. 
        /// </summary>
        public OperationStatusResponse OperationStatus
        {
            // Read only. The serializers fill the private field directly, which is why the field,
            // not this property, carries the member attributes.
            get { return m_OperationStatus; }
        }
    }
}
