/*
 * Holds an audit trail's header values (start time, instrument, highest severity) and its
 * messages, which live either as a compressed byte blob or as a decoded message list. The list is
 * built from the blob on first access to Messages or InnerMessageList. SetBlobAfterLoad installs a
 * loaded blob and sets the commit and write counters to -1, so the first decode sets them to the
 * message count. AppendToBlobAfterSerialization grows the blob with newly encoded bytes. The
 * messages can also be read and written as one serialized object or as chunked XML strings through
 * a binary stream; both read paths rebuild the list, empty the blob, reset the counters and
 * recompute start time and highest severity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;
using Mivotor.InstrumentServerInterfaces;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data
{
    #region AuditTrailData

    /// <summary>
    /// KnownTypes names GetKnownTypes, which lists AuditTrailMessage as the element type of the
    /// serialized message list.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class AuditTrailData : ItemData, IHashable
    {
        #region Data Members

        /// <summary>
        /// Serialized as "Instrument". The public constructor sets it to an empty string and the
        /// setter rejects null, so AddToHash can write it.
        /// </summary>
        [CmDataMember(MemberName = "Instrument")]
        private string m_Instrument;

        /// <summary>
        /// The public constructor truncates this to whole seconds; InitializeCachedProperties
        /// replaces it with the first message's time after a read.
        /// </summary>
        private DateTimeOffset m_StartDateTime;
        /// <summary>
        /// Largest AuditLevel among the messages. It starts at CmtInformation and is recomputed
        /// only by InitializeCachedProperties.
        /// </summary>
        private AuditLevel m_HighestSeverity;
        private const string MessagesSerializationId = "Messages";
        /// <summary>
        /// Wraps m_InnerMessageList. The two are set and cleared together, so a null list with a
        /// non-null blob means the blob has not been decoded yet.
        /// </summary>
        private AuditTrailMessageList m_Messages;
        private List<AuditTrailMessage> m_InnerMessageList;
        /// <summary>
        /// Compressed message bytes. Null means no messages are held. An empty array marks a new or
        /// freshly read trail whose messages exist only in the list.
        /// </summary>
        private byte[] m_Blob;
        /// <summary>
        /// Set to -1 by SetBlobAfterLoad until BlobToMessages replaces it with the decoded message
        /// count.
        /// </summary>
        private int m_FirstUncommittedMessage;
        /// <summary>
        /// Number of messages already encoded in m_Blob, which is also the index of the first
        /// message still to be encoded.
        /// </summary>
        private int m_FirstUnserializedMessage;
        private IDataSource m_RawFileDataSource;
        /// <summary>
        /// Cache built from Macro-category messages on first access to Macros; SetBlobAfterLoad and
        /// RemoveMessages clear it.
        /// </summary>
        private Dictionary<String, String> m_Macros;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves the blob and the list null, so Messages returns null until InitializeNew,
        /// SetBlobAfterLoad or a read fills them.
        /// </summary>
        public AuditTrailData(DataItem item)
            : base(item)
        {
            DateTimeOffset now = DateTimeOffset.Now;

            //The following code snippet may seem a little weird, but it's important that the StartDateTime
            //preserves the Ticks property after being stored in the database.
            //The reason for this is that this code is called fairly soon after the DateTime.Now value was
            //generated in the audit trail. If we don't clear up the Ticks, i.e. convert just the last
            //0000001-fraction of the second to zeros, the audit trail message will get a DateTime in the audit
            //trail that is earlier than the generation of the AuditTrailData, in the case that the computer clock
            //needs a couple Ticks extra to get from the DateTime.Now from the audit trail to here.

            long tickCount = now.Ticks;
            // With TicksPerSecond = 10,000,000, a tick count of 123,456,789 has remainder
            // 3,456,789 and becomes 120,000,000, exactly 12 seconds.
            tickCount -= tickCount % TimeSpan.TicksPerSecond;
            // Keeps the original UTC offset, so only the sub-second part changes.
            m_StartDateTime = new DateTimeOffset(tickCount, now.Offset);
            m_Instrument = string.Empty;
            m_HighestSeverity = AuditLevel.CmtInformation;
            // A file position of -1 means nothing has been written to a file yet.
            FirstWrittenFilePosition = -1;
            LastWrittenFilePosition = -1;
        }

        /// <summary>
        /// Deep-copies the blob and the message list, then resets the commit and write counters to
        /// 0 and the file positions to -1. This gives the copy its own write bookkeeping, separate
        /// from the source's.
        /// </summary>
        internal AuditTrailData(AuditTrailData data,
                                DataItem       item)
            : base(data,
                   item)
        {
            m_StartDateTime = data.m_StartDateTime;
            m_Instrument = data.m_Instrument;
            m_HighestSeverity = data.m_HighestSeverity;

            if (data.m_Blob != null)
            {
                // Gives the copy its own array. FirstUnserializedMessage is copied with it because
                // it counts the messages held in that blob.
                m_Blob = new byte[data.m_Blob.Length];
                Array.Copy(data.m_Blob,
                           m_Blob,
                           m_Blob.Length);

                FirstUnserializedMessage = data.FirstUnserializedMessage;
            }
            else
            {
                m_Blob = null;
                FirstUnserializedMessage = 0;
            }

            // Tests m_Messages but copies m_InnerMessageList; this is consistent because the two
            // are always set together.
            if (data.m_Messages == null)
            {
                m_InnerMessageList = null;
                m_Messages = null;
            }
            else
            {
                // A new list, so messages added to the copy do not appear in the source.
                m_InnerMessageList = new List<AuditTrailMessage>(data.m_InnerMessageList);
                m_Messages = new AuditTrailMessageList(m_InnerMessageList);
            }

            FirstUncommittedMessage = 0;
            FirstUnwrittenMessage = 0;
            FirstUnwrittenMessageReplication = 0;
            FirstWrittenFilePosition = -1;
            LastWrittenFilePosition = -1;
            StoredTypeVersion = data.StoredTypeVersion;
        }

        /// <summary>
        /// Copies only the header values and sets FileId. The blob and the list stay null, so
        /// Messages returns null on this copy until messages are loaded.
        /// </summary>
        internal AuditTrailData(AuditTrailData data,
                                DataItem       item,
                                String         fileId)
            : base(data,
                   item)
        {
            m_StartDateTime = data.m_StartDateTime;
            m_Instrument = data.m_Instrument;
            m_HighestSeverity = data.m_HighestSeverity;
            FileId = fileId;

            FirstUncommittedMessage = 0;
            FirstUnwrittenMessage = 0;
            FirstUnwrittenMessageReplication = 0;
            FirstWrittenFilePosition = -1;
            LastWrittenFilePosition = -1;
        }

        #endregion

        #region Public, Internal Propertes

        internal DateTimeOffset StartDateTime
        {
            get
            {
                return m_StartDateTime;
            }
            set
            {
                m_StartDateTime = value;
            }
        }

        internal String Instrument
        {
            get
            {
                return m_Instrument;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                m_Instrument = value;
            }
        }

        internal AuditLevel HighestSeverity
        {
            get
            {
                return m_HighestSeverity;
            }
            set
            {
                m_HighestSeverity = value;
            }
        }

        /// <summary>
        /// Decodes only when the list is missing and a blob exists; with both null it returns null.
        /// If decoding throws, the exception propagates and the fields stay null, so the next
        /// access tries again.
        /// </summary>
        internal AuditTrailMessageList Messages
        {
            get
            {
                if (m_Messages == null && m_Blob != null)
                {
                    BlobToMessages();
                }

                return m_Messages;
            }
        }

        /// <summary>
        /// Goes through the same lazy decode as Messages; one BlobToMessages call fills both.
        /// </summary>
        internal List<AuditTrailMessage> InnerMessageList
        {
            get
            {
                if (m_InnerMessageList == null && m_Blob != null)
                {
                    BlobToMessages();
                }

                return m_InnerMessageList;
            }
        }

        /// <summary>
        /// True once a list exists, whether from decoding, InitializeNew or one of the read
        /// methods.
        /// </summary>
        internal bool IsDeserialized
        {
            get
            {
                return m_InnerMessageList != null;
            }
        }

        /// <summary>
        /// Replaces the content with a blob loaded from storage and drops the list and the macros,
        /// so the next access decodes the new bytes.
        /// </summary>
        internal void SetBlobAfterLoad(byte[] blob)
        {
            if (blob == null)
            {
                throw new ArgumentNullException("blob");
            }

            m_Blob = blob;
            m_Messages = null;
            m_Macros = null;
            m_InnerMessageList = null;

            // -1 marks these counters as unknown; BlobToMessages sets them to the decoded count.
            FirstUncommittedMessage = -1;
            FirstUnwrittenMessage = -1;
            FirstUnwrittenMessageReplication = -1;

            // Drop the invalid entries at the end of the blob from m_blob
            Exception wrongParametersException;
            // Counts the readable messages from offset 0. That count becomes the number of
            // messages held in the blob, and any parse problem is reported through the out
            // parameter.
            FirstUnserializedMessage = AuditTrailCompression.CountMessages(blob,
                                                        0,
                                                        out wrongParametersException);

            if (wrongParametersException != null)
            {
                if (wrongParametersException is InvalidRawDataException)
                {
                    InvalidRawDataException invalidDataException = wrongParametersException as InvalidRawDataException;

                    // Only ModifiedStorageData trims the blob to its readable prefix. For example,
                    // a 500-byte blob with invalid data starting at 420 becomes 420 bytes. Other
                    // exceptions leave the whole blob in place.
                    if (invalidDataException.Detail == InvalidRawDataDetail.ModifiedStorageData)
                    {
                        m_Blob = new byte[invalidDataException.InvalidDataStartPosition];
                        Array.Copy(blob,
                                   m_Blob,
                                   invalidDataException.InvalidDataStartPosition);
                    } // else nothing, we won't do anything in the other cases
                }
            }
        }

        internal void AppendToBlobAfterSerialization(byte[] blob,
                                                     int firstUnSerializedMessage)
        {

            // With no current bytes, the new blob is taken as is, even if it is null. Otherwise
            // non-empty bytes are appended: 100 existing bytes plus 40 new ones give 140 bytes,
            // with the new bytes starting at offset 100.
            if (m_Blob == null ||
                m_Blob.Length == 0)
            {
                m_Blob = blob;
            }
            else if (blob != null &&
                     blob.Length != 0)
            {
                byte[] newBlob = new byte[m_Blob.Length + blob.Length];
                Array.Copy(m_Blob,
                           newBlob,
                           m_Blob.Length);
                Array.Copy(blob,
                           0,
                           newBlob,
                           m_Blob.Length,
                           blob.Length);
                m_Blob = newBlob;
            }

            // Recorded even when no bytes were appended.
            FirstUnserializedMessage = firstUnSerializedMessage;
        }

        /// <summary>
        /// Returns the live array, not a copy.
        /// </summary>
        internal byte[] MessageBlob => m_Blob;

        internal int FirstUncommittedMessage
        {
            get
            {
                return m_FirstUncommittedMessage;
            }
            set
            {
                m_FirstUncommittedMessage = value;
            }
        }

        internal int FirstUnwrittenMessage { get; set; }

        internal int FirstUnwrittenMessageReplication { get; set; }

        internal int FirstUnwrittenBlobPosition { get; set; }

        internal int FirstUnwrittenBlobPositionReplication { get; set; }

        internal long FirstWrittenFilePosition { get; set; }

        internal long LastWrittenFilePosition { get; set; }

        internal int FirstUnserializedMessage
        {
            get
            {
                return m_FirstUnserializedMessage;
            }
            set
            {
                m_FirstUnserializedMessage = value;
            }
        }

        internal IDataSource RawFileDataSource
        {
            get
            {
                return m_RawFileDataSource;
            }
            set
            {
                m_RawFileDataSource = value;
            }
        }

        /// <summary>
        /// Built on first access. If Messages is null the cache stays null, and each later access
        /// tries again.
        /// </summary>
        internal IDictionary<String, String> Macros
        {
            get
            {
                if (m_Macros == null)
                {
                    ExtractMacrosFromMessages();
                }

                return m_Macros;
            }
        }

        internal String FileId { get; set; }

        internal Byte[] RawFileHash { get; set; }


        #endregion

        #region Public, Internal Methods

        /// <summary>
        /// Starts an empty trail: an empty list, an empty blob and every counter at 0, ready to
        /// take new messages.
        /// </summary>
        internal void InitializeNew()
        {
            m_InnerMessageList = new List<AuditTrailMessage>();
            m_Messages = new AuditTrailMessageList(m_InnerMessageList);
            m_Blob = new byte[0];

            FirstUncommittedMessage = 0;
            FirstUnwrittenMessage = 0;
            FirstUnwrittenMessageReplication = 0;
            FirstUnserializedMessage = 0;
        }

        /// <summary>
        /// Drops all message state back to null, so Messages returns null. Unlike SetBlobAfterLoad,
        /// the counters become 0 rather than -1.
        /// </summary>
        internal void RemoveMessages()
        {
            m_InnerMessageList = null;
            m_Messages = null;
            m_Macros = null;
            m_Blob = null;

            FirstUncommittedMessage = 0;
            FirstUnwrittenMessage = 0;
            FirstUnwrittenMessageReplication = 0;
            FirstUnserializedMessage = 0;
        }

        #endregion

        /// <summary>
        /// Uses the copy constructor, which deep-copies the blob and the list.
        /// </summary>
        internal override ItemData Copy(DataItem newItem)
        {
            return new AuditTrailData(this,
                                      newItem);
        }

        #region Private Methods

        /// <summary>
        /// An empty list keeps the current start time; otherwise the first message's time is used.
        /// The highest severity is the largest AuditLevel value found, with CmtInformation as the
        /// floor.
        /// </summary>
        void InitializeCachedProperties()
        {
            m_HighestSeverity = AuditLevel.CmtInformation;

            if (InnerMessageList.Count > 0)
            {
                m_StartDateTime = InnerMessageList[0].Time;
            }

            foreach (AuditTrailMessage message in InnerMessageList)
            {
                if (message.Level > m_HighestSeverity)
                {
                    m_HighestSeverity = message.Level;
                }
            }
        }

        private void BlobToMessages()
        {
            // Created before decoding because UncompressAndDeserialize fills a supplied list.
            m_InnerMessageList = new List<AuditTrailMessage>();
            
            try
            {
                AuditTrailCompression.UncompressAndDeserialize(m_Blob,
                                                            m_InnerMessageList);
                CheckMessagesTypeVersion(m_InnerMessageList);

                m_Messages = new AuditTrailMessageList(m_InnerMessageList);

                // -1 here comes from SetBlobAfterLoad. Every decoded message then counts as
                // committed and written; for example, 25 decoded messages set all three counters
                // to 25. FirstUnserializedMessage is left as CountMessages set it.
                if (FirstUncommittedMessage == -1)
                {
                    FirstUncommittedMessage = m_Messages.Count;
                    FirstUnwrittenMessage = m_Messages.Count;
                    FirstUnwrittenMessageReplication = m_Messages.Count;
                }
            }
            catch
            {
                // Clears both fields so IsDeserialized is false and the next access decodes again.
                m_InnerMessageList = null;
                m_Messages = null;

                throw;
            }
        }

        internal void CheckMessageTypeVersion(AuditTrailMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            CheckMessageTypeVersionImpl(message);
        }

        internal void CheckMessagesTypeVersion(IEnumerable<AuditTrailMessage> messages)
        {
            foreach (AuditTrailMessage message in messages)
            {
                CheckMessageTypeVersionImpl(message);
            }
        }

        /// <summary>
        /// Picks the version a message needs. A defined PropertyType is tested first; otherwise a
        /// non-empty Id or TriggerName selects the next version; otherwise the base version
        /// applies. StoredTypeVersion is only ever raised here, never lowered.
        /// </summary>
        private void CheckMessageTypeVersionImpl(AuditTrailMessage message)
        {
            Version currentVersion = AuditTrail.TypeVersionWithNoSpecialValues;

            if (message.PropertyType != PropertyDataType.Undefined)
            {
                currentVersion = AuditTrail.TypeVersionWithPropertyType;
            }
            else if (!string.IsNullOrEmpty(message.Id) ||
                     !string.IsNullOrEmpty(message.TriggerName))
            {
                currentVersion = AuditTrail.TypeVersionWithIdAndTrigger;
            }

            if (currentVersion > StoredTypeVersion)
            {
                StoredTypeVersion = currentVersion;
            }
        }

        private void ExtractMacrosFromMessages()
        {
            AuditTrailMessageList messageList = Messages;

            if (messageList == null)
                return;

            // Skipped when there are no messages, so Macros stays null in that case.
            m_Macros = new Dictionary<string, string>();

            foreach (AuditTrailMessage message in messageList)
            {
                if (message.Category == AuditTrailMessageCategory.Macro &&
                    !String.IsNullOrEmpty(message.PropertyName))
                {
                    // A later message with the same PropertyName overwrites an earlier one, so the
                    // last value wins. Messages with no name are skipped.
                    m_Macros[message.PropertyName] = message.PropertyValue;
                }
            }
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            return new Type[] { typeof(AuditTrailMessage) };
        }

        internal void WriteMessagesTo(ICmSerializationTarget target)
        {
            // Reading InnerMessageList decodes the blob first if needed.
            target.WriteObject(MessagesSerializationId, InnerMessageList);
        }

        internal void ReadMessagesFrom(ICmSerializationSource source)
        {
            // A missing entry yields null, which becomes an empty list.
            m_InnerMessageList = source.ReadKnownObject<List<AuditTrailMessage>>(MessagesSerializationId, false);
            if (m_InnerMessageList == null)
            {
                m_InnerMessageList = new List<AuditTrailMessage>();
            }

            CheckMessagesTypeVersion(m_InnerMessageList);

            m_Messages = new AuditTrailMessageList(m_InnerMessageList);
            // An empty blob with FirstUnserializedMessage at 0 means none of the read messages are
            // encoded in the blob yet.
            m_Blob = new byte[0];

            FirstUncommittedMessage = 0;
            FirstUnwrittenMessage = 0;
            FirstUnwrittenMessageReplication = 0;
            FirstUnserializedMessage = 0;

            InitializeCachedProperties();
        }

        //write the messages in chunks, each chunk as a separate XML string.
        internal void WriteBinaryDataTo(System.IO.BinaryWriter writer)
        {

            // Splits the list into chunks, each written as a length-prefixed string. For example,
            // 25,000 messages give ((24,999) / 10,000) + 1 = 3 sections: 0–9,999, 10,000–19,999
            // and 20,000–24,999.
            const int maxMessageChunk = 10000;
            if (InnerMessageList.Count <= maxMessageChunk)
            {
                CmDataWriter auditTrailWriter = new CmDataWriter();
                auditTrailWriter.Target.WriteObject(MessagesSerializationId, InnerMessageList);
                String messageXml = auditTrailWriter.XmlDocument.OuterXml;
                writer.Write(messageXml);
            }
            else
            {
                int sectionCount = ((InnerMessageList.Count - 1) / maxMessageChunk) + 1;

                for (int sectionIndex = 0; sectionIndex < sectionCount; sectionIndex++)
                {
                    int startIndex = sectionIndex * maxMessageChunk;
                    int endIndex = Math.Min(startIndex + maxMessageChunk, InnerMessageList.Count);

                    List<AuditTrailMessage> subMessages = InnerMessageList.GetRange(startIndex, endIndex - startIndex);

                    CmDataWriter auditTrailWriter = new CmDataWriter();
                    auditTrailWriter.Target.WriteObject(MessagesSerializationId, subMessages);
                    String messageXml = auditTrailWriter.XmlDocument.OuterXml;
                    writer.Write(messageXml);
                }
            }
        }

        // Read the messages from an input stream
        internal void ReadBinaryDataFrom(System.IO.BinaryReader reader)
        {
            long length, currentPosition;
            bool isZipStream = false;
            m_InnerMessageList = new List<AuditTrailMessage>();

            // DeflateStream does not support Length or Position. The loop is therefore bounded by
            // Int64.MaxValue, and reading stops only when EndOfStreamException is thrown.
            if (reader.BaseStream is System.IO.Compression.DeflateStream)
            {
                isZipStream = true;
                length = Int64.MaxValue;
                currentPosition = 0;
            }
            else
            {
                length = reader.BaseStream.Length;
                // For a seekable stream, reading stops when the position reaches the stream
                // length.
                currentPosition = reader.BaseStream.Position;
            }

            try
            {
                while (currentPosition < length)
                {
                    string auditTrailMessageXml = reader.ReadString();
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    // With no resolver, no external resources are fetched while the XML loads.
                    doc.XmlResolver = null;
                    doc.LoadXml(auditTrailMessageXml);

                    CmDataReader auditTrailReader =
                        new CmDataReader(doc, new Type[] { typeof(AuditTrailMessage) });

                    List<AuditTrailMessage> subMessageList =
                        auditTrailReader.Source.ReadKnownObject<List<AuditTrailMessage>>(MessagesSerializationId, true);

                    // Chunks are appended in the order they were written, which rebuilds the list
                    // that WriteBinaryDataTo split.
                    m_InnerMessageList.AddRange(subMessageList);

                    if (!isZipStream)
                    {
                        currentPosition = reader.BaseStream.Position;
                    }
                }
            }
            catch (System.IO.EndOfStreamException)
            {
                // We expect this general exception at the end of the loop so don't handle it, unless
                // this is a Compressed stream. In that case, assume that we've reached the EOF for
                // the data packet we're interested in and continue processing.
                if (!isZipStream)
                {
                    // On a seekable stream the loop should end at the stream length, so running
                    // out of data is rethrown here.
                    throw;
                }
            }
   
            CheckMessagesTypeVersion(m_InnerMessageList);
            m_Messages = new AuditTrailMessageList(m_InnerMessageList);
            m_Blob = new byte[0];

            FirstUncommittedMessage = 0;
            FirstUnwrittenMessage = 0;
            FirstUnwrittenMessageReplication = 0;
            FirstUnserializedMessage = 0;

            InitializeCachedProperties();
        }

        #endregion Private Methods

        #region IHashable Members

        /// <summary>
        /// Hashes only the header values, not the messages.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            writer.WriteDateTimeOffset(StartDateTime);
            writer.WriteString(Instrument);
            writer.WriteEnum(HighestSeverity);
        }

        #endregion

    }

    #endregion AuditTrailData

}
