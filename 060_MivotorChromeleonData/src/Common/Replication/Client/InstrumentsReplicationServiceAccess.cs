/*
 * Wraps calls to the replication execution service on the local host behind a client interface,
 * with each public method passing a lambda to PerformClientCall. Every call builds a fresh service
 * client through GetInstrumentsReplicationServer, so no connection is held between calls.
 * PerformClientCall logs any exception, lets service faults of type
 * FaultException<TxpExecutionServiceFault> pass through unchanged and wraps everything else as a
 * ReplicationServiceClientException. The only instance state is the last task identifier the
 * server confirmed, which lets IsValidTaskIdentifier answer a repeated check without a round trip.
 */
using System;
using System.ServiceModel;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Exceptions;
using Mivotor.Common.Utilities;
using log4net;

namespace Mivotor.Chromeleon.Data.Common.Replication.Client
{
    public sealed class InstrumentsReplicationServiceAccess : IInstrumentsReplicationServiceClient
    {
        private static readonly ILog s_InstrumentsAccessLogHelper = LogManager.GetLogger(typeof(InstrumentsReplicationServiceAccess));

        /// <summary>
        /// Runs func and returns its result. Callers create the client inside the lambda, so this
        /// catch also covers failures while creating the client. The bare throw keeps the original
        /// stack trace of a service fault, while transport and all other errors are reported as a
        /// connection error with the original exception as the inner one.
        /// </summary>
        private static T PerformClientCall<T>(Func<T> func)
        {
            try
            {
                return func();
            }
            catch (Exception e)
            {
                s_InstrumentsAccessLogHelper.Error(e);
                if (e is FaultException<TxpExecutionServiceFault>)
                {
                    throw;
                }

                throw new ReplicationServiceClientException(ErrorMessages.ConnectionError, e);
            }
        }

        /// <summary>
        /// Applies the same error handling to calls that return nothing. The parameter is handed to
        /// the action so the lambda needs no capture, as CancelOperation does with the task id.
        /// </summary>
        private static void PerformClientCall<T>(Action<T> action, T parameter)
        {
            try
            {
                action(parameter);
            }
            catch (Exception e)
            {
                s_InstrumentsAccessLogHelper.Error(e);
                if (e is FaultException<TxpExecutionServiceFault>)
                {
                    throw;
                }

                throw new ReplicationServiceClientException(ErrorMessages.ConnectionError, e);
            }
        }

        private static ITxpExecutionServiceClient GetInstrumentsReplicationServer()
        {
            // Always targets the local host name, so every call in this class goes to the service
            // on the same machine.
            return TxpExecutionServiceClient.Create(UriHelper.LocalHostName);
        }

        public ReplicationServerInfo GetServerInfo()
        {
            return PerformClientCall(() =>
            {
                var client = GetInstrumentsReplicationServer();
                return client.GetServerInfo();
            });
        }

        /// <summary>
        /// Caches the one identifier the server most recently confirmed as valid. It starts empty
        /// and is only ever replaced, never cleared.
        /// </summary>
        private string m_LastKnownTaskIdentifier = string.Empty;

        /// <summary>
        /// Calls the <see cref="ITxpExecutionService"/> method with the same name.
        /// </summary>
        /// <exception cref="ReplicationServiceClientException">
        /// For transport and security errors.
        /// </exception>
        /// <exception cref="System.ServiceModel.FaultException{TxpExecutionServiceFault}">
        /// For service execution (server to client) errors.
        /// </exception>
        /// <inheritdoc/>
        public bool IsValidTaskIdentifier(string taskIdentifier)
        {
            // On a cache hit, an identifier equal to the last confirmed one returns true without
            // contacting the server, so a later server-side change to that task is not seen here.
            // A null identifier does not equal the empty start value and goes to the server.
            if (m_LastKnownTaskIdentifier == taskIdentifier)
            {
                return true;
            }

            return PerformClientCall(() =>
            {
                var client = GetInstrumentsReplicationServer();
                if (client.IsValidTaskIdentifier(taskIdentifier))
                {
                    m_LastKnownTaskIdentifier = taskIdentifier;
                    return true;
                }

                // A false answer leaves the cached identifier unchanged, so an earlier valid
                // identifier stays cached.
                return false;
            });
        }

        public OperationStatusResponse GetOperationStatus(OperationTaskId taskIdentifier)
        {
            return PerformClientCall(() =>
            {
                var client = GetInstrumentsReplicationServer();
                return client.GetOperationStatus(taskIdentifier);
            });
        }

        public string CreateDownload(DownloadOperationParams parameters)
        {
            return PerformClientCall(() =>
            {
                var client = GetInstrumentsReplicationServer();
                OperationTaskId operationTaskId = client.GetDownloadOperationId(parameters);
                // Callers receive the string form of the returned id, which is its prefix, the
                // delimiter and the GUID.
                return operationTaskId.ToString();
            });
        }

        public string CreateUpload(UploadOperationParams parameters)
        {
            return PerformClientCall(() =>
            {
                var client = GetInstrumentsReplicationServer();
                OperationTaskId uploadOperationId = client.GetUploadOperationId(parameters);
                return uploadOperationId.ToString();
            });
        }

        public string SynchronizeRawData(SyncOperationParams parameters)
        {
            return PerformClientCall(() =>
            {
                var client = GetInstrumentsReplicationServer();
                OperationTaskId syncOperationId = client.SynchronizeRawData(parameters);
                return syncOperationId.ToString();
            });
        }

        public bool RemoveOperation(OperationTaskId operationTaskId)
        {
            return PerformClientCall(() =>
            {
                var client = GetInstrumentsReplicationServer();
                return client.RemoveOperation(operationTaskId);
            });
        }

        public void CancelOperation(OperationTaskId operationTaskId)
        {
            PerformClientCall(s =>
                              {
                                  var client = GetInstrumentsReplicationServer();
                                  client.CancelOperation(s);
                              },
                              operationTaskId);
        }
    }
}
