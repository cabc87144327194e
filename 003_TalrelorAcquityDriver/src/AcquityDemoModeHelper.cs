/*
 * Simulates an instrument in demo mode. An XML status document loaded from an embedded resource
 * reports the state and the lamp, and a timer returns the state to Ready once a run's time has
 * passed. The class also records and replays channel data through one binary file beside the
 * assembly: first a length-prefixed XML string of channel headers, then records of channel id,
 * Int32 byte count and raw bytes. For playback, ReadHeaderDataFromDemoFile must run before
 * RegisterChannel so that each channel starts after the XML header. ReadData then serves a
 * channel's own header record first, and after that as many data points as the elapsed time
 * covers, looping at end of file. All channels share one reader or writer, and each channel keeps
 * its own file position in a DataStructure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Text.RegularExpressions;
using System.Xml;
using Talrelor.Acquity.Common;
using Mivotor.Chromeleon.Symbols;
using Talrelor.Acquity.Driver.Properties;

namespace Talrelor.Acquity.Driver
{
    internal class AcquityDemoModeHelper
    {
        /// <summary>
        /// Status document whose State and Lamp elements are rewritten in place;
        /// GetNewDetailedStatus returns it as XML text.
        /// </summary>
        private readonly XmlNode m_DetailedStatus;
        /// <summary>
        /// One reader and one writer serve every channel, so each read first repositions the stream
        /// to the channel's own LastReadPos.
        /// </summary>
        private BinaryReader m_BinReader;
        private BinaryWriter m_BinWriter;
        private readonly AcquityDriver m_Driver;
        private AcquitySystemState m_CurrentState;
        private readonly XmlHelper m_XmlHelper;
        /// <summary>
        /// While true, the next WriteData first writes the XML channel header list;
        /// OpenDemoDataStream and CloseDemoStream set it to true again.
        /// </summary>
        private bool m_ActiveChannelsNotStored;
        /// <summary>
        /// Limits the missing-file-name message to one audit entry until CloseDemoStream resets
        /// this flag.
        /// </summary>
        private bool m_FileNotFoundErrorSend;
        /// <summary>
        /// Matches any whitespace anywhere in a string; playback passes over strings that contain
        /// any.
        /// </summary>
        private readonly Regex m_SingsToIgnore;
        /// <summary>
        /// Names containing this pattern, such as UV-1 (word characters, an optional hyphen and
        /// more word characters, then a hyphen and digits), have their records skipped by length
        /// during playback.
        /// </summary>
        private readonly Regex m_AllowedChannelNames;
        /// <summary>
        /// Playback state per registered channel, looked up by ChannelId; null until the first
        /// RegisterChannel.
        /// </summary>
        private List<DataStructure> m_ListForRead;
        /// <summary>
        /// Channel headers, filled by WriteDemoHeaderData for recording or cached by
        /// ReadHeaderDataFromDemoFile for playback; null after CloseDemoStream.
        /// </summary>
        private List<DemoModeChannelHeader> m_HeaderList;
        /// <summary>
        /// Ends a simulated run; as a System.Timers.Timer, it raises its Elapsed handler on a
        /// thread-pool thread.
        /// </summary>
        private readonly System.Timers.Timer m_RunTimeEndTimer;
        /// <summary>
        /// Stream position just after the XML header string; RegisterChannel copies it as a new
        /// channel's starting read position.
        /// </summary>
        private long m_PosAfterAcquityHeaderData;

        private const string StrOn = "On";
        private const string StrOff = "Off";

        /// <summary>
        /// Decides after each matching record whether ReadDataFromStream keeps reading.
        /// </summary>
        private delegate bool ContinueReading(DataStructure item, int numberOfUpdates);

        /// <summary>
        /// Called at end of file. True means reading goes on from wherever the handler placed the
        /// stream; false makes ReadDataFromStream return what is buffered.
        /// </summary>
        private delegate bool HandleEndOfStream(DataStructure item);

        internal AcquityDemoModeHelper(AcquityDriver driver)
        {
            m_Driver = driver;
            m_XmlHelper = new XmlHelper();
            string dataFromResource = m_XmlHelper.GetXmlDataFromResource(Assembly.GetExecutingAssembly(), "Talrelor.Acquity.Driver.XmlFilesForDemo.DemoAcqStatus.xml");

            m_DetailedStatus = m_XmlHelper.CreateDocument(dataFromResource);
            // The demo starts Ready, with the header still to be written.
            m_CurrentState = AcquitySystemState.Ready;
            m_ActiveChannelsNotStored = true;
            m_SingsToIgnore = new Regex(@"\s");
            m_AllowedChannelNames = new Regex(@"\w+-?\w*-\d\d*");
            m_RunTimeEndTimer = new System.Timers.Timer();
            m_RunTimeEndTimer.Elapsed += RunTimeEndTimerElapsed;
            m_PosAfterAcquityHeaderData = 0;
        }

        public AcquitySystemState CurrentState
        {
            get { return m_CurrentState; }
        }

        /// <summary>
        /// Changes the state and writes its name into every State element of the status document.
        /// </summary>
        internal void SetCurrentState(AcquitySystemState state)
        {
            m_CurrentState = state;
            UpdateDetailedStatus(state);
        }

        /// <summary>
        /// Returns to Ready and stops a pending run timer, so the timer cannot flip the state
        /// later.
        /// </summary>
        internal void IdleState()
        {
            UpdateDetailedStatus(AcquitySystemState.Ready);
            m_CurrentState = AcquitySystemState.Ready;
            if (m_RunTimeEndTimer.Enabled)
            {
                m_RunTimeEndTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Starts a simulated run. With RunTime 2, the state becomes Acquiring and the timer fires
        /// after 2 × Defines.SMinToMilliSec ms. A missing or non-positive run time leaves both
        /// state and timer unchanged.
        /// </summary>
        internal void FromIdleToRunning(string runInformation)
        {
            double dRunTime = ExtractRunTime(runInformation); 
            if (dRunTime > 0)
            {
                UpdateDetailedStatus(AcquitySystemState.Acquiring);
                m_CurrentState = AcquitySystemState.Acquiring;
                m_RunTimeEndTimer.Interval = dRunTime * Defines.SMinToMilliSec;
                m_RunTimeEndTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Reads RunTime from the run information XML; a missing value is reported as critical and
        /// gives -1, which FromIdleToRunning treats as no run.
        /// </summary>
        private double ExtractRunTime(string runInformation)
        {
            if (null != m_Driver)
            {
                m_Driver.DumpWithTime("Run information demo mode: " + runInformation);
            }
            double? runTime = m_XmlHelper.GetDoubleValueFromNode(runInformation, "/RunInformation/Injection/RunTime");
            if (runTime != null)
            {
                return (double) runTime;
            }
            if (null != m_Driver)
            {
                m_Driver.PrintToAuditTrail(AuditLevel.Critical, Resources.Err_FailedToExtractRuntime);
            }
            return -1;
        }

        /// <summary>
        /// Sets the text of every Lamp element to On or Off; a document without Lamp elements is
        /// left unchanged.
        /// </summary>
        internal void SwitchLamp(bool on)
        {
            if (m_DetailedStatus != null)
            {
                XmlNodeList nodesToSwitchOn = m_XmlHelper.SelectNodes(m_DetailedStatus, "//Lamp");

                if (nodesToSwitchOn != null && nodesToSwitchOn.Count > 0)
                {
                    foreach (XmlNode node in nodesToSwitchOn)
                    {
                        node.InnerXml = on ? StrOn : StrOff;
                    }
                }
            }
        }
        
        internal string GetNewDetailedStatus()
        {
            if (null != m_DetailedStatus)
            {
                return m_DetailedStatus.OuterXml;
            }
            return string.Empty;
        }

        /// <summary>
        /// Formatting the enum yields its name, such as Acquiring, which is written into all State
        /// elements.
        /// </summary>
        private void UpdateDetailedStatus(AcquitySystemState state)
        {
            if (null != m_DetailedStatus)
            {
                string detailedState = string.Format(CultureInfo.InvariantCulture, @"{0}", state);
                XmlNodeList ndlHndState = m_XmlHelper.SelectNodes(m_DetailedStatus, "//State");
                if (ndlHndState != null && ndlHndState.Count > 0)
                {
                    foreach (XmlNode node in ndlHndState)
                    {
                        node.InnerXml = detailedState;
                    }
                }
            }
        }

        /// <summary>
        /// Runs once the run time has passed; disabling the timer stops further firing, since
        /// System.Timers.Timer repeats by default.
        /// </summary>
        private void RunTimeEndTimerElapsed(object sender, ElapsedEventArgs e)
        {
            SetCurrentState(AcquitySystemState.Ready);
            m_RunTimeEndTimer.Enabled = false;
        }

        /// <summary>
        /// Resets the channel's timing reference, so the next NeedUpdate counts elapsed time from
        /// now; unknown channels are ignored.
        /// </summary>
        internal void StartClock(string channelIdDemoMode)
        {
            if (m_ListForRead != null)
            {
                DataStructure value = m_ListForRead.Find(elem => string.CompareOrdinal(elem.ChannelId, channelIdDemoMode) == 0);
                if (value != null)
                {
                    value.LastUpdate = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Adds playback state for a channel, ignoring channels without a positive sampling rate
        /// and channels already registered. Interval is the truncated number of ms per data point:
        /// 10 Hz gives 100, 3 Hz gives 333, and anything above 1000 Hz gives 0. Reading starts at
        /// m_PosAfterAcquityHeaderData as it stands at this moment.
        /// </summary>
        internal void RegisterChannel(DemoModeChannelHeader header)
        {
            if (m_ListForRead == null)
            {
                m_ListForRead = new List<DataStructure>();
            }

            if (header.SamplingRate > 0.0 && !m_ListForRead.Exists(elem => elem.ChannelId == header.ChannelId))
            {
                var item = new DataStructure
                    {
                        ChannelId = header.ChannelId,
                        Interval = (int) (1000.0/header.SamplingRate),
                        DataToProcess = new List<byte>(),
                        Is3D = header.Is3DChannel,
                        LastReadPos = m_PosAfterAcquityHeaderData
                    };
                m_ListForRead.Add(item);
            }
        }

        /// <summary>
        /// Removing the last channel closes the file and resets all playback and recording state.
        /// </summary>
        internal void UnregisterChannelForDemoRead(string channelName)
        {
            if (m_ListForRead != null)
            {
                DataStructure item = m_ListForRead.Find(elem => string.CompareOrdinal(elem.ChannelId, channelName) == 0);
                if (null != item)
                {
                    m_ListForRead.Remove(item);
                    if (m_ListForRead.Count == 0)
                    {
                        CloseDemoStream();
                    }
                }
            }
        }

        /// <summary>
        /// Releases the file and resets state, so the next read or write reopens it and starts
        /// afresh; clearing m_HeaderList makes the next ReadHeaderDataFromDemoFile parse the file
        /// again.
        /// </summary>
        internal void CloseDemoStream()
        {
            if (m_BinWriter != null)
            {
                m_BinWriter.Close();
                m_BinWriter = null;
            }
            if (m_BinReader != null)
            {
                m_BinReader.Close();
                m_BinReader = null;
            }
            if (m_ListForRead != null)
            {
                m_ListForRead.Clear();
            }
            m_FileNotFoundErrorSend = false;
            m_HeaderList = null;
            // Set here, so a later WriteData writes the XML header before any data record.
            m_ActiveChannelsNotStored = true;

            m_PosAfterAcquityHeaderData = 0;
        }

        /// <summary>
        /// Opens the demo file from the assembly's directory. True opens an existing file to read;
        /// false creates or truncates the file to write. Failures are reported and return false.
        /// </summary>
        private bool OpenDemoDataStream(bool modus)
        {
            try
            {
                string currentDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string fileName = m_Driver.GetDemoFileName;
                // A missing name is reported only once; later calls return false silently.
                if (string.IsNullOrEmpty(fileName) && !m_FileNotFoundErrorSend)
                {
                    m_Driver.PrintToAuditTrail(AuditLevel.Critical, Resources.ERR_DemoFileNotfound);
                    m_FileNotFoundErrorSend = true;
                    return false;
                }
                if (string.IsNullOrEmpty(fileName))
                {
                    return false;
                }

                string fullFileName = Path.Combine(currentDir, fileName);
                bool fileFound = File.Exists(fullFileName);
                if(modus)
                {
                    if (fileFound)
                    {
                        var fileStream = new FileStream(fullFileName, FileMode.Open);
                        m_BinReader = new BinaryReader(fileStream);
                    }
                    else
                    {
                        m_Driver.PrintToAuditTrail(AuditLevel.Critical, String.Format(CultureInfo.CurrentCulture, Resources.ERR_DemoFileDoesNotExists, fullFileName));
                        return false;
                    }
                }
                else
                {
                    // FileMode.Create truncates any earlier recording.
                    var fileStream = new FileStream(fullFileName, FileMode.Create);
                    m_BinWriter = new BinaryWriter(fileStream);    
                }
                // In either mode the header counts as not yet written, so a following WriteData
                // writes it.
                m_ActiveChannelsNotStored = true;
            }
            catch (Exception ex)
            {
                if (null != m_Driver)
                {
                    m_Driver.PrintToAuditTrail(AuditLevel.Exception, @"Init data stream failed. Msg:" + ex.Message + Environment.NewLine + ex.StackTrace);
                    m_Driver.PrintToAuditTrail(AuditLevel.Critical, Resources.ERR_DemoFileRead);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Records one chunk as channel id, Int32 byte count and the first numBytes bytes of data,
        /// the layout that ReadDataFromStream parses. The header is written first, even when the
        /// call has nothing to record, and the stream is opened on demand. Errors are only logged.
        /// </summary>
        internal void WriteData(string channelId, int numBytes, ref byte[] data)
        {
            try
            {
                if (m_ActiveChannelsNotStored)
                {
                    WriteHeaderData();
                    m_ActiveChannelsNotStored = false;
                }
                if (string.IsNullOrEmpty(channelId) || data == null || numBytes == 0)
                {
                    return;
                }
                if (m_BinWriter == null && !OpenDemoDataStream(false))
                {
                    return;
                }
                if (m_BinWriter != null)
                {
                    m_BinWriter.Write(channelId);
                    m_BinWriter.Write(numBytes);
                    m_BinWriter.Write(data, 0, numBytes);
                }
            }
            catch (Exception ex)
            {
                if (null != m_Driver)
                {
                    m_Driver.PrintToAuditTrail(AuditLevel.Exception, @"AcquityDemoMode: Write data for channel " + channelId + " failed. Msg:" + ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Returns nothing when no update is due or the channel is not registered. Otherwise, a
        /// channel's first call yields its header record and later calls yield data for the elapsed
        /// updates.
        /// </summary>
        internal void ReadData(string channelId, out int numBytes, out byte[] dataBuffer)
        {
            numBytes = 0;
            dataBuffer = null;
            if (string.IsNullOrEmpty(channelId))
            {
                return;
            }
            if (m_BinReader == null && !OpenDemoDataStream(true))
            {
                return;
            }
            if (m_BinReader != null)
            {
                DataStructure item;
                // Null means nothing to do. The value -1 occurs only before the header is
                // processed, so the data branch always receives a count of zero or more.
                int? ptr = NeedUpdate(channelId, out item);
                if (ptr == null)
                {
                    return;
                }
                if (item != null && !item.HasProcessedHeader)
                {
                    dataBuffer = ReadHeaderData(ref item, out numBytes);
                }
                else
                {
                    dataBuffer = ReadData(ref item, (int) ptr, out numBytes);
                }
            }
        }

        /// <summary>
        /// Returns 0 for unknown channels.
        /// </summary>
        internal int GetRetentionTimeOffsetInMs(string channelId)
        {
            if (m_ListForRead != null)
            {
                DataStructure item = m_ListForRead.Find(elem => elem.ChannelId == channelId);
                if (null != item)
                {
                    return item.RetentionTimeOffset;
                }
            }
            return 0;
        }

        /// <summary>
        /// Stores the offset plus one sampling interval: 500 ms at 10 Hz stores 600.
        /// </summary>
        internal void SetRetentionTimeOffsetInMs(string channelId, int timeInMs)
        {
            if (m_ListForRead != null)
            {
                DataStructure item = m_ListForRead.Find(elem => elem.ChannelId == channelId);
                if (null != item)
                {
                    item.RetentionTimeOffset = timeInMs + item.Interval;
                }
            }
        }

        /// <summary>
        /// Reads the channel's first record starting at its LastReadPos;
        /// ContinueReadingForHeaderData stops after one matching record. The whole buffer is
        /// returned and then cleared.
        /// </summary>
        private byte[] ReadHeaderData(ref DataStructure item, out int numBytes)
        {
            numBytes = 0;
            try
            {
                if(m_BinReader != null)
                {
                    m_BinReader.BaseStream.Position = item.LastReadPos;
                }
                byte[] buffer = ReadDataFromStream(item, 0, ContinueReadingForHeaderData, HandleEndOfStreamWhileReadingDataHeader);
                if (null != buffer)
                {
                    item.DataToProcess.AddRange(buffer);
                }
                // Remembers where the data records begin so that end of file can loop back here;
                // once data has been served, this value is kept.
                if (!item.HasProcessedDataPoints && null != m_BinReader)
                {
                    item.PosAfterHeader = m_BinReader.BaseStream.Position;
                }
                numBytes = item.DataToProcess.Count;
                byte[] result = item.DataToProcess.ToArray();
                item.DataToProcess.Clear();
                // For 3D channels, the points per spectrum are the 16-bit value at byte offset 48
                // of the header record plus one; a header shorter than 50 bytes leaves the count
                // unchanged.
                if (item.Is3D && result.Length >= 50)
                {
                    item.NumberOfDataPtsPerSpectra = DataConversion.BytesToUInt16(result, 48) + 1;
                }
                item.HasProcessedHeader = true;
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the bytes for numberOfUpdates points, each Defines.SNumberOfBytesPerFloat bytes
        /// and, for 3D channels, multiplied by NumberOfDataPtsPerSpectra. Bytes left over from
        /// earlier reads are served first, and the file is read only if they fall short. Zero
        /// updates gives null.
        /// </summary>
        private byte[] ReadData(ref DataStructure item, int numberOfUpdates, out int numBytes)
        {
            numBytes = 0;
            if (null == item)
            {
                return null;
            }
            try
            {
                if (numberOfUpdates > 0)
                {
                    int numBytesToReturn;

                    if (item.Is3D)
                    {
                        numBytesToReturn = numberOfUpdates * Defines.SNumberOfBytesPerFloat * item.NumberOfDataPtsPerSpectra;
                    }
                    else
                    {
                        numBytesToReturn = numberOfUpdates * Defines.SNumberOfBytesPerFloat;
                    }

                    if (numBytesToReturn <= item.DataToProcess.Count)
                    {
                        numBytes = numBytesToReturn;
                        byte[] data = item.DataToProcess.GetRange(0, numBytes).ToArray();
                        item.DataToProcess.RemoveRange(0, numBytes);
                        item.HasProcessedDataPoints = true;
                        return data;
                    }
                }
                else
                {
                    return null;
                }

                // try to read desired data
                byte[] buffer = ReadDataFromStream(item, numberOfUpdates, ContinueReadingForData, HandleEndOfStreamWhileReadingData);
                if (null != buffer)
                {
                    item.DataToProcess.AddRange(buffer);
                }

                if (item.Is3D)
                {
                    numBytes = numberOfUpdates * Defines.SNumberOfBytesPerFloat * item.NumberOfDataPtsPerSpectra;
                }
                else
                {
                    numBytes = numberOfUpdates*Defines.SNumberOfBytesPerFloat;
                }
                // Near end of file, fewer bytes may be buffered than requested; in that case
                // everything buffered is returned.
                numBytes = numBytes > item.DataToProcess.Count ? item.DataToProcess.Count : numBytes;
                byte[] result = item.DataToProcess.GetRange(0, numBytes).ToArray(); // data to send this time
                item.DataToProcess.RemoveRange(0, numBytes); // remove processed data
                item.HasProcessedDataPoints = true;
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Parses the channel header list from the file's first string and caches it; the cache is
        /// returned until CloseDemoStream clears it. Returns null on open or parse failure.
        /// </summary>
        internal List<DemoModeChannelHeader> ReadHeaderDataFromDemoFile()
        {
            if (null != m_HeaderList)
            {
                return m_HeaderList;
            }

            if (m_BinReader == null && !OpenDemoDataStream(true))
            {
                return null;
            }
            if (m_BinReader != null)
            {
                m_PosAfterAcquityHeaderData = 0;
                m_BinReader.BaseStream.Seek(0, SeekOrigin.Begin);
                try
                {
                    string xmlDocument = m_BinReader.ReadString();
                    var channelHeaderList = XmlSerializerDeserializer.Deserialize<ChannelHeaderList>(xmlDocument);
                    if (null != channelHeaderList)
                    {
                        m_HeaderList = channelHeaderList.ChannelHeaders;
                        // Saved so that channels registered afterwards start reading after the XML
                        // header.
                        m_PosAfterAcquityHeaderData = m_BinReader.BaseStream.Position;
                        return channelHeaderList.ChannelHeaders;
                    }
                }
                catch (Exception ex)
                {
                    if (null != m_Driver)
                    {
                        m_Driver.PrintToAuditTrail(AuditLevel.Exception, @"Exception in ReadHeaderDataFromDemoFile. Msg:" + ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Collects headers for recording. Contains uses the struct's field-by-field equality, so
        /// an identical header is moved to the end, while one differing in any field is added as a
        /// further entry.
        /// </summary>
        internal void WriteDemoHeaderData(DemoModeChannelHeader header)
        {
            if (m_HeaderList == null)
            {
                m_HeaderList = new List<DemoModeChannelHeader>();
            }
            if (null != m_HeaderList && !m_HeaderList.Contains(header))
            {
                m_HeaderList.Add(header);
            }
            else if (null != m_HeaderList && m_HeaderList.Contains(header))
            {
                m_HeaderList.Remove(header);
                m_HeaderList.Add(header);
            }
        }

        /// <summary>
        /// Writes the header list as one length-prefixed string, matching
        /// ReadHeaderDataFromDemoFile's ReadString; an empty serialization writes nothing.
        /// </summary>
        private void WriteHeaderData()
        {
            if(m_BinWriter == null && !OpenDemoDataStream(false))
            {
                return;
            }
            if(null != m_BinWriter)
            {
                var list = new ChannelHeaderList {ChannelHeaders = m_HeaderList};
                string header = XmlSerializerDeserializer.Serialize(list);
                if (!string.IsNullOrEmpty(header))
                {
                    m_BinWriter.Write(header);
                }
            }
        }

        /// <summary>
        /// Returns how many points became due since the last call: null if the channel is unknown,
        /// -1 if its header is still unread. Leftover ms carry over: with Interval 100, 250 ms
        /// elapsed gives 2 and keeps 50; 60 ms later the total of 110 gives 1 and keeps 10.
        /// Interval 0 always gives 1.
        /// </summary>
        private int? NeedUpdate(string channelId, out DataStructure item)
        {
            item = null;
            if (null == m_ListForRead || m_ListForRead.Count == 0)
            {
                return null;
            }
            try
            {
                item = m_ListForRead.Find(elem => elem.ChannelId == channelId);
                if (null == item)
                {
                    return null;
                }
                if (!item.HasProcessedHeader)
                {
                    return -1;
                }
                double msSinceLastUpdate = DateTime.Now.Subtract(item.LastUpdate).TotalMilliseconds;
                item.LastUpdate = DateTime.Now;
                if (item.Interval > 0)
                {
                    msSinceLastUpdate += item.MsToProcess;
                    item.MsToProcess = msSinceLastUpdate % item.Interval;
                    return (int) (msSinceLastUpdate/item.Interval);
                }
                return 1;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Reads records from the shared stream into item.DataToProcess until continueReading says
        /// stop, skipping other channels' records, and then returns null. At end of file, the
        /// handler either rewinds and reading goes on, or declines, in which case the buffered
        /// bytes are returned and cleared.
        /// </summary>
        private byte[] ReadDataFromStream(DataStructure item, int numberOfUpdates, ContinueReading continueReading, HandleEndOfStream endOfStreamHandling)
        {
            if (m_BinReader != null)
            {
                bool reContinue = true;
                bool hasHandelsEnfOfStream = false;
                while (reContinue)
                {
                    try
                    {
                        // Restores this channel's position, since other channels move the shared
                        // reader; this is skipped right after the end-of-file handler has rewound
                        // the stream.
                        if (item.HasProcessedDataPoints && !hasHandelsEnfOfStream)
                        {
                            try
                            {
                                m_BinReader.BaseStream.Seek(item.LastReadPos, SeekOrigin.Begin);
                            }
                            catch (Exception)
                            {
                                m_BinReader.BaseStream.Seek(0, SeekOrigin.Begin);
                            }
                        }

                        string line = string.Empty;
                        do
                        {
                            try
                            {
                                line = m_BinReader.ReadString();
                            }
                            catch (EndOfStreamException)
                            {
                                // special behaviour when waiting for header
                                if (null != item && !item.HasProcessedHeader && null != m_BinReader)
                                {
                                    m_BinReader.BaseStream.Seek(item.PosAfterHeader, SeekOrigin.Begin);
                                    continue;
                                }
                                // handle end of stream means to restart the demo
                                if (endOfStreamHandling != null)
                                {
                                    hasHandelsEnfOfStream = endOfStreamHandling(item);
                                    if (!hasHandelsEnfOfStream)
                                    {
                                        byte[] result = item.DataToProcess.ToArray();
                                        item.DataToProcess.Clear();
                                        return result;
                                    }
                                    continue; // re-read line
                                }
                            }
                            catch (Exception)
                            {
                                if (m_BinReader == null)
                                {
                                    break;
                                }
                            }

                            // A record of this channel has its bytes buffered; a record with zero
                            // bytes adds nothing.
                            if (string.CompareOrdinal(item.ChannelId, line) == 0)
                            {
                                int numBytes = m_BinReader.ReadInt32();
                                if (numBytes > 0)
                                {
                                    item.DataToProcess.AddRange(m_BinReader.ReadBytes(numBytes));
                                    if (continueReading != null)
                                    {
                                        reContinue = continueReading(item, numberOfUpdates);
                                    }
                                }
                            }
                            else
                            {
                                // Records of other known channels are skipped by reading their
                                // length and bytes; a string that is neither registered nor
                                // matches the pattern is consumed on its own.
                                if (null != m_ListForRead && m_ListForRead.Exists(elem => string.CompareOrdinal(elem.ChannelId, line) == 0)
                                    || (m_AllowedChannelNames.Match(line).Success)) // do not jump over a valid registered channel
                                {
                                    int bytesCount = m_BinReader.ReadInt32();
                                    if (bytesCount > 0)
                                    {
                                        // Jump the bytes after channel name.
                                        m_BinReader.ReadBytes(bytesCount);
                                    }
                                }
                            }
                            // ignore string if it is only blank, EMPTY or /n or /r-/n (Unix-Windows)
                        } while (string.IsNullOrEmpty(line) ||
                                 m_SingsToIgnore.Match(line).Success ||
                                 !line.Contains(item.ChannelId));
                        // The next read for this channel resumes after the record just consumed.
                        item.LastReadPos = m_BinReader.BaseStream.Position;
                    }
                    catch (EndOfStreamException)
                    {
                        // End of file inside a record, for example during ReadInt32, is handled
                        // the same way.
                        if (endOfStreamHandling != null)
                        {
                            hasHandelsEnfOfStream = endOfStreamHandling(item);
                            if (!hasHandelsEnfOfStream)
                            {
                                byte[] result = item.DataToProcess.ToArray();
                                item.DataToProcess.Clear();
                                return result;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Stops once enough bytes for numberOfUpdates points are buffered.
        /// </summary>
        private bool ContinueReadingForData(DataStructure item, int numberOfUpdates)
        {
            if (item.DataToProcess.Count >= numberOfUpdates*Defines.SNumberOfBytesPerFloat && !item.Is3D)
            {
                return false;
            }
            if (item.Is3D && item.DataToProcess.Count >= numberOfUpdates*Defines.SNumberOfBytesPerFloat*item.NumberOfDataPtsPerSpectra)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A header is one record, so reading stops after the first match.
        /// </summary>
        private bool ContinueReadingForHeaderData(DataStructure item, int numberOfUpdates)
        {
            return false;
        }

        /// <summary>
        /// Loops playback: with nothing buffered, it rewinds to the first record after the
        /// channel's header and returns true; with bytes buffered, it returns false so they are
        /// delivered first.
        /// </summary>
        private bool HandleEndOfStreamWhileReadingData(DataStructure item)
        {
            if (null != item)
            {
                if (item.DataToProcess.Count > 0)
                {
                    return false;
                }
                if (null != m_BinReader)
                {
                    m_BinReader.BaseStream.Seek(item.PosAfterHeader, SeekOrigin.Begin);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Header reads never rewind here.
        /// </summary>
        private bool HandleEndOfStreamWhileReadingDataHeader(DataStructure item)
        {
            return false;
        }

        /// <summary>
        /// Playback state of one registered channel.
        /// </summary>
        private sealed class DataStructure
        {
            internal string ChannelId;
            /// <summary>
            /// File position where this channel's next read starts.
            /// </summary>
            internal long LastReadPos;
            /// <summary>
            /// Start of the channel's data records, the target when playback loops.
            /// </summary>
            internal long PosAfterHeader;
            /// <summary>
            /// Time of the last NeedUpdate or StartClock.
            /// </summary>
            internal DateTime LastUpdate;
            /// <summary>
            /// Milliseconds per data point; 0 above 1000 Hz.
            /// </summary>
            internal int Interval;
            internal bool HasProcessedDataPoints;
            internal bool HasProcessedHeader;
            internal bool Is3D;
            /// <summary>
            /// Milliseconds left over from the last NeedUpdate, always below Interval.
            /// </summary>
            internal double MsToProcess;
            internal int RetentionTimeOffset;
            /// <summary>
            /// Bytes read from the file but not yet returned.
            /// </summary>
            internal List<byte> DataToProcess;
            /// <summary>
            /// Points per spectrum for 3D channels, taken from the header record.
            /// </summary>
            internal int NumberOfDataPtsPerSpectra;
        }
    }
}
