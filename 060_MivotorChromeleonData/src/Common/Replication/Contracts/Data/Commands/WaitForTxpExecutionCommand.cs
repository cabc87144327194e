namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using System;
    using System.Runtime.Serialization;
    using Mivotor.Chromeleon.Data.Server;

    /// <summary>
    /// Contains the input parameters for a WaitForTxpExecution command.
    /// </summary>
    [ProtoBuf.ProtoContract]
    [DataContract]
    public class WaitForTxpExecutionCommandData
    {
        /// <summary>
        /// The Id of and items to have the content written back to the XVault.
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        [DataMember]
        public TxpItemId ItemId { get; set; }

        /// <summary>
        /// The Transaction Id is used to associate the Txp between the NetVault and the XVault.
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public Guid TransactionId { get; set; }

        /// <summary>
        /// Time to wait for the transaction to be executed.
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(3)]
        public TimeSpan WaitForTimeout { get; set; }
    }

    /// <summary>
    /// The command instructs the XVault to wait for a certain period for the corresponding transaction to finish.
    /// </summary>
    [ProtoBuf.ProtoContract]
    [DataContract]
    public class WaitForTxpExecutionCommand : CommandHeaderBase
    {
    }

    /// <summary>
    /// Contains the result of a WaitForTxpExecution command.
    /// </summary>
    [ProtoBuf.ProtoContract]
    [DataContract]
    public class WaitForTxpExecutionResult : CommandHeaderBase
    {
        /// <summary>
        /// Result state of the command.
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        [DataMember]
        public WaitForResultState State { get; set; }

        /// <summary>
        /// Contains the description of the result of the save operation.
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public SaveResult NetworkSaveResult { get; set; }

        /// <summary>
        /// Error message.
        /// </summary>
        [ProtoBuf.ProtoMember(3)]
        [DataMember]
        public string ErrorMessage { get; set; }
    }
}
