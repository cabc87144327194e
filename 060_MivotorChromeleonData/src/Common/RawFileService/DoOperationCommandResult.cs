using System;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Common.TxpCreation.Data;
using Mivotor.Chromeleon.Data.Common.RawFileService.Replication;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Wire contract for one data operation. Each command type that can travel in CommandHeader
    /// must be listed as a known type, or the DataContract serializer cannot resolve the runtime
    /// type and the call fails.
    /// </summary>
    [DataContract(Namespace = "http://www.lab-instruments.example/namespaces/chromeleon")]
    [KnownType(typeof(GetInstrumentInformationCommand))]
    [KnownType(typeof(GetInstrumentMethodCommand))]
    [KnownType(typeof(GetStatisticCommand))]
    [KnownType(typeof(GetStatusLogCommand))]
    [KnownType(typeof(ExtractScanStatisticsCommand))]
    [KnownType(typeof(ExtractScansByFilterCommand))]
    [KnownType(typeof(LatestScanCommand))]
    [KnownType(typeof(ExtractSignalsCommand))]
    [KnownType(typeof(ExtractSignalCommand))]
    [KnownType(typeof(ExtractScanCommand))]
    [KnownType(typeof(ExtractAverageScanCommand))]
    [KnownType(typeof(NearestScanCommand))]
    [KnownType(typeof(GetTuneDataCommand))]
    [KnownType(typeof(MSFileInformationCommand))]
    [KnownType(typeof(AddTempFileDataCommand))]
    [KnownType(typeof(GetTempFileDataCommand))]
    [KnownType(typeof(GetTempFileInformationCommand))]
    [KnownType(typeof(GetTempSpectraCommand))]
    [KnownType(typeof(GetTempSpectraInformationCommand))]
    [KnownType(typeof(AddTempSpectraCommand))]
    [KnownType(typeof(RemoveTempDataCommand))]
    public class DoOperationCommand
    {
        /// <summary>
        /// Nullable because a new command carries no id until one is assigned; only the
        /// continuation constructor sets it.
        /// </summary>
        [DataMember(Name = "CommandId")]
        private Guid? m_CommandId;

        /// <summary>
        /// Initializes a new command.
        /// </summary>
        /// <param name="commandHeader">The command data object.</param>
        /// <param name="type">The type of command the node is to executing i.e new command or to get continued data.</param>
        public DoOperationCommand(object commandHeader, OperationTypeEnum type)
        {
            // A header is required for a new command; for a continuation it stays null and the
            // server finds the work by CommandId instead.
            m_CommandHeader = commandHeader;
            CommandType = type;
        }

        /// <summary>
        /// Initializes a new command wrapper for receiving the results of a command.
        /// </summary>
        /// <param name="commandId">The original command Id of the command whose results are being requested.</param>
        public DoOperationCommand(Guid commandId)
        {
            // A continuation carries only the id of the earlier command, so the server can hand
            // back further chunks of a result it already holds.
            CommandType = OperationTypeEnum.ResultContinuation;
            CommandId = commandId;
        }

        /// <summary>
        /// The command Id used to identify the command.
        /// </summary>
        public Guid? CommandId
        {
            get
            {
                return m_CommandId;
            }
            set
            {
                m_CommandId = value;
            }
        }

        /// <summary>
        /// Declared as object, so the concrete header type is written into the message and must be
        /// one of the known types above.
        /// </summary>
        [DataMember(Name = "CommandHeader")] private object m_CommandHeader;

        /// <summary>
        /// The operation command itself.
        /// </summary>
        public object CommandHeader
        {
            get
            {
                return m_CommandHeader;
            }
        }

        /// <summary>
        /// The operation command type.
        /// </summary>
        [DataMember(Name="CommandType")]
        public OperationTypeEnum CommandType
        {
            get;
            private set;
        }

        /// <summary>
        /// Optional payload sent with the command, such as data for the temp-data commands; left
        /// null when the command needs none.
        /// </summary>
        [DataMember(Name = "CommandData")] private Chunk m_CommandData;

        /// <summary>
        /// Optional command data.
        /// </summary>
        public Chunk CommandData
        {
            get
            {
                return m_CommandData;
            }
            set
            {
                m_CommandData = value;
            }
        }
    }

    // Result envelope. Header and result types placed in StreamHeader or Chunk are listed here for
    // the same known-type reason as on the command.
    [DataContract(Namespace = "http://www.lab-instruments.example/namespaces/chromeleon")]
    [KnownType(typeof(GetInstrumentInformationResultHeader))]
    [KnownType(typeof(GetInstrumentInformationResult))]
    [KnownType(typeof(GetInstrumentMethodResultHeader))]
    [KnownType(typeof(GetInstrumentMethodResult))]
    [KnownType(typeof(GetStatisticResultHeader))]
    [KnownType(typeof(GetStatisticResult))]
    [KnownType(typeof(GetStatusLogResultHeader))]
    [KnownType(typeof(GetStatusLogResult))]
    [KnownType(typeof(ExtractScanStatisticsResultHeader))]
    [KnownType(typeof(ExtractScanStatisticsResult))]
    [KnownType(typeof(LatestScanResultHeader))]
    [KnownType(typeof(LatestScanResult))]
    [KnownType(typeof(ExtractSignalsResultHeader))]
    [KnownType(typeof(ExtractSignalsResult))]
    [KnownType(typeof(ExtractSignalResultHeader))]
    [KnownType(typeof(ExtractSignalResult))]
    [KnownType(typeof(ExtractScanResultHeader))]
    [KnownType(typeof(ExtractScanResult))]
    [KnownType(typeof(NearestScanResultHeader))]
    [KnownType(typeof(NearestScanResult))]
    [KnownType(typeof(GetTuneDataResultHeader))]
    [KnownType(typeof(GetTuneDataResult))]
    [KnownType(typeof(MSFileInformationResultHeader))]
    [KnownType(typeof(MSFileInformationResult))]
    [KnownType(typeof(GetTempFileDataResultHeader))]
    [KnownType(typeof(GetTempFileDataResult))]
    [KnownType(typeof(GetTempFileInformationResultHeader))]
    [KnownType(typeof(GetTempFileInformationResult))]
    [KnownType(typeof(GetTempSpectraResultHeader))]
    [KnownType(typeof(GetTempSpectraResult))]
    [KnownType(typeof(GetTempSpectraInformationResultHeader))]
    [KnownType(typeof(GetTempSpectraInformationResult))]
    [KnownType(typeof(AddTempFileDataResult))]
    [KnownType(typeof(AddTempDataResultHeader))]
    [KnownType(typeof(AddTempSpectraResultHeader))]
    [KnownType(typeof(AddTempSpectraResult))]
    [KnownType(typeof(RemoveTempDataResultHeader))]
    [KnownType(typeof(RemoveTempDataResult))]
    public class DoOperationResult
    {
        /// <summary>
        /// Default ctor for serialization.
        /// </summary>
        public DoOperationResult()
        {
        }

        // Decides which of the other members mean anything: Chunked fills StreamHeader and Chunk,
        // ExecutionError fills Error, and NotReady fills only CommandId.
        [DataMember(Name = "ResultType")] private OperationResultTypeEnum m_ResultType;

        /// <summary>
        /// The type of result. Indicates what the subsequent Result members,
        /// hold, if anything.
        /// </summary>
        public OperationResultTypeEnum ResultType
        {
            get { return m_ResultType; }
            private set { m_ResultType = value; }
        }

        /// <summary>
        /// The command id of the command this result originated from.
        /// </summary>
        [DataMember()]
        public Guid? CommandId
        {
            get;
            private set;
        }

        /// <summary>
        /// A piece of header information associated with a result.  This object should be used
        /// to store information that applies to an entire stream of <see cref="Chunk"/> objects,
        /// as opposed to having the chunk containing the header information that would otherwise
        /// have to be duplicated into every chunk.
        /// </summary>
        [DataMember(Name = "ResultHeader")]
        public ResultHeaderBase StreamHeader
        {
            get;
            private set;
        }

        /// <summary>
        /// A <see cref="Chunk"/> of data intended for the client, as requested.
        /// </summary>
        /// <remarks>
        /// This property may be null if the <see cref="ResultType"/> is <see cref="OperationResultTypeEnum.ExecutionError"/>.
        /// </remarks>
        [DataMember(Name = "ResultChunk")]
        public Chunk Chunk
        {
            get;
            private set;
        }

        /// <summary>
        /// A error that occured executing the command.
        /// </summary>
        [DataMember()]
        public RawFileServerFault Error
        {
            get;
            private set;
        }

        /// <summary>
        /// Marks a result as being an error.
        /// </summary>
        /// <param name="fault">The information defining the error.</param>
        /// <param name="commandId">The command Id linking this result with its command.</param>
        public void SetToError(RawFileServerFault fault, Guid commandId)
        {
            // Each setter below writes every member, so a reused instance never keeps a header,
            // chunk or error from an earlier state.
            ResultType = OperationResultTypeEnum.ExecutionError;
            StreamHeader = null;
            CommandId = commandId;
            Error = fault;
            Chunk = null;
        }

        /// <summary>
        /// Marks the result as being a header/data pair.
        /// </summary>
        /// <param name="header">The header data.</param>
        /// <param name="chunk">The result data.</param>
        /// <param name="commandId">The command Id linking this result with its command.</param>
        public void SetToChunked(ResultHeaderBase header, Chunk chunk, Guid commandId)
        {
            // The header goes out with each chunked result, so per-stream data need not be copied
            // into every chunk.
            ResultType = OperationResultTypeEnum.Chunked;
            StreamHeader = header;
            CommandId = commandId;
            Error = null;
            Chunk = chunk;
        }

        /// <summary>
        /// Marks the result as being a "not ready"
        /// </summary>
        /// <param name="commandId">The command Id linking this result with its command.</param>
        public void SetToNotReady(Guid commandId)
        {
            // Not ready tells the client to ask again later with a continuation that carries this
            // same command id.
            ResultType = OperationResultTypeEnum.NotReady;
            StreamHeader = null;
            CommandId = commandId;
            Chunk = null;
            Error = null;
        }
    }
}
