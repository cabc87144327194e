/*
 * Serves the first raw file service contract over WCF. Every operation, including the overloads
 * with and without a transaction id, runs through WrapCall, which opens a ServerOperationContext
 * on the session data, forwards the work to the RawFileServerCoreModule singleton and turns
 * failures into faults. Wrapped commands arrive as XmlSerializationAdapter objects: their
 * DataObject is handed on, and the result is wrapped the same way. The file and spectrum calls
 * pass plain values instead. One instance serves one client session, and because calls may run
 * concurrently, all calls of a session share the session data at the same time.
 */
using System;
using System.ServiceModel;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Common.Serialization;
using log4net;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
    /// <summary>
    /// The first raw file service contract, for clients that connect without a hand shake: every
    /// call runs for one session of this service instance, whose client version is unknown (0.0),
    /// and hands its work to the core module as the extended service does.
    /// </summary>
    [ServiceBehavior(
        IncludeExceptionDetailInFaults = true,
        UseSynchronizationContext = false,
        ConcurrencyMode = ConcurrencyMode.Multiple,
        InstanceContextMode = InstanceContextMode.PerSession)]
    internal class RawFileServiceImplementation : IRawFileService
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(RawFileServiceImplementation));

        /// <summary>
        /// There is one object per session instance, and every call of the session, concurrent ones
        /// included, opens its operation context on it. Nothing resets it between calls.
        /// </summary>
        private readonly SessionData m_SessionData = new SessionData(new Version());

        /// <summary>
        /// The signal information of the command's file, with the format agreed for it. Both
        /// services answer GetSignalInformation through this.
        /// </summary>
        internal static GetSignalInformationResult DoGetSignalInformation(GetSignalInformationCommand command)
        {
            // The command is checked before any of its members are read, and the five values are
            // then passed to the core module unchanged.
            RawFileServerCoreModule.CheckNotNull(command, "command");
            return RawFileServerCoreModule.Instance.GetSignalInformation(command.WhichFile, command.TransactionId,
                command.SupportedFormats, command.ForceOriginal, command.PerformRawFileVerification);
        }

        /// <summary>
        /// Runs call inside a ServerOperationContext built on the session data. The using block
        /// disposes the context before either catch runs. Every exception raised by call ends up
        /// here, including a null reference from a null command adapter in the callers' lambdas.
        /// </summary>
        private TOut WrapCall<TOut>(Func<TOut> call)
        {
            try
            {
                using (new ServerOperationContext(m_SessionData))
                {
                    return call();
                }
            }
            catch (FaultException ex)
            {
                // Faults are only logged and then rethrown unchanged, so the client gets them as
                // they are. Environment.StackTrace is the stack of this handler, not the
                // exception's, and it is passed to ExtendedMessage alongside the exception.
                s_Log.Error(ex.ExtendedMessage(Environment.StackTrace));
                throw;
            }
            catch (Exception ex)
            {
                s_Log.Error(ex.ExtendedMessage(Environment.StackTrace));
                // Any other exception is logged the same way and then replaced by the fault that
                // RawFileServiceExtImplementation.Fault builds from it. That helper is owned by
                // the extended service.
                throw RawFileServiceExtImplementation.Fault(ex);
            }
        }

        public XmlSerializationAdapter<InstallDatasourceResult> InstallDatasource(XmlSerializationAdapter<InstallDatasourceCommand> command)
        {
            // DataObject is read inside the lambda, so unwrapping happens under the operation
            // context, and a failure while unwrapping also becomes a fault.
            return WrapCall(() => new XmlSerializationAdapter<InstallDatasourceResult>(RawFileServerCoreModule.Instance.InstallDatasource(command.DataObject)));
        }

        public XmlSerializationAdapter<CreateFileResult> CreateFile(XmlSerializationAdapter<CreateFileCommand> command)
        {
            return WrapCall(() => new XmlSerializationAdapter<CreateFileResult>(RawFileServerCoreModule.Instance.CreateFile(command.DataObject)));
        }

        public XmlSerializationAdapter<GetSpectraInformationResult> GetSpectraInformation(XmlSerializationAdapter<GetSpectraInformationCommand> command)
        {
            return WrapCall(() => new XmlSerializationAdapter<GetSpectraInformationResult>(RawFileServerCoreModule.Instance.GetSpectraInformation(command.DataObject)));
        }

        public XmlSerializationAdapter<DeleteFileResult> DeleteFile(XmlSerializationAdapter<DeleteFileCommand> command)
        {
            return WrapCall(() => new XmlSerializationAdapter<DeleteFileResult>(RawFileServerCoreModule.Instance.DeleteFile(command.DataObject)));
        }

        public XmlSerializationAdapter<GetServerInformationResult> GetServerInformation(XmlSerializationAdapter<GetServerInformationCommand> command)
        {
            return WrapCall(() => new XmlSerializationAdapter<GetServerInformationResult>(RawFileServerCoreModule.Instance.GetServerInformation(command.DataObject)));
        }

        public XmlSerializationAdapter<GetDatasourceInformationResult> GetDatasourceInformation(XmlSerializationAdapter<GetDatasourceInformationCommand> command)
        {
            return WrapCall(() => new XmlSerializationAdapter<GetDatasourceInformationResult>(RawFileServerCoreModule.Instance.GetDatasourceInformation(command.DataObject)));
        }

        public XmlSerializationAdapter<FinishTransactionResult> FinishTransaction(XmlSerializationAdapter<FinishTransactionCommand> command)
        {
            return WrapCall(() => new XmlSerializationAdapter<FinishTransactionResult>(RawFileServerCoreModule.Instance.FinishTransaction(command.DataObject)));
        }

        public XmlSerializationAdapter<GetFileInformationResult> GetFileInformation(XmlSerializationAdapter<GetFileInformationCommand> command)
        {
            return WrapCall(() => new XmlSerializationAdapter<GetFileInformationResult>(RawFileServerCoreModule.Instance.GetFileInformation(command.DataObject)));
        }

        public XmlSerializationAdapter<GetSignalInformationResult> GetSignalInformation(XmlSerializationAdapter<GetSignalInformationCommand> command)
        {
            // Unlike the other wrapped calls, this one goes through DoGetSignalInformation, which
            // spreads the command into single arguments for the core module.
            return WrapCall(() => new XmlSerializationAdapter<GetSignalInformationResult>(DoGetSignalInformation(command.DataObject)));
        }

        public XmlSerializationAdapter<GetDataHashResult> GetDataHash(XmlSerializationAdapter<GetDataHashCommand> command)
        {
            return WrapCall(() => new XmlSerializationAdapter<GetDataHashResult>(RawFileServerCoreModule.Instance.GetDataHash(command.DataObject)));
        }

        public FileInformation GetFileInfo(FileIdentification file, bool performRawFileVerification)
        {
            // The overloads without a transaction id pass Guid.Empty to their T counterpart, so
            // both forms reach the core module along one path.
            return GetFileInfoT(file, Guid.Empty, performRawFileVerification);
        }

        public FileInformation GetFileInfoT(FileIdentification file, Guid transactionId, bool performRawFileVerification)
        {
            return WrapCall(() => RawFileServerCoreModule.Instance.GetFileInfo(file, transactionId, performRawFileVerification));
        }

        public byte[] GetFileData(FileIdentification file, long startPosition, long maxNumberOfBytes)
        {
            return GetFileDataT(file, startPosition, maxNumberOfBytes, Guid.Empty);
        }

        public byte[] GetFileDataT(FileIdentification file, long startPosition, long maxNumberOfBytes, Guid transactionId)
        {
            return WrapCall(() => RawFileServerCoreModule.Instance.GetFileData(file, startPosition, maxNumberOfBytes, transactionId));
        }

        public void AddFileData(FileIdentification file, byte[] data, ref Guid transactionId)
        {
            // A ref parameter cannot be used inside a lambda. The id is therefore copied into a
            // local, updated by the core module through that local, and copied back after WrapCall
            // returns. The lambda returns id only because WrapCall needs a result. If the call
            // throws, the caller's transactionId keeps its old value.
            Guid id = transactionId;
            WrapCall(() =>
            {
                RawFileServerCoreModule.Instance.AddFileData(file, data, ref id);
                return id;
            });
            transactionId = id;
        }

        public void AddSpectra(FileIdentification file, FileSpectrumData[] spectrumData, ref Guid transactionId)
        {
            // Uses the same copy-in, copy-out of the transaction id as AddFileData.
            Guid id = transactionId;
            WrapCall(() =>
            {
                RawFileServerCoreModule.Instance.AddSpectra(file, spectrumData, ref id);
                return id;
            });
            transactionId = id;
        }

        public FileSpectrumData[] GetSpectraByIndexRange(FileIdentification file, int indexFrom, int indexTo)
        {
            return GetSpectraByIndexRangeT(file, indexFrom, indexTo, Guid.Empty);
        }

        public FileSpectrumData[] GetSpectraByIndexRangeT(FileIdentification file, int indexFrom, int indexTo, Guid transactionId)
        {
            return WrapCall(() => RawFileServerCoreModule.Instance.GetSpectraByIndexRange(file, indexFrom, indexTo, transactionId));
        }

        public FileSpectrumData[] GetSpectraByIndices(FileIdentification file, int[] indices)
        {
            return GetSpectraByIndicesT(file, indices, Guid.Empty);
        }

        public FileSpectrumData[] GetSpectraByIndicesT(FileIdentification file, int[] indices, Guid transactionId)
        {
            // The contract's GetSpectraByIndices maps to the core module's GetSpectraByIndexes,
            // and the indices array is passed on as given.
            return WrapCall(() => RawFileServerCoreModule.Instance.GetSpectraByIndexes(file, indices, transactionId));
        }

        public FileSpectrumData[] GetSpectraByRetentionTimeRange(FileIdentification file, double timeFrom, double timeTo)
        {
            return GetSpectraByRetentionTimeRangeT(file, timeFrom, timeTo, Guid.Empty);
        }

        public FileSpectrumData[] GetSpectraByRetentionTimeRangeT(FileIdentification file, double timeFrom, double timeTo, Guid transactionId)
        {
            return WrapCall(() => RawFileServerCoreModule.Instance.GetSpectraByRetentionTimeRange(file, timeFrom, timeTo, transactionId));
        }
    }
}
