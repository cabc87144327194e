/*
 * Implements IRawFileService by forwarding each service operation to the IRawFileService returned
 * by LegacyClientConnection.EnsureConnected, fetched anew through WrappedService on every call.
 * Each forwarded operation runs inside a try/catch that closes the connection's channel on any
 * exception and then rethrows the original exception, so the next call starts again from
 * EnsureConnected. Most operations go through the generic WrapCall helper; those with several
 * plain arguments or a ref parameter repeat the same pattern inline. The connection is the
 * wrapper's only state, and the wrapper disposes it.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Serialization;
using log4net;
using log4net.Core;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// An extension of the default client wrapper that adds the capability to create a service having the <see cref="LegacyClientConnection"/> internally
    /// and separating the connection management logic from the client wrapper itself.
    /// </summary>
    internal class RawFileServiceClientWrapper : IRawFileService
    {
        /// <summary>
        /// The only state. It is disposed and set to null by Dispose, and the other members
        /// dereference it without a null check, so the wrapper must not be used after Dispose.
        /// </summary>
        private LegacyClientConnection m_Connection;

        /// <summary>
        /// Builds its own LegacyClientConnection from the address, server version and install
        /// command, then chains to the protected constructor.
        /// </summary>
        public RawFileServiceClientWrapper(string address, Version serverVersion, InstallDatasourceCommand installCommand)
            : this(new LegacyClientConnection(address, serverVersion, installCommand))
        {
        }

        /// <summary>
        /// Lets a derived type or caller supply an existing connection; it is stored as given,
        /// without a null check.
        /// </summary>
        protected RawFileServiceClientWrapper(LegacyClientConnection connection)
        {
            m_Connection = connection;
        }

        #region Logging

        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName<RawFileServiceClientWrapper>());

        #endregion

        #region IRawFileService - connection management

        /// <summary>
        /// Version of the server hosting the RawFileService.
        /// </summary>
        /// <remarks>Relevant for transaction support</remarks>
        public Version ServerVersion => m_Connection.ServerVersion;

        /// <summary>
        /// Forces a connection to the client, without giving the installation command
        /// </summary>
        /// <remarks>Will throw an exception if the client is not currently able to connect to the server, can only be called outside transaction</remarks>
        public void ForceOpen()
        {
            // Only this ForceOpen overload writes a log entry.
            s_Log.Debug("ForceOpen called");
            // The returned service is discarded; the call is made only to connect. Unlike the
            // forwarded operations, a failure here is not caught, so the channel is not closed
            // before the exception reaches the caller.
            m_Connection.EnsureConnected();
        }

        /// <summary>
        /// Forces a connection to the client, including giving the installation command
        /// </summary>
        /// <remarks>Will throw an exception if the client is not currently able to connect to the server, can only be called outside transaction</remarks>
        public void ForceOpen(InstallDatasourceCommand command)
        {
            // Same as the overload above, but hands the install command to the connection.
            m_Connection.EnsureConnected(command);
        }
        #endregion

        /// <summary>
        /// Gets the wrapped service, connecting if necessary.
        /// </summary>
        private IRawFileService WrappedService => m_Connection.EnsureConnected();

        #region IRawFileService implementation - just wrap

        /// <summary>
        /// Explicit interface implementation, reachable only through an IRawFileService reference.
        /// The lambda names the matching operation on the connected channel, and WrapCall supplies
        /// the channel and the command.
        /// </summary>
        XmlSerializationAdapter<InstallDatasourceResult> IRawFileService.InstallDatasource(
            XmlSerializationAdapter<InstallDatasourceCommand> command)
        {
            return WrapCall(command, (channel, input) => channel.InstallDatasource(input));
        }

        XmlSerializationAdapter<CreateFileResult> IRawFileService.CreateFile(XmlSerializationAdapter<CreateFileCommand> command)
        {
            return WrapCall(command, (channel, input) => channel.CreateFile(input));
        }

        XmlSerializationAdapter<GetSpectraInformationResult> IRawFileService.GetSpectraInformation(
            XmlSerializationAdapter<GetSpectraInformationCommand> command)
        {
            return WrapCall(command, (channel, input) => channel.GetSpectraInformation(input));
        }

        XmlSerializationAdapter<DeleteFileResult> IRawFileService.DeleteFile(XmlSerializationAdapter<DeleteFileCommand> command)
        {
            return WrapCall(command, (channel, input) => channel.DeleteFile(input));
        }

        XmlSerializationAdapter<GetServerInformationResult> IRawFileService.GetServerInformation(
            XmlSerializationAdapter<GetServerInformationCommand> command)
        {
            return WrapCall(command, (channel, input) => channel.GetServerInformation(input));
        }

        XmlSerializationAdapter<GetDatasourceInformationResult> IRawFileService.GetDatasourceInformation(
            XmlSerializationAdapter<GetDatasourceInformationCommand> command)
        {
            return WrapCall(command, (channel, input) => channel.GetDatasourceInformation(input));
        }

        XmlSerializationAdapter<FinishTransactionResult> IRawFileService.FinishTransaction(
            XmlSerializationAdapter<FinishTransactionCommand> command)
        {
            return WrapCall(command, (channel, input) => channel.FinishTransaction(input));
        }

        /// <summary>
        /// Applies the same close-and-rethrow as WrapCall, written inline because WrapCall carries
        /// only a single input value.
        /// </summary>
        public FileInformation GetFileInfoT(FileIdentification file, Guid transactionId, bool performRawFileVerification)
        {
            try
            {
                return WrappedService.GetFileInfoT(file, transactionId, performRawFileVerification);
            }
            catch (Exception)
            {
                // If anything goes wrong, close the channel.
                m_Connection.CloseChannel();

                // A bare throw rethrows the original exception with its stack trace intact, after
                // the channel has been closed.
                throw;
            }
        }

        public XmlSerializationAdapter<GetSignalInformationResult> GetSignalInformation(
            XmlSerializationAdapter<GetSignalInformationCommand> command)
        {
            return WrapCall(command, (channel, input) => channel.GetSignalInformation(input));
        }

        public byte[] GetFileDataT(FileIdentification file, long startPosition, long maxNumberOfBytes,
            Guid transactionId)
        {
            try
            {
                return WrappedService.GetFileDataT(file, startPosition, maxNumberOfBytes, transactionId);
            }
            catch (Exception)
            {
                // If anything goes wrong, close the channel.
                m_Connection.CloseChannel();

                throw;
            }
        }

        /// <summary>
        /// transactionId is passed by ref, so a value the wrapped service writes back reaches the
        /// caller.
        /// </summary>
        void IRawFileService.AddFileData(FileIdentification file, byte[] data, ref Guid transactionId)
        {
            try
            {
                WrappedService.AddFileData(file, data, ref transactionId);
            }
            catch (Exception)
            {
                // If anything goes wrong, close the channel.
                m_Connection.CloseChannel();

                throw;
            }
        }

        void IRawFileService.AddSpectra(FileIdentification file, FileSpectrumData[] spectrumData, ref Guid transactionId)
        {
            try
            {
                WrappedService.AddSpectra(file, spectrumData, ref transactionId);
            }
            catch (Exception)
            {
                // If anything goes wrong, close the channel.
                m_Connection.CloseChannel();

                throw;
            }
        }

        public XmlSerializationAdapter<GetDataHashResult> GetDataHash(XmlSerializationAdapter<GetDataHashCommand> command)
        {
            return WrapCall(command, (channel, input) => channel.GetDataHash(input));
        }

        
        /// <summary>
        /// The T-suffixed spectra reads take a transaction id; the overloads at the end of the
        /// region do the same reads without one.
        /// </summary>
        FileSpectrumData[] IRawFileService.GetSpectraByIndexRangeT(FileIdentification file, int indexFrom, int indexTo, Guid transactionId)
        {
            try
            {
                return WrappedService.GetSpectraByIndexRangeT(file, indexFrom, indexTo, transactionId);
            }
            catch (Exception)
            {
                // If anything goes wrong, close the channel.
                m_Connection.CloseChannel();

                throw;
            }
        }
        FileSpectrumData[] IRawFileService.GetSpectraByIndicesT(FileIdentification file, int[] indices, Guid transactionId)
        {
            try
            {
                return WrappedService.GetSpectraByIndicesT(file, indices, transactionId);
            }
            catch (Exception)
            {
                // If anything goes wrong, close the channel.
                m_Connection.CloseChannel();

                throw;
            }
        }
        FileSpectrumData[] IRawFileService.GetSpectraByRetentionTimeRangeT(FileIdentification file, double timeFrom, double timeTo, Guid transactionId)
        {
            try
            {
                return WrappedService.GetSpectraByRetentionTimeRangeT(file, timeFrom, timeTo, transactionId);
            }
            catch (Exception)
            {
                // If anything goes wrong, close the channel.
                m_Connection.CloseChannel();

                throw;
            }
        }
        XmlSerializationAdapter<GetFileInformationResult> IRawFileService.GetFileInformation(
            XmlSerializationAdapter<GetFileInformationCommand> command)
        {
            return WrapCall(command, (channel, input) => channel.GetFileInformation(input));
        }

        FileInformation IRawFileService.GetFileInfo(FileIdentification file, bool performRawFileVerification)
        {
            // Here input and file are the same reference. The verification flag reaches the
            // channel through the lambda's closure, because WrapCall passes only one input.
            return WrapCall(file, (channel, input) => channel.GetFileInfo(file, performRawFileVerification));
        }

        byte[] IRawFileService.GetFileData(FileIdentification file, long startPosition, long maxNumberOfBytes)
        {
            try
            {
                return WrappedService.GetFileData(file, startPosition, maxNumberOfBytes);
            }
            catch (Exception)
            {
                // If anything goes wrong, close the channel.
                m_Connection.CloseChannel();

                throw;
            }
        }

        /// <summary>
        /// Overloads without a transaction id, forwarded with the same close-on-failure handling.
        /// </summary>
        FileSpectrumData[] IRawFileService.GetSpectraByIndexRange(FileIdentification file, int indexFrom, int indexTo)
        {
            try
            {
                return WrappedService.GetSpectraByIndexRange(file, indexFrom, indexTo);
            }
            catch (Exception)
            {
                // If anything goes wrong, close the channel.
                m_Connection.CloseChannel();

                throw;
            }
        }

        FileSpectrumData[] IRawFileService.GetSpectraByIndices(FileIdentification file, int[] indices)
        {
            try
            {
                return WrappedService.GetSpectraByIndices(file, indices);
            }
            catch (Exception)
            {
                // If anything goes wrong, close the channel.
                m_Connection.CloseChannel();

                throw;
            }
        }

        FileSpectrumData[] IRawFileService.GetSpectraByRetentionTimeRange(FileIdentification file, double timeFrom, double timeTo)
        {
            try
            {
                return WrappedService.GetSpectraByRetentionTimeRange(file, timeFrom, timeTo);
            }
            catch (Exception)
            {
                // If anything goes wrong, close the channel.
                m_Connection.CloseChannel();

                throw;
            }
        }

        /// <summary>
        /// Central forwarding helper. For example, CreateFile(command) calls WrapCall(command, (c,
        /// i) =&gt; c.CreateFile(i)). That evaluates WrappedService, and so EnsureConnected, then
        /// invokes c.CreateFile(command) and returns its result unchanged.
        /// </summary>
        private TOut WrapCall<TIn, TOut>(TIn input, Func<IRawFileService, TIn, TOut> delg)
        {
            try
            {
                // WrappedService is evaluated inside the try, so an exception from EnsureConnected
                // itself also closes the channel before being rethrown.
                return delg(WrappedService, input);
            }
            catch (Exception)
            {
                // If anything goes wrong, close the channel.
                m_Connection.CloseChannel();

                // Rethrows the caller's original exception, so callers see the service's failure
                // rather than a wrapper exception.
                throw;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Safe to call twice: the first call disposes the connection and nulls the field, and a
        /// second call finds null and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_Connection != null)
            {
                m_Connection.Dispose();
                m_Connection = null;
            }
        }

        #endregion

        #region Test support
        internal LegacyClientConnection Unittest_ClientConnection
        {
            get { return m_Connection; }
            // Replacing the connection here does not dispose the previous one; the new one is used
            // by every later call and by Dispose.
            set { m_Connection = value; }
        }
        #endregion
    }
}
