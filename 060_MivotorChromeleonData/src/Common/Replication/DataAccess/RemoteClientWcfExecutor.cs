/*
 * Executes a transaction package by sending it to the execution service on the host of the given
 * data vault Uri, then turns the command result into a TxpExecutionResult. No exception leaves
 * Execute. Any exception, including a successful reply that lacks a save result, becomes an
 * unsuccessful result carrying the exception message. Commit and Rollback do nothing.
 */
using System;
using Mivotor.Chromeleon.Data.Common.Replication.Client;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using log4net;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
	public sealed class RemoteClientWcfExecutor : IItemCacheTxpExecutor
	{
		private readonly Uri m_IpcDataVaultUri;
		private ITxpExecutionServiceClient m_TxpExecutionServiceClient;
		private static readonly ILog s_Log = LogManager.GetLogger(typeof(RemoteClientWcfExecutor));

		public RemoteClientWcfExecutor(Uri ipcDataVaultUri)
		{
			m_IpcDataVaultUri = ipcDataVaultUri;
		}

		public TxpExecutionResult Execute(TransactionPackage txp)
		{
			try
			{
				// A new client is created on every call for the DnsSafeHost of the constructor's
				// Uri; a null Uri ends up in the catch block below.
				m_TxpExecutionServiceClient = TxpExecutionServiceClient.Create(m_IpcDataVaultUri.DnsSafeHost);

				s_Log.InfoFormat("[{0}] sending TXP with SaveCommand", txp.TransactionId);

				// We are sending the TXP to the remote matching ipc data vault service implicitly.
				var commandResult = m_TxpExecutionServiceClient.ExecuteTransmitTxpCommand(txp);
				// An empty or missing remote transaction id leaves DatabaseTransactionInstanceId
				// null.
				var databaseTransactionInstanceId = !string.IsNullOrEmpty(commandResult.RemoteDatabaseTransactionIdAsString)
													 ? DatabaseTransactionInstanceId.CreateFromString(commandResult.RemoteDatabaseTransactionIdAsString) : null;
				// A reported Error alone decides failure, and a missing ErrorCode maps to 0.
				var result = commandResult.Error != null ? new TxpExecutionResult
				{
					Success = false,
					ErrorMessage = commandResult.Error.Message,
					SaveResult = commandResult.SaveResult,
					FaultErrorCode = commandResult.Error.ErrorCode ?? 0
				}
				: new TxpExecutionResult
				{
					Success = true,
					ErrorMessage = string.Empty,
					SaveResult = commandResult.SaveResult,
					DatabaseTransactionInstanceId = databaseTransactionInstanceId
				};
				if (result.Success && result.SaveResult == null)
				{
					throw new InvalidOperationException(string.Format(ErrorMessages.RemoteClientWcfExecutor_Execute_TXP_exection_server_of___0___did_not_return_a_valid_save_result, m_IpcDataVaultUri));
				}
				return result;
			}
			catch (Exception exception)
			{
				s_Log.Error(exception);
				return new TxpExecutionResult
				{
					Success = false,
					ErrorMessage = exception.Message
				};
			}
		}

		public void Commit()
		{
			// no support
		}

		public void Rollback()
		{
			// no support
		}
	}
}
