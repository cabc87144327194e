/*
 * Acts as the client-side proxy that sends replication and transaction-package commands to a
 * remote WCF service and unpacks their typed results. Each public operation serializes its
 * argument into chunks with ChunkUtil. Some operations also check those chunks with
 * PreflightCheck. Most then pass the chunks through RetryCommandOnCorruptedChannel to
 * ExecuteChunkedCommand, which streams them one by one through Execute and the shared wrapped
 * client. The returned result is checked by CheckOperationResultType and cast to the expected
 * result header, and any other header throws. The wrapped client sits behind a lock and must be
 * set by Initialize (through Create) before any call; after a retryable failure it is closed and
 * rebuilt from the stored service address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;

using Mivotor.Chromeleon.Common.TxpCreation.Data;

using Mivotor.Chromeleon.Common.WcfHosts;

using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Services;
using Mivotor.Chromeleon.Data.Common.Replication.Exceptions;

using JetBrains.Annotations;

using log4net;

using ProtoBuf.ServiceModel;
using Mivotor.Chromeleon.Data.Common.RawFileService;

namespace Mivotor.Chromeleon.Data.Common.Replication.Client
{
	/// <summary>
	/// The constructor is protected, so outside code gets instances through Create or a subclass.
	/// ReInitialize is virtual, so a subclass can change how the channel is rebuilt after a
	/// failure.
	/// </summary>
	public class TxpExecutionServiceClient : ServiceChannelClient<ITxpExecutionService>, ITxpExecutionServiceClient, IRetryOnCorruptedChannel
	{
		private static readonly ILog s_Log = log4net.LogManager.GetLogger(typeof(TxpExecutionServiceClient));
		/// <summary>
		/// A random id created per instance and written into the log lines, so messages from
		/// several clients can be told apart.
		/// </summary>
		private readonly Guid m_InstanceId;
		/// <summary>
		/// Guards every read and replacement of m_WrappedClient. Monitor locks are reentrant, so
		/// the setter can log EndPointHost, which reads WrappedClient again, while it already holds
		/// this lock.
		/// </summary>
		private readonly object m_LockClientObject = new object();

		private ServiceClientWrapper<ITxpExecutionService> m_WrappedClient;
		/// <summary>
		/// Computed once in Initialize and reused each time the client is rebuilt, so a rebuilt
		/// client always targets the same service URI.
		/// </summary>
		private Uri m_ServiceAddress;
		/// <summary>
		/// Number of retries allowed after the first failed attempt, not the total number of
		/// attempts.
		/// </summary>
		private int m_MaxRetryCount = 3;

		protected TxpExecutionServiceClient()
		{
			m_InstanceId = Guid.NewGuid();
		}

		/// <summary>
		/// With the default of 3, a retryable command runs at most 4 times; with 0 it runs once.
		/// Negative values also disable retries, because the retryCount &lt; MaxRetryCount check
		/// fails at once.
		/// </summary>
		public int MaxRetryCount
		{
			get
			{
				return m_MaxRetryCount;
			}
			set
			{
				m_MaxRetryCount = value;
			}
		}

		[NotNull]
		private ServiceClientWrapper<ITxpExecutionService> WrappedClient
		{
			// Throws InvalidOperationException, after logging the current stack trace, when read
			// before Initialize has assigned a client. This is how calls on an uninitialized
			// instance turn into an exception.
			get
			{
				lock (m_LockClientObject)
				{
					if (m_WrappedClient != null)
					{
						return m_WrappedClient;
					}
					s_Log.Warn(string.Format("TXP Execution Client Instance: {0} - Wcf client is not initialized. \r\n {1}", InstanceId, Environment.StackTrace));
					throw new InvalidOperationException("MUST BE INITIALIZED FIRST!");
				}
			}
			set
			{
				// Null is rejected before the lock is taken. A factory result of null (it returns
				// null when no endpoint address exists) therefore surfaces as
				// ArgumentNullException and leaves the previous client untouched.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				lock (m_LockClientObject)
				{
					if (m_WrappedClient != null)
					{
						// Any error from closing the old channel is logged and swallowed. The
						// finally clears the field, so the new client is still stored even if
						// Close failed.
						try
						{
							s_Log.Debug(string.Format("TXP Execution Client Instance: {0} - Closing old wcf client for host '{1}'.", InstanceId, EndPointHost));

							m_WrappedClient.Close();
						}
						catch (Exception e)
						{
							s_Log.Warn(string.Format("TXP Execution Client Instance: {0} - Cannot close old wcf client client properly", InstanceId), e);
						}
						finally
						{
							m_WrappedClient = null;
						}
					}
					if (m_WrappedClient == null)
					{
						m_WrappedClient = value;
						s_Log.Debug(string.Format("TXP Execution Client Instance: {0} - New wcf client initialized for host '{1}'.", InstanceId, EndPointHost));
					}
				}
			}
		}

		private Guid InstanceId
		{
			get
			{
				return m_InstanceId;
			}
		}

		private string EndPointHost
		{
			get
			{
				// Falls back to a resource text when no endpoint is known, so log and error
				// messages can be built before initialization or after the client broke.
				string hostString = ErrorMessages.AbstractTxpExecutionClient_EndPointHost_unknown_server_host;

				if (Endpoint != null &&
					null != Endpoint.Address &&
					null != Endpoint.Address.Uri)
				{
					hostString = Endpoint.Address.Uri.DnsSafeHost;
				}

				return hostString;
			}
		}

		private ServiceEndpoint Endpoint
		{
			get
			{
				// Swallows every exception, including the uninitialized-client one thrown by
				// WrappedClient, and reports it as null so that EndPointHost never throws.
				try
				{
					return WrappedClient.Endpoint;
				}
				catch
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Return server info description object.
		/// </summary>
		public ReplicationServerInfo GetServerInfo()
		{
			ReplicationServerInfo serverInfo = null;

			// This command has no real argument, but ExecuteChunkedCommand always sends chunks[0].
			// A placeholder string is serialized so that there is at least one chunk.
			var chunks = ChunkUtil.CreateDataChunks("empty data placeholder", "Empty byte array for given server info request", true);
			var result = RetryCommandOnCorruptedChannel(ExecuteChunkedCommand, new GetServerInfoCommand { IsUsingBinarySerializedChunks = true }, chunks);

			// Errors reported inside the result are raised here, after the retry wrapper has
			// returned, so they are never retried.
			CheckOperationResultType(result);
			var serverInfoResult = result.ResultHeader as GetServerInfoResult;

			if (serverInfoResult != null)
			{
				serverInfo = serverInfoResult.ReplicationServerInfo;
			}
			else
			{
				// Always throws. serverInfo stays null only on a path that never returns normally.
				ThrowUnexpectedResultTypeException(typeof(GetServerInfoResult));
			}

			return serverInfo;
		}

		/// <summary>
		/// Get last sequence uri used to update a user data vault.
		/// </summary>
		/// <param name="txpItemId">The item identifier.</param>
		/// <exception cref="System.ArgumentNullException">txpItemId</exception>
		public Guid GetLastUploadedTxp(TxpItemId txpItemId)
		{
			Guid lastReceivedSequence = Guid.Empty;

			// The null check comes after the local default is set but before any chunking or
			// network work.
			if (txpItemId == null)
			{
				throw new ArgumentNullException("txpItemId");
			}

			var commandData = new GetLastUploadedTxpCommandData
			{
				TxpItemId = txpItemId
			};

			var chunks = ChunkUtil.CreateDataChunks(commandData, "Empty byte array for given sequence URI", true);
			var result = RetryCommandOnCorruptedChannel(ExecuteChunkedCommand, new GetLastUploadedTxpCommand { IsUsingBinarySerializedChunks = true }, chunks);

			CheckOperationResultType(result);
			var lastReceivedTxpUriResult = result.ResultHeader as GetLastUploadedTxpResult;

			if (lastReceivedTxpUriResult != null)
			{
				lastReceivedSequence = lastReceivedTxpUriResult.LastUploadedTxp;
			}
			else
			{
				ThrowUnexpectedResultTypeException(typeof(GetLastUploadedTxpResult));
			}

			return lastReceivedSequence;
		}

		/// <summary>
		/// Gets logical continuous sequence of uploaded txp.
		/// </summary>
		/// <param name="txpItemId">The item identifier.</param>
		/// <exception cref="System.ArgumentNullException">txpItemId</exception>
		public IList<Guid> GetUploadedTxp(TxpItemId txpItemId)
		{
			var uploadedTxps = new List<Guid>();
			if (txpItemId == null)
			{
				throw new ArgumentNullException("txpItemId");
			}
			var commandData = new GetUploadedTxpCommandData
			{
				TxpItemId = txpItemId
			};
			var chunks = ChunkUtil.CreateDataChunks(commandData, "Empty byte array for given sequence URI", true);
			var result = RetryCommandOnCorruptedChannel(ExecuteChunkedCommand, new GetUploadedTxpCommand { IsUsingBinarySerializedChunks = true }, chunks);

			CheckOperationResultType(result);
			var uploadedTxpResult = result.ResultHeader as GetUploadedTxpResult;
			if (uploadedTxpResult != null)
			{
				// Copies the server's list into a fresh List, so the caller gets a mutable
				// collection that does not share the header's list.
				uploadedTxps.AddRange(uploadedTxpResult.UploadedTxp);
			}
			else
			{
				ThrowUnexpectedResultTypeException(typeof(GetUploadedTxpResult));
			}
			return uploadedTxps;
		}

		/// <summary>
		/// Retrieves status about given task id
		/// </summary>
		/// <param name="taskIdentifier">The task identifier.</param>
		public OperationStatusResponse GetOperationStatus([NotNull]OperationTaskId taskIdentifier)
		{
			OperationStatusResponse operationStatus = null;
			var commandData = taskIdentifier;
			var chunks = ChunkUtil.CreateDataChunks(commandData, "Task id of status request.", true);

			var result = RetryCommandOnCorruptedChannel(ExecuteChunkedCommand, new GetOperationStatusCommand { IsUsingBinarySerializedChunks = true }, chunks);
			CheckOperationResultType(result);
			var statusResult = result.ResultHeader as GetOperationStatusResult;
			if (statusResult != null)
			{
				operationStatus = statusResult.OperationStatus;
			}
			else
			{
				ThrowUnexpectedResultTypeException(typeof(GetOperationStatusResult));
			}
			return operationStatus;
		}

		/// <summary>
		/// Asks the server to register a download described by parameters and returns the task id
		/// it assigns. That id can then be passed to GetOperationStatus, CancelOperation or
		/// RemoveOperation.
		/// </summary>
		public OperationTaskId GetDownloadOperationId([NotNull]DownloadOperationParams parameters)
		{
			OperationTaskId operationTaskId = null;
			var commandData = parameters;
			var chunks = ChunkUtil.CreateDataChunks(commandData, "Download operation parameters.", true);

			var result = RetryCommandOnCorruptedChannel(ExecuteChunkedCommand, new GetDownloadOperationIdCommand { IsUsingBinarySerializedChunks = true }, chunks);
			CheckOperationResultType(result);
			var operationResult = result.ResultHeader as GetDownloadOperationIdResult;
			if (operationResult != null)
			{
				operationTaskId = operationResult.OperationTaskId;
			}
			else
			{
				ThrowUnexpectedResultTypeException(typeof(GetDownloadOperationIdResult));
			}
			return operationTaskId;
		}

		/// <summary>
		/// Same request shape as GetDownloadOperationId, but for an upload described by
		/// UploadOperationParams.
		/// </summary>
		public OperationTaskId GetUploadOperationId([NotNull]UploadOperationParams parameters)
		{
			OperationTaskId operationTaskId = null;
			var commandData = parameters;
			var chunks = ChunkUtil.CreateDataChunks(commandData, "Upload operation parameters.", true);

			var result = RetryCommandOnCorruptedChannel(ExecuteChunkedCommand, new GetUploadOperationIdCommand { IsUsingBinarySerializedChunks = true }, chunks);
			CheckOperationResultType(result);
			var operationResult = result.ResultHeader as GetUploadOperationIdResult;
			if (operationResult != null)
			{
				operationTaskId = operationResult.OperationTaskId;
			}
			else
			{
				ThrowUnexpectedResultTypeException(typeof(GetUploadOperationIdResult));
			}
			return operationTaskId;
		}

		/// <summary>
		/// Sends the sync parameters with a GetSyncOperationIdCommand header and returns the task
		/// id from the result, following the same pattern as the upload and download requests.
		/// </summary>
		public OperationTaskId SynchronizeRawData([NotNull]SyncOperationParams parameters)
		{
			OperationTaskId operationTaskId = null;
			var commandData = parameters;
			var chunks = ChunkUtil.CreateDataChunks(commandData, "Sync operation parameters.", true);

			var result = RetryCommandOnCorruptedChannel(ExecuteChunkedCommand, new GetSyncOperationIdCommand { IsUsingBinarySerializedChunks = true }, chunks);
			CheckOperationResultType(result);
			var operationResult = result.ResultHeader as GetSyncOperationIdResult;
			if (operationResult != null)
			{
				operationTaskId = operationResult.OperationTaskId;
			}
			else
			{
				ThrowUnexpectedResultTypeException(typeof(GetSyncOperationIdResult));
			}
			return operationTaskId;
		}

		/// <summary>
		/// Cancellation and removal call ExecuteChunkedCommand directly instead of through
		/// RetryCommandOnCorruptedChannel. A channel failure therefore reaches the caller as the
		/// raw exception, and the client is not rebuilt.
		/// </summary>
		public void CancelOperation(OperationTaskId operationTaskId)
		{
			var commandData = operationTaskId;
			var chunks = ChunkUtil.CreateDataChunks(commandData, "Operation task id to be cancelled.", true);

			var result = ExecuteChunkedCommand(new CancelOperationCommand { IsUsingBinarySerializedChunks = true }, chunks);
			CheckOperationResultType(result);
			var operationResult = result.ResultHeader as CancelOperationResult;
			if (operationResult == null)
			{
				ThrowUnexpectedResultTypeException(typeof(CancelOperationResult));
			}
		}

		public bool RemoveOperation([NotNull] OperationTaskId operationTaskId)
		{
			bool result = false;
			var commandData = operationTaskId;
			var chunks = ChunkUtil.CreateDataChunks(commandData, "Operation task id to be removed.", true);

			var operationCommandExecutionResult = ExecuteChunkedCommand(new RemoveOperationCommand { IsUsingBinarySerializedChunks = true }, chunks);
			CheckOperationResultType(operationCommandExecutionResult);
			var commandResult = operationCommandExecutionResult.ResultHeader as RemoveOperationResult;
			if (commandResult != null)
			{
				// The server's Removed flag is returned as is. A result header of another type
				// throws instead of yielding false.
				result = commandResult.Removed;
			}
			else
			{
				ThrowUnexpectedResultTypeException(typeof(RemoveOperationResult));
			}
			return result;
		}

		public bool IsValidTaskIdentifier([NotNull]string taskIdentifier)
		{
			bool result = false;
			var commandData = taskIdentifier;
			var chunks = ChunkUtil.CreateDataChunks(commandData, "Task identifier to be validated.", true);

			// The identifier string is the only payload, and the answer is the server's IsValid
			// flag.
			var executionResult = RetryCommandOnCorruptedChannel(ExecuteChunkedCommand, new IsValidTaskIdentifierCommand { IsUsingBinarySerializedChunks = true }, chunks);
			CheckOperationResultType(executionResult);
			var commandResult = executionResult.ResultHeader as IsValidTaskIdentifierResult;
			if (commandResult != null)
			{
				result = commandResult.IsValid;
			}
			else
			{
				ThrowUnexpectedResultTypeException(typeof(IsValidTaskIdentifierResult));
			}
			return result;
		}

		/// <summary>
		/// Returns the raw service result without calling CheckOperationResultType, so error result
		/// types reach the caller and are not thrown here.
		/// </summary>
		public TxpExecutionServiceResult ExecuteTransmitTxpCommand([NotNull]TransactionPackage txp)
		{
			if (txp == null)
			{
				throw new ArgumentNullException("txp");
			}
			var serializationChunks = ChunkUtil.CreateDataChunks(txp, "Empty byte array of transaction log record.", true);

			// The chunks are reassembled and read back locally before anything is sent. A package
			// that cannot round-trip fails here with "Preflight check failed" rather than on the
			// server.
			PreflightCheck(serializationChunks, true);

			var commandHeader = new TransmitTxpCommand(true);
			return RetryCommandOnCorruptedChannel(ExecuteChunkedCommand, commandHeader, serializationChunks);
		}

		public ReplicateResult ReplicateTransactionPackages([NotNull]TxpItemId txpItemId, [NotNull]IList<ReplicationPackage> packages)
		{
			if (txpItemId == null)
			{
				throw new ArgumentNullException("txpItemId");
			}

			if (packages == null)
			{
				throw new ArgumentNullException("packages");
			}

			// An empty list returns an empty ReplicateResult without contacting the server.
			if (packages.Count == 0)
			{
				return new ReplicateResult();
			}

			// The packages are copied into a new List, so later changes to the caller's list do
			// not alter the command data being serialized.
			var commandData = new ReplicateCommandData
			{
				ItemId = txpItemId,
				ReplicationPackages = new List<ReplicationPackage>(packages)
			};

			var chunks = ChunkUtil.CreateDataChunks(commandData, "Empty byte array for replicate transaction package command data.", true);

			PreflightCheck(chunks, true);

			var executionResult = RetryCommandOnCorruptedChannel(ExecuteChunkedCommand, new ReplicateCommand { IsUsingBinarySerializedChunks = true }, chunks);
			CheckOperationResultType(executionResult);

			var commandResult = executionResult.ResultHeader as ReplicateResult;

			if (commandResult == null)
			{
				ThrowUnexpectedResultTypeException(typeof(ReplicateResult));
			}

			return commandResult;
		}

		public CleanUpTempDataResult CleanupTempData([NotNull] TxpItemId txpItemId)
		{
			if (txpItemId == null)
			{
				throw new ArgumentNullException("txpItemId");
			}

			// The item id itself is the whole payload of the cleanup command.
			var commandData = txpItemId;

			var chunks = ChunkUtil.CreateDataChunks(commandData, "Empty byte array for cleanup temp data command.", true);

			PreflightCheck(chunks, true);

			var executionResult = RetryCommandOnCorruptedChannel(ExecuteChunkedCommand, new CleanUpTempDataCommand { IsUsingBinarySerializedChunks = true }, chunks);
			CheckOperationResultType(executionResult);

			var commandResult = executionResult.ResultHeader as CleanUpTempDataResult;

			if (commandResult == null)
			{
				ThrowUnexpectedResultTypeException(typeof(CleanUpTempDataResult));
			}

			return commandResult;
		}

		public SaveTxpResult SaveTransactionPackage([NotNull]TxpItemId txpItemId, [NotNull]TransactionPackage package)
		{
			if (txpItemId == null)
			{
				throw new ArgumentNullException("txpItemId");
			}

			if (package == null)
			{
				throw new ArgumentNullException("package");
			}

			// Item id and package travel together in one command data object, so the whole package
			// is split into chunks as a single serialized unit.
			var commandData = new SaveTxpCommandData
			{
				ItemId = txpItemId,
				Package = package
			};

			var chunks = ChunkUtil.CreateDataChunks(commandData, "Empty byte array for save transaction package command data.", true);

			PreflightCheck(chunks, true);

			var executionResult = RetryCommandOnCorruptedChannel(ExecuteChunkedCommand, new SaveTxpCommand { IsUsingBinarySerializedChunks = true }, chunks);
			CheckOperationResultType(executionResult);

			var commandResult = executionResult.ResultHeader as SaveTxpResult;

			if (commandResult == null)
			{
				ThrowUnexpectedResultTypeException(typeof(SaveTxpResult));
			}

			return commandResult;
		}

		/// <summary>
		/// Gets the properties of the given data vault.
		/// </summary>
		/// <param name="dataVaultUri">The data vault URI.</param>
		/// <returns>
		/// Properties of the data vault.
		/// </returns>
		public DataVaultProperties GetDataVaultProperties(Uri dataVaultUri)
		{
			DataVaultProperties properties = null;
			var commandData = dataVaultUri;

			var chunks = ChunkUtil.CreateDataChunks(commandData, "Empty byte array for given data vault url", true);

			var result = RetryCommandOnCorruptedChannel(ExecuteChunkedCommand, new GetDataVaultPropertiesCommand(), chunks);

			CheckOperationResultType(result);
			var propertyResult = result.ResultHeader as GetDataVaultPropertiesResult;

			if (propertyResult != null)
			{
				properties = propertyResult.Properties;
			}
			else
			{
				ThrowUnexpectedResultTypeException(typeof(GetDataVaultPropertiesResult));
			}

			return properties;
		}

		/// <summary>
		/// useBinary selects both how the chunks are serialized and how PreflightCheck reads them
		/// back. The header carries the target url and the chunk count. There is no retry wrapper
		/// and no result check, so callers inspect ResultType themselves.
		/// </summary>
		public TxpExecutionServiceResult Download([NotNull] TransactionPackage txp, Uri url, bool useBinary)
		{
			if (txp == null)
			{
				throw new ArgumentNullException("txp");
			}

			var chunks = ChunkUtil.CreateDataChunks(txp, "Empty byte array of transaction log record.", useBinary);

			PreflightCheck(chunks, useBinary);

			var commandHeader = new DownloadTxpCommand(useBinary, url, chunks.Count);
			return ExecuteChunkedCommand(commandHeader, chunks);
		}

		public WaitForTxpExecutionResult WaitForTxpExecution(TxpItemId txpItemId, Guid transactionPackage)
		{
			// Uses a default wait of 20 seconds.
			return WaitForTxpExecution(txpItemId, transactionPackage, TimeSpan.FromSeconds(20));
		}

		public WaitForTxpExecutionResult WaitForTxpExecution(TxpItemId txpItemId, Guid transactionPackage, TimeSpan waitForTimeout)
		{
			if (txpItemId == null)
			{
				throw new ArgumentNullException("txpItemId");
			}

			// The timeout is part of the serialized command data sent to the service.
			var commandData = new WaitForTxpExecutionCommandData()
			{
				ItemId = txpItemId,
				TransactionId = transactionPackage,
				WaitForTimeout = waitForTimeout,
			};

			var chunks = ChunkUtil.CreateDataChunks(commandData, "Empty byte array for trigger txp execution command data.", true);

			PreflightCheck(chunks, true);

			var executionResult = RetryCommandOnCorruptedChannel(ExecuteChunkedCommand, new WaitForTxpExecutionCommand { IsUsingBinarySerializedChunks = true }, chunks);
			CheckOperationResultType(executionResult);

			var commandResult = executionResult.ResultHeader as WaitForTxpExecutionResult;

			if (commandResult == null)
			{
				ThrowUnexpectedResultTypeException(typeof(WaitForTxpExecutionResult));
			}

			return commandResult;
		}

		public bool RemoveRedirectInfo(TxpItemId txpItemId)
		{
			if (txpItemId == null)
			{
				throw new ArgumentNullException("txpItemId");
			}
			bool result = false;
			var commandData = txpItemId;
			// The chunk description includes the item id's string form.
			var chunks = ChunkUtil.CreateDataChunks(commandData, "TxpItemID ." + txpItemId, true);

			var opResult = RetryCommandOnCorruptedChannel(ExecuteChunkedCommand, new RemoveRedirectInfoCommand { IsUsingBinarySerializedChunks = true }, chunks);
			CheckOperationResultType(opResult);
			var removeResult = opResult.ResultHeader as RemoveRedirectInfoResult;
			if (removeResult != null)
			{
				result = removeResult.Removed;
			}
			else
			{
				ThrowUnexpectedResultTypeException(typeof(RemoveRedirectInfoResult));
			}
			return result;
		}

		/// <summary>
		/// Reinitializes the WCF client after Endpoint restart with the same fixed port number
		/// </summary>
		protected virtual void ReInitialize(bool blackListOldLoadBalancer)
		{
			//Reinitialize the WCF client
			WrappedTxpExecutionServiceClient();
		}

		/// <summary>
		/// Builds the service URI for the host and the secured WCF client in one step, so the
		/// returned object is ready for calls.
		/// </summary>
		public static ITxpExecutionServiceClient Create(string dnsSafeHost)
		{
			TxpExecutionServiceClient client = new TxpExecutionServiceClient();
			client.Initialize(dnsSafeHost);
			return client;
		}

		/// <summary>
		/// FaultException derives from CommunicationException, so service faults must be tested
		/// first; otherwise every fault would be retryable whatever its error code. Timeouts, other
		/// communication failures and use of a disposed channel are treated as retryable.
		/// </summary>
		public bool CouldBeResolvedByRetry(Exception exception)
		{
			if (IsTxpExecutionServiceException(exception))
			{
				return ShouldRetryTxpExecutionServiceOnException(exception);
			}
			if (exception is TimeoutException ||
				exception is CommunicationException ||
				exception is ObjectDisposedException)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The address is stored first because ReInitialize later rebuilds the client from
		/// m_ServiceAddress.
		/// </summary>
		protected void Initialize(string hostName)
		{
			m_ServiceAddress = Addressing.TxpExecutionServiceUri(hostName);
			WrappedClient = WrappedTxpExecutionServiceClient(m_ServiceAddress);
		}

		private void CheckOperationResultType(TxpExecutionServiceResult wcfResult)
		{
			// Only Error and ExecutionError results throw here; every other result type passes
			// through unchanged.
			if ((wcfResult.ResultType == OperationResultTypeEnum.Error) || (wcfResult.ResultType == OperationResultTypeEnum.ExecutionError))
			{
				if (wcfResult.Error != null)
				{
					// The server's message is included only when it is non-empty; otherwise the
					// text names just the error code and the host.
					string message = !string.IsNullOrEmpty(wcfResult.Error.Message)
						? string.Format("Error occurred on '{2}' - message '{0}' error code '{1}'", wcfResult.Error.Message, wcfResult.Error.ErrorCode, EndPointHost)
						: string.Format("Error occurred on '{1}' - error code '{0}'", wcfResult.Error.ErrorCode, EndPointHost);

					// Error code 5 is wrapped as a ReplicationServiceClientException around a
					// TemporaryException that carries the code. Every other code becomes an
					// InvalidOperationException.
					if (wcfResult.Error.ErrorCode == 5 &&
						wcfResult.Error.ErrorCode != null)
					{
						throw new ReplicationServiceClientException(message, new TemporaryException(message, wcfResult.Error.ErrorCode));
					}

					throw new InvalidOperationException(message);
				}

				// An error result with no error details still throws, naming the host and the
				// result type.
				throw new InvalidOperationException(string.Format("Client received an invalid WCF command result type. Please check result type created by the TXP execution service on machine '{0}' : {1}", EndPointHost, wcfResult.ResultType));
			}
		}

		private void ThrowUnexpectedResultTypeException(Type type)
		{
			// Always throws. Callers use it when ResultHeader is not the type that the command is
			// expected to return.
			throw new InvalidOperationException(string.Format("Unknown result header type received from {0}. It should be of type {1}", EndPointHost, type));
		}

		private TxpExecutionServiceResult ExecuteChunkedCommand(CommandHeaderBase commandHeader, IList<Chunk> chunks)
		{
			// Placeholder error result. It is overwritten by the first Execute call before it can
			// be returned.
			var result = new TxpExecutionServiceResult();
			result.SetToError(new TxpExecutionServiceFault("Not implemented."), null);

			if (chunks != null && chunks.Count > 0)
			{
				// Logs an upper bound: with 3 chunks it reports 3 × MaxChunkSize bytes, even if
				// the last chunk is shorter.
				s_Log.DebugFormat("Max '{0}' bytes of command data to send ", chunks.Count * ChunkUtil.MaxChunkSize);
			}

			int chunkIndex = 0;

			// The first chunk opens the command with the full header and NewCommand. chunks[0] is
			// read unconditionally, so callers must supply at least one chunk.
			var txpServiceCommand = new TxpExecutionServiceCommand(commandHeader, OperationTypeEnum.NewCommand)
			{
				CommandData = chunks[chunkIndex]
			};
			chunkIndex++;
			result = Execute(txpServiceCommand);

			// An execution error on the first chunk ends the transfer, and the remaining chunks
			// are not sent.
			if (result.ResultType == OperationResultTypeEnum.ExecutionError)
			{
				return result;
			}

			while (chunkIndex < chunks.Count)
			{
				// Continuation chunks repeat the header only when it implements IDownloadCommand.
				// Otherwise they are sent with no header and the CommandContinuation type.
				txpServiceCommand = new TxpExecutionServiceCommand(commandHeader as IDownloadCommand != null
						? commandHeader
						: null, OperationTypeEnum.CommandContinuation)
				{
					CommandData = chunks[chunkIndex]
				};

				result = Execute(txpServiceCommand);

				chunkIndex++;


				// After the chunk flagged IsLast is sent, the same command is re-sent while the
				// server answers NotReady, polling until another result type arrives. Example:
				// with 3 chunks where chunk 2 carries IsLast, chunk 0 goes as NewCommand, chunks 1
				// and 2 as continuations, and polling starts after chunk 2. With a single chunk
				// this loop never runs, so the first answer is returned without polling.
				if (txpServiceCommand.CommandData.IsLast)
				{
					while (result.ResultType == OperationResultTypeEnum.NotReady)
					{
						result = Execute(txpServiceCommand);
						if (result.ResultType == OperationResultTypeEnum.ExecutionError)
						{
							return result;
						}
					}
					continue;
				}

				// An execution error on a chunk that is not flagged IsLast stops sending, and that
				// error result is returned.
				if (result.ResultType == OperationResultTypeEnum.ExecutionError)
				{
					break;
				}
			}

			return result;
		}

		private TxpExecutionServiceResult Execute(TxpExecutionServiceCommand command)
		{
			// The host is read once so that both log lines name the same endpoint. Every chunk
			// goes through the shared wrapped client, which throws if Initialize has not run.
			var endPointHost = EndPointHost;
			CommandHeaderBase commandHeader = command.CommandHeader;
			s_Log.DebugFormat("Txp client [{2}] '{1}' - begin command (chunk) '{0}' operation type '{3}'", commandHeader != null ? commandHeader.GetType().Name : "- no command header -", endPointHost, InstanceId, command.CommandType);
			var resultL = WrappedClient.Client.Execute(command);
			s_Log.DebugFormat("Txp client [{2}] '{1}' - finished command (chunk)'{0}' operation type '{3}'", commandHeader != null ? commandHeader.GetType().Name : "- no command header -", endPointHost, InstanceId, command.CommandType);

			return resultL;
		}

		/// <summary>
		/// Rebuilds the serialized stream from the chunks and deserializes it as a
		/// TransactionPackage before anything is sent.
		/// </summary>
		private static void PreflightCheck(ICollection<Chunk> chunks, bool useBinary)
		{
			try
			{
				var numberOfChunks = chunks.Count - 1;
				int chunkSize = chunks.First().Bytes.Length;

				// The buffer size assumes that every chunk except the last is as long as the
				// first. Chunks of 1000, 1000 and 200 bytes give 2 × 1000 + 200 = 2200 bytes, and
				// each chunk is copied to its own Position.
				var sizeOfAllPackages = numberOfChunks * chunkSize + chunks.Last().Bytes.Length;
				var sizeCheck = new byte[sizeOfAllPackages];

				foreach (var chunk in chunks)
				{
					Buffer.BlockCopy(chunk.Bytes, 0, sizeCheck, (int)chunk.Position, chunk.Bytes.Length);
				}

				try
				{
					using (var stream = new MemoryStream(sizeCheck))
					{
						SerializationHelper.ReadFromStream<TransactionPackage>(stream, useBinary);
					}
				}
				catch (Exception ex2)
				{
					// On a deserialization failure the whole reassembled buffer is logged as hex,
					// prefixed by the useBinary flag, and the exception is rethrown.
					s_Log.Error(useBinary + "Byte array " + ByteArrayToString(sizeCheck), ex2);

					throw;
				}
			}
			catch (Exception ex1)
			{
				// Every failure, including an empty chunk list where First throws, is wrapped in a
				// plain Exception with the message "Preflight check failed".
				throw new Exception("Preflight check failed", ex1);
			}
		}

		/// <summary>
		/// Writes two lowercase hex digits per byte, so {0x0A, 0xFF} becomes "0aff". The capacity
		/// is preset to twice the byte count.
		/// </summary>
		private static string ByteArrayToString(byte[] ba)
		{
			StringBuilder hex = new StringBuilder(ba.Length * 2);
			foreach (byte b in ba)
				hex.AppendFormat("{0:x2}", b);
			return hex.ToString();
		}

		private void WrappedTxpExecutionServiceClient()
		{
			// Assigning through WrappedClient closes the previous channel before the new one is
			// stored.
			WrappedClient = WrappedTxpExecutionServiceClient(m_ServiceAddress);
		}

		/// <summary>
		/// Runs wcfCommand. On any exception it logs the exception, closes the current client, and
		/// then either retries or throws.
		/// </summary>
		private TxpExecutionServiceResult RetryCommandOnCorruptedChannel(Func<CommandHeaderBase, IList<Chunk>, TxpExecutionServiceResult> wcfCommand, CommandHeaderBase commandHeaderBase, IList<Chunk> chunks)
		{
			TxpExecutionServiceResult result = null;
			bool retry;
			int retryCount = 0;

			do
			{
				try
				{
					// A retry repeats the whole chunked command from the first chunk, because the
					// same header and chunk list are passed again.
					result = wcfCommand(commandHeaderBase, chunks);
					retry = false;
				}
				catch (Exception exception)
				{
					s_Log.Warn(exception);
					// Captured before the close attempt and passed to ReInitialize as its flag.
					var isCommunicationException = (exception is CommunicationException);

					try
					{
						// InvalidOperationException can come from reading WrappedClient before
						// initialization. It and ObjectDisposedException are only logged so the
						// retry decision still runs.
						WrappedClient.Close();
					}
					catch (ObjectDisposedException)
					{
						s_Log.WarnFormat("Closing WCF client {0} failed.", InstanceId);
					}
					catch (InvalidOperationException)
					{
						s_Log.WarnFormat("Accessing WCF client {0} failed.", InstanceId);
					}

					// With MaxRetryCount 3, failures at retryCount 0, 1 and 2 lead to retries. The
					// fourth failure, at retryCount 3, throws a ReplicationServiceClientException
					// wrapping the original exception.
					if (CouldBeResolvedByRetry(exception) && retryCount < MaxRetryCount)
					{
						s_Log.WarnFormat("[{0}] Retry Try='{1}' of '{2}'", InstanceId, retryCount, commandHeaderBase.GetType().Name);
						retry = true;
						retryCount++;
					}
					else
					{
						throw new ReplicationServiceClientException(exception.Message, exception);
					}

					// Reached only when retrying, since the else branch throws. The client is
					// rebuilt before the next attempt.
					ReInitialize(isCommunicationException);
				}
			}
			while (retry);

			return result;
		}

		private static bool IsTxpExecutionServiceException(Exception exception)
		{
			return exception is FaultException<TxpExecutionServiceFault>;
		}

		/// <summary>
		/// Error codes 1 to 4 stop retries. Any other code, or a fault with no code, allows a
		/// retry.
		/// </summary>
		private static bool ShouldRetryTxpExecutionServiceOnException(Exception exception)
		{
			var faultException = exception as FaultException<TxpExecutionServiceFault>;
			if (faultException != null)
			{
				if (faultException.Detail.ErrorCode.HasValue)
				{
					if (faultException.Detail.ErrorCode == 1)
					{
						return false;
					}
					if (faultException.Detail.ErrorCode == 2)
					{
						return false;
					}
					if (faultException.Detail.ErrorCode == 3)
					{
						return false;
					}
					if (faultException.Detail.ErrorCode == 4)
					{
						return false;
					}
				}
			}
			return true;
		}

		#region Factory methods

		/// <summary>
		/// Builds the channel from a transport security strategy. Its context supplies the binding
		/// and an endpoint address for the binding's scheme.
		/// </summary>
		private static ServiceClientWrapper<ITxpExecutionService> WrappedTxpExecutionServiceClient(Uri serviceAddress)
		{
			// Set up encryption
			var tssInput = new TxpExecutionServiceTransportSecurityInput(serviceAddress);
			var tfs = TransportSecurityStrategyFactory.CreateTransportSecurityStrategyFactory();

			var strategy = tfs.CreateClientStrategy(tssInput);
			var ctx = new TransportSecurityContext<ITxpExecutionService>(strategy);
			var binding = ctx.GetBinding();
			var address = ctx.GetEndPointAddress(binding.Scheme);

			// With no address the factory returns null, which the WrappedClient setter rejects
			// with ArgumentNullException.
			if (null == address)
				return null;

			ServiceClientWrapper<ITxpExecutionService> wrapper = ServiceClientFactory.CreateAndWrap<ITxpExecutionService>(binding, address);
			// ProtoEndpointBehavior from protobuf-net makes the endpoint serialize its messages
			// with protocol buffers. It is added here, before the wrapper is returned for use.
			wrapper.Endpoint.Behaviors.Add(new ProtoEndpointBehavior());
			ctx.ApplyCertificateIfRequired(binding, wrapper.ChannelFactory);

			// The check means the message is formatted only when debug logging is enabled.
			if (s_Log.IsDebugEnabled)
			{
				s_Log.Debug(string.Format("TxP execution client uses: '{0}'", address.Uri));
			}

			return wrapper;
		}

		#endregion Factory methods

	}
}
