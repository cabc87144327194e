using System;
using System.ServiceModel;

using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Common.Serialization;

using SessionID = System.UInt32;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Represents the contract of the WCF services on the DataVault that deal with locking,
    /// logging off and revoking of the clients and bulk commands.
    /// 
    /// <para>The <see cref="LockingService"/> provides the implementation of this contract on the server side.</para>
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public interface ILockingService
    {
        /// <summary>
        /// Acquires locks and performs version checks.
        /// 
        /// <para>The interface mirrors the functionality of <see cref="AcquireLocksCommand"/>. It is expected
        /// that the incoming contract has been created accordingly.</para>
        /// </summary>
        /// <param name="command">Contract object that contains the content of the <see cref="AcquireLocksCommand"/></param>
        /// <returns>Result object that represents the result of the operation</returns>
        [OperationContract]
        [return: XmlSerializationAdapter]
        XmlSerializationAdapter<AcquireLocksResult> AcquireLocks([XmlSerializationAdapter] XmlSerializationAdapter<AcquireLocksCommand> command);

        /// <summary>
        /// Revokes the locks of a certain user. This is used by legacy lock management of Chromeleon.
        /// 
        /// <para>The interface mirrors the functionality of <see cref="ReleaseLocksCommand"/>. It is expected
        /// that the incoming contract has been created accordingly.</para>
        /// </summary>
        /// <param name="command">Contract object that contains the content of the <see cref="ReleaseLocksCommand"/></param>
        /// <returns>Result object that represents the result of the operation</returns>
        [OperationContract]
        [return: XmlSerializationAdapter]
        XmlSerializationAdapter<ReleaseLocksResult> ReleaseLocks([XmlSerializationAdapter] XmlSerializationAdapter<ReleaseLocksCommand> command);

        /// <summary>
        /// Attempts to extend the lease of existing locks.
        /// 
        /// <para>The interface mirrors the functionality of <see cref="HeartBeatCommand"/>. It is expected
        /// that the incoming contract has been created accordingly.</para>
        /// </summary>
        /// <param name="command">Contract object that contains the content of the <see cref="HeartBeatCommand"/></param>
        /// <returns>Result object that represents the result of the operation</returns>
        [OperationContract]
        [return: XmlSerializationAdapter]
        XmlSerializationAdapter<HeartBeatResult> DoHeartBeat([XmlSerializationAdapter] XmlSerializationAdapter<HeartBeatCommand> command);

        /// <summary>
        /// Sends suicide notification to the server.
        /// 
        /// <para>The interface mirrors the functionality of <see cref="LogOffCommand"/>. It is expected
        /// that the incoming contract has been created accordingly.</para>
        /// </summary>
        /// <param name="command">Contract object that contains the content of the <see cref="LogOffCommand"/></param>
        [OperationContract(IsOneWay = true)]
        void LogOffClient([XmlSerializationAdapter] XmlSerializationAdapter<LogOffCommand> command);

        /// <summary>
        /// Executes a bulk command. To make parallel execution possible the bulk command provides a list
        /// of commands to execute in parallel. The request that contains the bulk command will is blocked
        /// until all the commands contained inside the bulk command are finished.
        /// 
        /// <para>The interface mirrors the functionality of <see cref="BulkCommand"/>. It is expected
        /// that the incoming contract has been created accordingly.</para>
        /// </summary>
        /// <param name="commands">Contract object that contains the content of the request to execute the bulk command</param>
        /// <returns>Result object that represents the result of the operation</returns>
        [OperationContract]
        [return: XmlSerializationAdapter]
        XmlSerializationAdapter<BulkResult> ExecuteCommandBulk([XmlSerializationAdapter] XmlSerializationAdapter<BulkCommand> commands);
    }

    /// <summary>
    /// Administrative counterpart of ILockingService, exposed as a separate contract so revoking
    /// other clients' locks and querying lock state can be bound and secured apart from ordinary
    /// client traffic.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public interface ILockingAdminService
    {
        /// <summary>
        /// Like the client operations, the command and result travel wrapped in
        /// XmlSerializationAdapter, so both ends must agree on the XML shape of RevokeLocksCommand
        /// and RevokeLocksResult.
        /// </summary>
        [OperationContract]
        [return: XmlSerializationAdapter]
        XmlSerializationAdapter<RevokeLocksResult> RevokeLocks([XmlSerializationAdapter] XmlSerializationAdapter<RevokeLocksCommand> command);

        /// <summary>
        /// Reports lock information for items; the locking depth of the request is chosen through
        /// GetInfoCommandType.
        /// </summary>
        [OperationContract]
        [return: XmlSerializationAdapter]
        XmlSerializationAdapter<GetInfoResult> GetInfo([XmlSerializationAdapter] XmlSerializationAdapter<GetInfoCommand> command);
    }
}
