/*
 * Runs one queued raw-file command and turns its result into a sequence of compressed chunks for
 * the caller. Execute sends the command through DemultiplexCommand to the matching core-module
 * call, serializes the result with DataContractSerializer into binary XML, compresses it with LZMA
 * and splits the output into chunks. Afterwards it stores either the chunks and result header or
 * the exception under m_Sync, then signals WaitHandle. Callers wait on that handle, check
 * Completed, and read Result, Exception and RemoveHeader. The other two serializers,
 * SerializeUncompressed and SerializeGZip, build chunks the same way but without LZMA.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.TxpCreation.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.SharedStreams;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.RawFileService.Replication;
using Mivotor.Chromeleon.Data.Common.Utilities;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using Mivotor.Common.CmLzma;
using log4net;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server
    {
    internal class CommandTask : IQueueEntry
        {
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName());
        /// <summary>
        /// Each task gets a new Guid, which is what the queue sees through Id.
        /// </summary>
        private readonly Guid m_Id = Guid.NewGuid();
        /// <summary>
        /// Guards the completion flag and keeps the completion fields consistent with each other,
        /// so a reader never sees m_Completed true while the other fields are half updated.
        /// </summary>
        private readonly object m_Sync = new object();
        /// <summary>
        /// Starts unsignaled and is set once, at the end of Execute, whether the command succeeded
        /// or failed; no shown code resets it.
        /// </summary>
        internal ManualResetEvent WaitHandle = new ManualResetEvent(false);
        private readonly SessionData m_SessionData;
        private bool m_Completed;
        /// <summary>
        /// Filled only on success and handed out once through RemoveHeader.
        /// </summary>
        private ResultHeaderBase m_ResultHeader;

        public CommandTask(object command, SessionData session)
            {
            m_SessionData = session;
            Command = command;
            }

        #region IQueueEntry Members
        public Guid Id
            {
            get { return m_Id; }
            }


        /// <summary>
        /// Never throws; any failure, including an unknown or null command, is caught and stored in
        /// Exception so the waiting caller can read it after WaitHandle fires.
        /// </summary>
        public void Execute()
            {
            try
                {
                Deque<Chunk> chunks;
                ResultHeaderBase resultHeader;
                // The operation context wraps the session for the duration of the command and is
                // disposed in the finally block even when dispatch or compression throws.
                ServerOperationContext context = new ServerOperationContext(m_SessionData);
                try
                    {
                    object resultData;
                    // Until we know why unpacking is so slow for data sets with
                    // several hundred MB per file, we execute the following line 
                    // within a performance timer
                    using (new PerformanceTimer("CommandTask.Execute", "", s_Log))
                        {
                        DemultiplexCommand(Command, out resultHeader, out resultData);
                        }
                    // A null result is turned into an exception here, so a null is never
                    // serialized; the catch below records it like any other failure.
                    if (resultData == null)
                        {
                        throw new RawFileServerException(
                            "internal error: result of command execution was null");
                        }
                    // Marks the header to match the LZMA serialization done just below, so the
                    // receiver knows how to unpack the chunks.
                    resultHeader.ChunkFormat = ChunkFormat.SevenZip;

                    //
                    // Note: We use the seven-zip LZMA compression here, because it compresses
                    // significantly better than the GZip compression used by WCF. This
                    // comes at the price of running very long (we measured about 80 seconds
                    // for 20MB of audit trail data). Still we estimate that the time we gain
                    // in data transfer makes up for the few user-interactions that actually
                    // go through the Server.
                    // The measurements mentioned above exclude the lzma SDK initializing time
                    // which is somewhere in the same range. To avoid useless executions of said
                    // initializing code, we statically init the LZMA SDK on Windows extension
                    // dll load.
                    // Other LZMA implementations e.g. LZMA SDK from ooloo.net are at least
                    // as slow, so we decided to stick with Mivotor.Common.CmLzma (wrapper of the
                    // LZMA SDK itself).
                    //

                    using (new PerformanceTimer("CommandTask.LzmaCompress", "",
                        s_Log))
                        {
                        chunks = SerializeSevenZip(resultData);
                        }

                    //
                    // Note: An alternative implementation would have been to use the SevenZipSvc
                    // but its implementation/behavior is rather complicated and does deliver
                    // not significantly better results. The sample code we tested is available
                    // through http://www.codeproject.com/KB/WCF/SevenZipWcfService.aspx (2010-11-26)
                    //
                    }
                finally
                    {
                    if (context != null)
                        {
                        context.Dispose();
                        }
                    }

                // All four fields are written together under the lock; Exception is cleared so
                // that a stale value cannot sit beside a successful result.
                lock (m_Sync)
                    {
                    m_Completed = true;
                    Exception = null;
                    Result = chunks;
                    m_ResultHeader = resultHeader;
                    }
                }
            catch (Exception e)
                {
                // On failure Result and the header are cleared, leaving Exception as the only
                // outcome the caller sees.
                lock (m_Sync)
                    {
                    m_Completed = true;
                    Result = null;
                    m_ResultHeader = null;
                    Exception = e;
                    }
                }
            // Runs after either branch, so a waiter is released exactly when the completion fields
            // are final.
            WaitHandle.Set();
            }
        #endregion

        /// <summary>
        /// Serializes to binary XML and streams the bytes straight into chunks without compression.
        /// The delegate records each byte array it receives with its running offset: two arrays of
        /// 1,048,576 and 300 bytes become chunks at positions 0 and 1,048,576, and position ends at
        /// 1,048,876.
        /// </summary>
        public static Deque<Chunk> SerializeUncompressed(object resultData)
            {
            var chunks = new Deque<Chunk>();
            long position = 0;

            var ds = new DelegateStream(bytes =>
                {
                chunks.AddToBack(new Chunk(bytes, position, false));
                position += bytes.Length;
                });

            Stream chunkingStream = new ChunkingStream(1024 * 1024, ds, true, false);

            XmlDictionaryWriter writer = XmlDictionaryWriter.CreateBinaryWriter(chunkingStream);
            var serializer = new DataContractSerializer(resultData.GetType());
            serializer.WriteObject(writer, resultData);
            // Closing the writer pushes the remaining bytes through the chunking stream, so the
            // last chunk exists before it is marked.
            writer.Close();

            // Marks the final chunk so the receiver knows the sequence is complete; this relies on
            // at least one chunk having been emitted.
            chunks.GetAtBack().IsLast = true;
            return chunks;
            }

        /// <summary>
        /// Serializes fully into memory first, then LZMA-compresses that buffer into chunks. The
        /// whole uncompressed XML is held in memory at once.
        /// </summary>
        public static Deque<Chunk> SerializeSevenZip(object resultData)
            {
            var inStream = new MemoryStream();

            XmlDictionaryWriter writer = XmlDictionaryWriter.CreateBinaryWriter(inStream);
            var serializer = new DataContractSerializer(resultData.GetType());

            serializer.WriteObject(writer, resultData);
            // Flush rather than Close keeps inStream open, so it can be rewound and read by the
            // compressor and its Length logged afterwards.
            writer.Flush();
            // Without the rewind the compressor would start reading at the end and get no input.
            inStream.Position = 0;

            // Level 3 with a dictionary of 1 << 16 = 65,536 bytes.
            var lzmaCompressor = new LzmaCompressor
                {
                CompressionLevel = 3,
                DictionarySize = 1 << 16
                };

            var chunks = new Deque<Chunk>();
            long position = 0;

            // Chunk positions are offsets into the compressed output, not into the serialized XML.
            var ds = new DelegateStream(bytes =>
                {
                chunks.AddToBack(new Chunk(bytes, position, false));
                position += bytes.Length;
                });

            Stream outStream = new ChunkingStream(1024 * 1024, ds, true, false);

            lzmaCompressor.Compress(inStream, outStream);
            // Closed before IsLast is set, so the back of the deque is the final chunk this stream
            // emits.
            outStream.Close();

            chunks.GetAtBack().IsLast = true;

            if (s_Log.IsDebugEnabled)
                {
                // Position now equals the total compressed byte count, so this logs the
                // uncompressed size against the compressed size.
                s_Log.DebugFormat("{0} uncompressed size: {1}, sevenzip {2}", resultData.GetType().Name, inStream.Length, position);
                }
            return chunks;
            }


        /// <summary>
        /// Deflates the binary XML into chunks but returns only the total compressed byte count;
        /// the chunk deque is not returned.
        /// </summary>
        public static long SerializeGZip(object resultData)
            {
            var chunks = new Deque<Chunk>();
            long position = 0;

            var ds = new DelegateStream(bytes =>
                {
                chunks.AddToBack(new Chunk(bytes, position, false));
                position += bytes.Length;
                });
            using (var chunkingStream = new ChunkingStream(1024 * 1024, ds, true, false))
                {
                // The inner using disposes the DeflateStream first, which writes its final block
                // into the chunking stream before that stream is disposed by the outer using.
                using (var ds2 = new DeflateStream(chunkingStream, System.IO.Compression.CompressionLevel.Optimal))
                    {
                    XmlDictionaryWriter writer = XmlDictionaryWriter.CreateBinaryWriter(ds2);
                    var serializer = new DataContractSerializer(resultData.GetType());
                    serializer.WriteObject(writer, resultData);
                    writer.Close();
                    }
                }

            chunks.GetAtBack().IsLast = true;
            return position;
            }

        public object Command { get; private set; }

        /// <summary>
        /// Hands the header out once: a second call returns null, as does any call before success
        /// or after failure.
        /// </summary>
        public ResultHeaderBase RemoveHeader()
            {
            ResultHeaderBase resultHeader = m_ResultHeader;
            m_ResultHeader = null;
            return resultHeader;
            }

        public Deque<Chunk> Result { get; private set; }

        public Exception Exception { get; private set; }

        /// <summary>
        /// Read under the same lock Execute writes with.
        /// </summary>
        public bool Completed
            {
            get
                {
                lock (m_Sync)
                    {
                    return m_Completed;
                    }
                }
            }

        /// <summary>
        /// Tests the command against each known type in turn, and the first match wins, so if one
        /// command class derived from another, the earlier test would take it. Each branch calls
        /// the core module singleton and pairs the result with its header type. A null command
        /// throws ArgumentNullException, and an unrecognized type throws InvalidOperationException.
        /// </summary>
        private static void DemultiplexCommand(object command, out ResultHeaderBase resultHeader,
            out object resultData)
            {
            if (command == null)
                {
                throw new ArgumentNullException("command");
                }
            MSFileInformationCommand cmd1 = command as MSFileInformationCommand;
            if (cmd1 != null)
                {
                MSFileInformationResult result1 = RawFileServerCoreModule.Instance.GetMSFileInformation(cmd1);
                resultData = result1;
                resultHeader = new MSFileInformationResultHeader();
                return;
                }
            ExtractSignalCommand cmd2 = command as ExtractSignalCommand;
            if (cmd2 != null)
                {
                // Only the two signal commands wrap the core module's return value in a result
                // object; every other branch passes it through unchanged.
                resultData = new ExtractSignalResult(RawFileServerCoreModule.Instance.ExtractSignal(cmd2));
                resultHeader = new ExtractSignalResultHeader();
                return;
                }
            ExtractSignalsCommand cmd3 = command as ExtractSignalsCommand;
            if (cmd3 != null)
                {
                resultData = new ExtractSignalsResult(RawFileServerCoreModule.Instance.ExtractSignals(cmd3));
                resultHeader = new ExtractSignalsResultHeader();
                return;
                }
            ExtractScansByFilterCommand cmd4 = command as ExtractScansByFilterCommand;
            if (cmd4 != null)
                {
                resultData = RawFileServerCoreModule.Instance.ExtractScansByFilter(cmd4);
                // The three scan-extraction commands all share the ExtractScanResultHeader type.
                resultHeader = new ExtractScanResultHeader();
                return;
                }
            ExtractAverageScanCommand cmd5 = command as ExtractAverageScanCommand;
            if (cmd5 != null)
                {
                resultData = RawFileServerCoreModule.Instance.ExtractAverageScan(cmd5);
                resultHeader = new ExtractScanResultHeader();
                return;
                }
            ExtractScanCommand cmd6 = command as ExtractScanCommand;
            if (cmd6 != null)
                {
                resultData = RawFileServerCoreModule.Instance.ExtractScan(cmd6);
                resultHeader = new ExtractScanResultHeader();
                return;
                }
            NearestScanCommand cmd7 = command as NearestScanCommand;
            if (cmd7 != null)
                {
                resultData = RawFileServerCoreModule.Instance.ExtractNearestScan(cmd7);
                resultHeader = new NearestScanResultHeader();
                return;
                }
            LatestScanCommand cmd8 = command as LatestScanCommand;
            if (cmd8 != null)
                {
                resultData = RawFileServerCoreModule.Instance.ExtractLatestScan(cmd8);
                resultHeader = new LatestScanResultHeader();
                return;
                }
            GetInstrumentInformationCommand cmd9 = command as GetInstrumentInformationCommand;
            if (cmd9 != null)
                {
                resultData = RawFileServerCoreModule.Instance.GetInstrumentInformation(cmd9);
                resultHeader = new GetInstrumentInformationResultHeader();
                return;
                }
            GetTuneDataCommand cmd10 = command as GetTuneDataCommand;
            if (cmd10 != null)
                {
                resultData = RawFileServerCoreModule.Instance.GetTuneData(cmd10);
                resultHeader = new GetTuneDataResultHeader();
                return;
                }
            GetStatusLogCommand cmd11 = command as GetStatusLogCommand;
            if (cmd11 != null)
                {
                resultData = RawFileServerCoreModule.Instance.GetStatusLog(cmd11);
                resultHeader = new GetStatusLogResultHeader();
                return;
                }
            GetInstrumentMethodCommand cmd12 = command as GetInstrumentMethodCommand;
            if (cmd12 != null)
                {
                resultData = RawFileServerCoreModule.Instance.GetInstrumentMethod(cmd12);
                resultHeader = new GetInstrumentMethodResultHeader();
                return;
                }
            GetStatisticCommand cmd13 = command as GetStatisticCommand;
            if (cmd13 != null)
                {
                resultData = RawFileServerCoreModule.Instance.GetStatistic(cmd13);
                resultHeader = new GetStatisticResultHeader();
                return;
                }
            ExtractScanStatisticsCommand cmd14 = command as ExtractScanStatisticsCommand;
            if (cmd14 != null)
                {
                resultData = RawFileServerCoreModule.Instance.ExtractScanStatistics(cmd14);
                resultHeader = new ExtractScanStatisticsResultHeader();
                return;
                }

            // Replication specific commands go here
            AddTempFileDataCommand cmd15 = command as AddTempFileDataCommand;
            if (cmd15 != null)
                {
                resultData = RawFileServerCoreModule.Instance.AddTempFileData(cmd15);
                resultHeader = new AddTempDataResultHeader();
                return;
                }
            GetTempFileDataCommand cmd16 = command as GetTempFileDataCommand;
            if (cmd16 != null)
                {
                resultData = RawFileServerCoreModule.Instance.GetTempFileData(cmd16);
                resultHeader = new GetTempFileDataResultHeader();
                return;
                }

            GetTempFileInformationCommand cmd17 = command as GetTempFileInformationCommand;
            if (cmd17 != null)
                {
                resultData = RawFileServerCoreModule.Instance.GetTempFileInformation(cmd17);
                resultHeader = new GetTempFileInformationResultHeader();
                return;
                }

            RemoveTempDataCommand cmd18 = command as RemoveTempDataCommand;
            if (cmd18 != null)
                {
                resultData = RawFileServerCoreModule.Instance.RemoveTempData(cmd18);
                resultHeader = new RemoveTempDataResultHeader();
                return;
                }

            AddTempSpectraCommand cmd19 = command as AddTempSpectraCommand;
            if (cmd19 != null)
                {
                resultData = RawFileServerCoreModule.Instance.AddTempSpectra(cmd19);
                resultHeader = new AddTempSpectraResultHeader();
                return;
                }

            GetTempSpectraCommand cmd20 = command as GetTempSpectraCommand;
            if (cmd20 != null)
                {
                resultData = RawFileServerCoreModule.Instance.GetTempSpectra(cmd20);
                resultHeader = new GetTempSpectraResultHeader();
                return;
                }

            GetTempSpectraInformationCommand cmd21 = command as GetTempSpectraInformationCommand;
            if (cmd21 != null)
                {
                resultData = RawFileServerCoreModule.Instance.GetTempSpectraInformation(cmd21);
                resultHeader = new GetTempSpectraInformationResultHeader();
                return;
                }

            throw new InvalidOperationException(Resources.ERR_UNKNOWN_COMMAND);
            }
        }
    }
