/*
 * Exposes raw data files to WCF clients, one service instance per client session, and passes each
 * request to the RawFileServerCoreModule singleton or, for signal information, to
 * RawFileServiceImplementation. Connect must run first: it creates the session state, and every
 * other operation fails with an uninitialized-connection fault until it has. Most operations go
 * through WrapCall, which checks the session, runs the request inside a ServerOperationContext
 * built from it, logs failures and turns exceptions into coded faults via Fault. DoOperation works
 * by polling: a new command queues a task in the session's TaskContainer, and the client sends
 * continuations to collect result chunks one at a time.
 */
using Mivotor.Chromeleon.Common.TxpCreation;
using Mivotor.Chromeleon.Common.TxpCreation.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common;
using Mivotor.Common.Serialization;
using log4net;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
    /// <summary>
    /// PerSession gives each client session its own instance and so its own m_SessionData.
    /// ConcurrencyMode.Multiple lets WCF run several calls of one session at the same time.
    /// IncludeExceptionDetailInFaults sends exception details back to the client.
    /// </summary>
    [ServiceBehavior(
        IncludeExceptionDetailInFaults = true,
        UseSynchronizationContext = false,
        ConcurrencyMode = ConcurrencyMode.Multiple,
        InstanceContextMode = InstanceContextMode.PerSession)]
    class RawFileServiceExtImplementation : IRawFileServiceExt
    {
        private static readonly ILog s_Log = LogManager.GetLogger(Common.LogNames.ShortName());
        private static readonly ILog s_PerfLog = LogManager.GetLogger(Common.LogNames.PerformanceName<RawFileServiceExtImplementation>());

        /// <summary>
        /// Stays null until Connect succeeds and is never reset here, so a second Connect on the
        /// same session is rejected.
        /// </summary>
        private SessionData m_SessionData;

        /// <summary>
        /// How long DoOperation blocks waiting for a task, in seconds. It is static, so changing it
        /// affects every session; the default 5 becomes a 5000 ms wait.
        /// </summary>
        public static int WaitTimeoutForOperationSec = 5;

        /// <summary>
        /// Maps an exception to a RawFileServerFault. The message goes into both the fault detail
        /// and the fault reason.
        /// </summary>
        internal static FaultException Fault(Exception ex)
        {
            RawFileServerFault fleFault = new RawFileServerFault(ex.Message);
            RawFileServerException rfseEx = ex as RawFileServerException;
            if (rfseEx != null)
            {
                // A RawFileServerException's own code is copied first, and the type checks below
                // can still overwrite it.
                fleFault.ErrorCode = rfseEx.ErrorCode;
            }
            // InvalidRawDataException is tested first, so it gets 13 even if it would also match a
            // later test. For example, an ArgumentException gets 7 and an InvalidDataException
            // gets 13. Any other exception type keeps whatever code it had before these checks.
            if (ex is InvalidRawDataException)
            {
                fleFault.ErrorCode = 13;
            }
            else
                if (ex is RawDataException ||
                    ex is ArgumentException ||
                    ex is SEHException ||
                    ex is AccessViolationException ||
                    ex is SignatureException)
            {
                fleFault.ErrorCode = 7;
            }
            else
                if (ex is InvalidDataException)
            {
                fleFault.ErrorCode = 13;
            }
            return new FaultException<RawFileServerFault>(fleFault, ex.Message);
        }

        /// <summary>
        /// Shared wrapper for the request/response operations. It passes the command to delg and
        /// returns delg's result unchanged.
        /// </summary>
        private TOut WrapCall<TIn, TOut>(TIn command, Func<TIn, TOut> delg)
        {
            try
            {
                // The check sits inside the try, so the missing-session error is also logged and
                // turned into a fault with its RawFileServerException code.
                if (m_SessionData == null)
                {
                    throw new RawFileServerException(Resources.ERR_UNINITIALIZED_CONNECTION);
                }
                // The context is disposed whether delg returns or throws.
                using (new ServerOperationContext(m_SessionData))
                {
                    TOut res = delg(command);
                    return res;
                }
            }
            catch (FaultException ex)
            {
                // Faults that are already typed are logged and rethrown as they are, so their
                // detail is not wrapped a second time.
                s_Log.Error(ex.ExtendedMessage(Environment.StackTrace));
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is logged with the current stack trace and then mapped by
                // Fault, so the client receives a FaultException<RawFileServerFault> with an error
                // code.
                s_Log.Error(ex.ExtendedMessage(Environment.StackTrace));
                throw Fault(ex);
            }
        }


        public XmlSerializationAdapter<CreateFileResult> CreateFile(XmlSerializationAdapter<CreateFileCommand> command)
        {
            // The XML adapter is unwrapped to its DataObject, and the core module's result is
            // wrapped again for the reply. The other Xml-adapter operations follow the same
            // pattern.
            return WrapCall<CreateFileCommand, XmlSerializationAdapter<CreateFileResult>>(command.DataObject, (c) =>
            {
                return new XmlSerializationAdapter<CreateFileResult>(RawFileServerCoreModule.Instance.CreateFile(c));
            });
        }


        public XmlSerializationAdapter<GetSpectraInformationResult> GetSpectraInformation(XmlSerializationAdapter<GetSpectraInformationCommand> command)
        {
            return WrapCall<GetSpectraInformationCommand, XmlSerializationAdapter<GetSpectraInformationResult>>(command.DataObject, c =>
            {
                return new XmlSerializationAdapter<GetSpectraInformationResult>(RawFileServerCoreModule.Instance.GetSpectraInformation(command.DataObject));
            });
        }

        #region IRawFileServiceExt Members

        public XmlSerializationAdapter<DeleteFileResult> DeleteFile(XmlSerializationAdapter<DeleteFileCommand> command)
        {
            return WrapCall<DeleteFileCommand, XmlSerializationAdapter<DeleteFileResult>>(command.DataObject, c =>
            {
                return new XmlSerializationAdapter<DeleteFileResult>(RawFileServerCoreModule.Instance.DeleteFile(command.DataObject));
            });
        }

        public XmlSerializationAdapter<GetDatasourceInformationResult> GetDatasourceInformation(XmlSerializationAdapter<GetDatasourceInformationCommand> command)
        {
            return WrapCall<GetDatasourceInformationCommand, XmlSerializationAdapter<GetDatasourceInformationResult>>(command.DataObject, delg =>
            {
                return new XmlSerializationAdapter<GetDatasourceInformationResult>(RawFileServerCoreModule.Instance.GetDatasourceInformation(command.DataObject));
            });
        }


        public XmlSerializationAdapter<FinishTransactionResult> FinishTransaction(XmlSerializationAdapter<FinishTransactionCommand> command)
        {
            return WrapCall<FinishTransactionCommand, XmlSerializationAdapter<FinishTransactionResult>>(command.DataObject, c =>
            {
                return new XmlSerializationAdapter<FinishTransactionResult>(RawFileServerCoreModule.Instance.FinishTransaction(command.DataObject));
            });
        }


        public XmlSerializationAdapter<GetFileInformationResult> GetFileInformation(XmlSerializationAdapter<GetFileInformationCommand> command)
        {
            // Logged before WrapCall, so the message appears even when the call then fails.
            s_Log.Debug("GetFileInformation called");
            return WrapCall<GetFileInformationCommand, XmlSerializationAdapter<GetFileInformationResult>>(command.DataObject, c =>
            {
                return new XmlSerializationAdapter<GetFileInformationResult>(RawFileServerCoreModule.Instance.GetFileInformation(c));
            });
        }

        public XmlSerializationAdapter<GetSignalInformationResult> GetSignalInformation(XmlSerializationAdapter<GetSignalInformationCommand> command)
        {
            XmlSerializationAdapter<GetSignalInformationResult> res =
            WrapCall<GetSignalInformationCommand, XmlSerializationAdapter<GetSignalInformationResult>>(command.DataObject, c =>
            {
                // Signal information is produced by
                // RawFileServiceImplementation.DoGetSignalInformation rather than by the core
                // module.
                return new XmlSerializationAdapter<GetSignalInformationResult>(RawFileServiceImplementation.DoGetSignalInformation(c));
            });
            // Logged only when the call succeeds, because a failure throws out of WrapCall before
            // this line.
            s_Log.Debug("GetSignalInformation called");
            return res;
        }

        public GetFileDataResult GetFileData(GetFileDataCommand command)
        {
            s_Log.Debug("GetFileData called");
            return WrapCall<GetFileDataCommand, GetFileDataResult>(command, c =>
            {
                // Passes the file, start offset, byte limit and transaction id, and returns
                // whatever bytes the core module gives back.
                byte[] data = RawFileServerCoreModule.Instance.GetFileData(c.WhichFile, c.StartPosition, c.MaxNumberOfBytes, c.TransactionId);
                return new GetFileDataResult(data);
            });
        }

        public AddFileDataResult AddFileData(AddFileDataCommand command)
        {
            return WrapCall<AddFileDataCommand, AddFileDataResult>(command, c =>
            {
                // The transaction id is passed by ref, so the core module can replace it. The
                // possibly new id is returned so the client can use it in later calls.
                Guid tsId = c.TransactionId;
                RawFileServerCoreModule.Instance.AddFileData(c.WhichFile, c.Data, ref tsId);
                return new AddFileDataResult(tsId);
            });
        }

        public GetSpectraDataResult GetSpectraByIndexRange(GetSpectraByIndexRangeCommand command)
        {
            return WrapCall<GetSpectraByIndexRangeCommand, GetSpectraDataResult>(command, c =>
            {
                // The lambda reads command rather than c. WrapCall passed command itself as c, so
                // both refer to the same object.
                FileSpectrumData[] data = RawFileServerCoreModule.Instance.GetSpectraByIndexRange(command.WhichFile, command.IndexFrom, command.IndexTo, command.TransactionId);
                return new GetSpectraDataResult(data);
            });
        }

        public GetSpectraDataResult GetSpectraByRetentionTimeRange(GetSpectraByTimeRangeCommand command)
        {
            return WrapCall<GetSpectraByTimeRangeCommand, GetSpectraDataResult>(command, c =>
            {
                FileSpectrumData[] data = RawFileServerCoreModule.Instance.GetSpectraByRetentionTimeRange(command.WhichFile, command.TimeFrom, command.TimeTo, command.TransactionId);
                return new GetSpectraDataResult(data);
            });
        }


        public GetSpectraDataResult GetSpectraByIndices(GetSpectraByIndicesCommand command)
        {
            return WrapCall<GetSpectraByIndicesCommand, GetSpectraDataResult>(command, c =>
            {
                // Passes the explicit list of spectrum indices together with the file and
                // transaction id.
                FileSpectrumData[] data = RawFileServerCoreModule.Instance.GetSpectraByIndexes(command.WhichFile, command.Indices, command.TransactionId);
                return new GetSpectraDataResult(data);
            });
        }

        public AddSpectraResult AddSpectra(AddSpectraCommand command)
        {
            return WrapCall<AddSpectraCommand, AddSpectraResult>(command, c =>
            {
                // Works like AddFileData: the transaction id may be changed by the core module and
                // is sent back to the client.
                Guid tsId = c.TransactionId;
                RawFileServerCoreModule.Instance.AddSpectra(c.WhichFile, c.FileSpectrumDatas, ref tsId);
                return new AddSpectraResult(tsId);
            });
        }

        public XmlSerializationAdapter<GetDataHashResult> GetDataHash(XmlSerializationAdapter<GetDataHashCommand> command)
        {
            return WrapCall<GetDataHashCommand, XmlSerializationAdapter<GetDataHashResult>>(command.DataObject, c =>
            {
                return new XmlSerializationAdapter<GetDataHashResult>(RawFileServerCoreModule.Instance.GetDataHash(c));
            });
        }

        #endregion 

        #region Operation
        /// <summary>
        /// Does not use WrapCall, because WrapCall requires the session that this method creates.
        /// </summary>
        public XmlSerializationAdapter<HandShakeResult> Connect(XmlSerializationAdapter<HandShakeCommand> command)
        {

            try
            {
                s_Log.Debug("HandShake called");
                HandShakeCommand cmd = command.DataObject;
                if (m_SessionData == null)
                {
                    // The session is created before the access test and the install run. If either
                    // of them throws, the session stays set and a later Connect fails as already
                    // connected.
                    m_SessionData = new SessionData(cmd.ClientVersion);
                }
                else
                {
                    throw new InvalidOperationException(Resources.ERR_ALREADY_CONNECTED);
                }
                HandShakeResult result = new HandShakeResult();
                if (cmd.AccessTestCommand != null)
                {
                    result.AccessTestResult = RawFileServerCoreModule.Instance.TestAccess(cmd.AccessTestCommand);
                }

                InstallDatasourceCommand idcmd = cmd.InstallDatasourceCommand;
                if (idcmd != null)
                {
                    // The datasource is installed only if no access test was requested or the test
                    // granted access. If access was denied, InstallDatasourceResult stays unset.
                    if (result.AccessTestResult == null || result.AccessTestResult.HasAccess)
                    {
                        InstallDatasourceResult idres = RawFileServerCoreModule.Instance.InstallDatasource(idcmd);
                        result.InstallDatasourceResult = idres;
                    }
                }
                return new XmlSerializationAdapter<HandShakeResult>(result);
            }
            catch (FaultException ex)
            {
                s_Log.Error(ex.ExtendedMessage(Environment.StackTrace));
                throw;
            }
            catch (Exception ex)
            {
                // Unlike Fault, no error code is mapped here, so the fault carries only the
                // message.
                s_Log.Error(ex.ExtendedMessage(Environment.StackTrace));
                RawFileServerFault fleFault = new RawFileServerFault(ex.Message);
                throw new FaultException<RawFileServerFault>(fleFault, ex.Message);
            }
        }

        public DoOperationResult DoOperation(DoOperationCommand command)
        {
            // The timer covers the whole call, including the wait for the task.
            using (PerformanceTimer s_PerfOpLog = new PerformanceTimer("DoOperation", "", s_PerfLog))
            {
                try
                {
                    if (m_SessionData == null)
                    {
                        throw new RawFileServerException(Resources.ERR_UNINITIALIZED_CONNECTION);
                    }
                    DoOperationResult result = new DoOperationResult();
                    TaskContainer tc = m_SessionData.TaskContainer;
                    CommandTask currentTask;
                    if (command.CommandType == OperationTypeEnum.NewCommand)
                    {
                        object commandHeader = command.CommandHeader;
                        if (commandHeader == null)
                        {
                            throw new ArgumentNullException("command.CommandHeader");
                        }
                        // The type name is only worked out when debug logging is on. Open generic
                        // types are logged with their full name.
                        if (s_Log.IsDebugEnabled)
                        {
                            Type type = commandHeader.GetType();
                            string typeName;
                            if (type.ContainsGenericParameters)
                            {
                                typeName = type.FullName;
                            }
                            else
                            {
                                typeName = type.Name;
                            }
                            s_Log.DebugFormat("received new operation {0}", typeName);
                        }

                        // The task is built from the command header and the session, and queued in
                        // this session's container.
                        currentTask = new CommandTask(commandHeader, m_SessionData);
                        tc.Enqueue(currentTask);
                    }
                    else if (command.CommandType == OperationTypeEnum.ResultContinuation)
                    {
                        // A continuation is only valid for the task currently at the front of the
                        // container. A mismatched id raises error code 4, which Fault copies into
                        // the fault.
                        currentTask = tc.CurrentTask;
                        if (currentTask.Id != command.CommandId)
                        {
                            throw new RawFileServerException(Resources.ERR_UNKNOWN_TASK, 4);
                        }
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException("command.CommandType");
                    }
                    if (!currentTask.Completed)
                    {
                        // Waits at most the timeout. The WaitOne result is ignored because
                        // Completed is checked again right after.
                        currentTask.WaitHandle.WaitOne(WaitTimeoutForOperationSec * 1000);
                    }
                    if (currentTask.Completed)
                    {
                        // the task already Completed
                        if (currentTask.Exception != null)
                        {
                            // A failed task is removed from the container before its exception is
                            // logged and turned into a fault.
                            tc.RemoveTask();
                            s_Log.Error(currentTask.Exception.ExtendedMessage(Environment.StackTrace));
                            throw Fault(currentTask.Exception);
                        }
                        // Each call returns one chunk from the front, together with a header taken
                        // from the task. For example, with 3 chunks the first call leaves 2 and
                        // keeps the task, and the third call leaves 0 and removes it.
                        Chunk res = currentTask.Result.RemoveFromFront();
                        ResultHeaderBase head = currentTask.RemoveHeader();
                        // This is decided right after the chunk is taken, so the task is removed
                        // on the call that sends its last chunk.
                        bool removeTask = currentTask.Result.Count == 0;
                        result.SetToChunked(head, res, currentTask.Id);
                        s_Log.DebugFormat("sending chunk. {0} remaining", currentTask.Result.Count);
                        if (removeTask)
                        {
                            tc.RemoveTask();
                        }
                        return result;
                    }
                    else
                    {
                        // The task is still running, so the reply carries only its id. The client
                        // should come back with a ResultContinuation using that id.
                        result.SetToNotReady(currentTask.Id);
                        s_Log.DebugFormat("wait completed, task {0} not finished", currentTask.Id);
                        return result;
                    }
                }
                catch (FaultException ex)
                {
                    s_Log.Error(ex.ExtendedMessage(Environment.StackTrace));
                    throw;
                }
                catch (Exception ex)
                {
                    s_Log.Error(ex.ExtendedMessage(Environment.StackTrace));
                    throw Fault(ex);
                }
            }
        }
        #endregion
        public SlimFileInformationResult GetSlimFileInformation(SlimFileInformationCommand command)
        {
            return WrapCall<SlimFileInformationCommand, SlimFileInformationResult>(command, c =>
            {
                // Slim results are returned directly, without an XML serialization adapter.
                var result = RawFileServerCoreModule.Instance.GetSlimFileInformation(c);
                return result;
            });
        }

        public SlimInstrumentInformationResult GetSlimInstrumentInformation(SlimInstrumentInformationCommand command)
        {
            return WrapCall<SlimInstrumentInformationCommand, SlimInstrumentInformationResult>(command, c =>
            {
                var result = RawFileServerCoreModule.Instance.GetSlimInstrumentInformation(c);
                return result;
            });
        }
    }
}
