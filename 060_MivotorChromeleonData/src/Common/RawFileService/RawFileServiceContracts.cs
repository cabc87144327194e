// Service contracts and base types of the raw file service; no file declared them. Operations are
// the ones the client wrappers call and 061's RawFileServiceExtImplementation implements.
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>Names shared by the raw file service contracts.</summary>
    public static class RawFileServiceDiscovery
    {
        /// <summary>XML namespace of the raw file service data contracts.</summary>
        public const string Namespace = "http://www.mivotor.com/namespaces/chromeleon";
    }

    /// <summary>Values of <see cref="ResultHeaderBase.ChunkFormat"/>: 0 raw bytes, 1 LZMA-compressed.</summary>
    public static class ChunkFormat
    {
        /// <summary>
        /// ResultHeaderBase.ChunkFormat carries only this int, not the name, so both ends must
        /// agree on the numbers; changing a value breaks peers that still use the old one.
        /// </summary>
        public const int None = 0;
        /// <summary>
        /// Set once in the header, so every chunk that follows that header is read with this same
        /// encoding.
        /// </summary>
        public const int SevenZip = 1;
    }

    /// <summary>A command that works on one raw file.</summary>
    [DataContract(Namespace = RawFileServiceDiscovery.Namespace)]
    public abstract class RawFileCommandBase
    {
        /// <summary>
        /// Lets a derived command be created empty and given its file later through WhichFile,
        /// which stays null until then.
        /// </summary>
        protected RawFileCommandBase()
        {
        }

        /// <summary>
        /// The file is stored as given, with no null check, so a null here only fails wherever
        /// WhichFile is first used.
        /// </summary>
        protected RawFileCommandBase(FileIdentification whichFile)
        {
            // Goes through the public setter, the same member that the DataMember attribute
            // exposes to serialization.
            WhichFile = whichFile;
        }

        /// <summary>The file the command works on.</summary>
        [DataMember]
        public FileIdentification WhichFile { get; set; }
    }

    /// <summary>Header sent once for a stream of result chunks.</summary>
    [DataContract(Namespace = RawFileServiceDiscovery.Namespace)]
    public class ResultHeaderBase
    {
        /// <summary>How the chunk bytes are encoded (see <see cref="RawFileService.ChunkFormat"/>).</summary>
        [DataMember]
        public int ChunkFormat { get; set; }
    }

    /// <summary>The first raw file service contract, still used by old servers.</summary>
    [ServiceContract(Namespace = RawFileServiceDiscovery.Namespace)]
    public interface IRawFileService
    {
        /// <summary>
        /// Each command and its result travel wrapped in XmlSerializationAdapter, one closed
        /// generic type per operation. This operation and GetServerInformation exist only in this
        /// older contract.
        /// </summary>
        [OperationContract]
        XmlSerializationAdapter<InstallDatasourceResult> InstallDatasource(XmlSerializationAdapter<InstallDatasourceCommand> command);

        /// <summary>
        /// Same signature as in IRawFileServiceExt, so one public method on a class implementing
        /// both interfaces satisfies both contracts.
        /// </summary>
        [OperationContract]
        XmlSerializationAdapter<CreateFileResult> CreateFile(XmlSerializationAdapter<CreateFileCommand> command);

        [OperationContract]
        XmlSerializationAdapter<GetSpectraInformationResult> GetSpectraInformation(XmlSerializationAdapter<GetSpectraInformationCommand> command);

        [OperationContract]
        XmlSerializationAdapter<DeleteFileResult> DeleteFile(XmlSerializationAdapter<DeleteFileCommand> command);

        /// <summary>
        /// IRawFileServiceExt has no such operation; its Connect hand shake is the nearest
        /// counterpart.
        /// </summary>
        [OperationContract]
        XmlSerializationAdapter<GetServerInformationResult> GetServerInformation(XmlSerializationAdapter<GetServerInformationCommand> command);

        [OperationContract]
        XmlSerializationAdapter<GetDatasourceInformationResult> GetDatasourceInformation(XmlSerializationAdapter<GetDatasourceInformationCommand> command);

        [OperationContract]
        XmlSerializationAdapter<FinishTransactionResult> FinishTransaction(XmlSerializationAdapter<FinishTransactionCommand> command);

        [OperationContract]
        XmlSerializationAdapter<GetFileInformationResult> GetFileInformation(XmlSerializationAdapter<GetFileInformationCommand> command);

        [OperationContract]
        XmlSerializationAdapter<GetSignalInformationResult> GetSignalInformation(XmlSerializationAdapter<GetSignalInformationCommand> command);

        [OperationContract]
        XmlSerializationAdapter<GetDataHashResult> GetDataHash(XmlSerializationAdapter<GetDataHashCommand> command);

        /// <summary>
        /// From here on operations take plain parameters instead of adapter-wrapped commands.
        /// Operation names must be unique within a service contract, so the variants that add a
        /// transaction id get a T suffix rather than an overload.
        /// </summary>
        [OperationContract]
        FileInformation GetFileInfo(FileIdentification file, bool performRawFileVerification);

        [OperationContract]
        FileInformation GetFileInfoT(FileIdentification file, Guid transactionId, bool performRawFileVerification);

        /// <summary>
        /// Start position and byte limit are long, so offsets past the int range can be addressed;
        /// the data comes back as one byte array per call.
        /// </summary>
        [OperationContract]
        byte[] GetFileData(FileIdentification file, long startPosition, long maxNumberOfBytes);

        [OperationContract]
        byte[] GetFileDataT(FileIdentification file, long startPosition, long maxNumberOfBytes, Guid transactionId);

        /// <summary>
        /// Because transactionId is passed by ref, its value travels to the server and the value
        /// after the call comes back in the reply, so a caller can carry it into the next
        /// AddFileData or AddSpectra.
        /// </summary>
        [OperationContract]
        void AddFileData(FileIdentification file, byte[] data, ref Guid transactionId);

        [OperationContract]
        void AddSpectra(FileIdentification file, FileSpectrumData[] spectrumData, ref Guid transactionId);

        /// <summary>
        /// Spectra can be selected three ways: by index range, by an index list, or by retention
        /// time range. Each way also has a T twin that adds the transaction id.
        /// </summary>
        [OperationContract]
        FileSpectrumData[] GetSpectraByIndexRange(FileIdentification file, int indexFrom, int indexTo);

        [OperationContract]
        FileSpectrumData[] GetSpectraByIndexRangeT(FileIdentification file, int indexFrom, int indexTo, Guid transactionId);

        [OperationContract]
        FileSpectrumData[] GetSpectraByIndices(FileIdentification file, int[] indices);

        [OperationContract]
        FileSpectrumData[] GetSpectraByIndicesT(FileIdentification file, int[] indices, Guid transactionId);

        [OperationContract]
        FileSpectrumData[] GetSpectraByRetentionTimeRange(FileIdentification file, double timeFrom, double timeTo);

        [OperationContract]
        FileSpectrumData[] GetSpectraByRetentionTimeRangeT(FileIdentification file, double timeFrom, double timeTo, Guid transactionId);
    }

    /// <summary>The extended raw file service contract: hand shake, commands and the chunked operation tunnel.</summary>
    [ServiceContract(Namespace = RawFileServiceDiscovery.Namespace)]
    public interface IRawFileServiceExt
    {
        /// <summary>
        /// Every operation shares the one data contract namespace with IRawFileService.
        /// </summary>
        [OperationContract]
        XmlSerializationAdapter<HandShakeResult> Connect(XmlSerializationAdapter<HandShakeCommand> command);

        [OperationContract]
        XmlSerializationAdapter<CreateFileResult> CreateFile(XmlSerializationAdapter<CreateFileCommand> command);

        [OperationContract]
        XmlSerializationAdapter<GetSpectraInformationResult> GetSpectraInformation(XmlSerializationAdapter<GetSpectraInformationCommand> command);

        [OperationContract]
        XmlSerializationAdapter<DeleteFileResult> DeleteFile(XmlSerializationAdapter<DeleteFileCommand> command);

        [OperationContract]
        XmlSerializationAdapter<GetDatasourceInformationResult> GetDatasourceInformation(XmlSerializationAdapter<GetDatasourceInformationCommand> command);

        [OperationContract]
        XmlSerializationAdapter<FinishTransactionResult> FinishTransaction(XmlSerializationAdapter<FinishTransactionCommand> command);

        [OperationContract]
        XmlSerializationAdapter<GetFileInformationResult> GetFileInformation(XmlSerializationAdapter<GetFileInformationCommand> command);

        [OperationContract]
        XmlSerializationAdapter<GetSignalInformationResult> GetSignalInformation(XmlSerializationAdapter<GetSignalInformationCommand> command);

        [OperationContract]
        XmlSerializationAdapter<GetDataHashResult> GetDataHash(XmlSerializationAdapter<GetDataHashCommand> command);

        /// <summary>
        /// From here on neither XmlSerializationAdapter nor positional parameters are used. One
        /// command object goes in and one result object comes back, and the transaction id no
        /// longer appears as a separate ref parameter.
        /// </summary>
        [OperationContract]
        GetFileDataResult GetFileData(GetFileDataCommand command);

        [OperationContract]
        AddFileDataResult AddFileData(AddFileDataCommand command);

        [OperationContract]
        GetSpectraDataResult GetSpectraByIndexRange(GetSpectraByIndexRangeCommand command);

        [OperationContract]
        GetSpectraDataResult GetSpectraByRetentionTimeRange(GetSpectraByTimeRangeCommand command);

        [OperationContract]
        GetSpectraDataResult GetSpectraByIndices(GetSpectraByIndicesCommand command);

        [OperationContract]
        AddSpectraResult AddSpectra(AddSpectraCommand command);

        [OperationContract]
        DoOperationResult DoOperation(DoOperationCommand command);

        /// <summary>
        /// Neither slim operation, DoOperation, nor Connect has a counterpart in IRawFileService,
        /// so a server that exposes only the older contract cannot answer them.
        /// </summary>
        [OperationContract]
        SlimFileInformationResult GetSlimFileInformation(SlimFileInformationCommand command);

        [OperationContract]
        SlimInstrumentInformationResult GetSlimInstrumentInformation(SlimInstrumentInformationCommand command);
    }
}
