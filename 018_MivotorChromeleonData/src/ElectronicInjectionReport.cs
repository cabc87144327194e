using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// An ElectronicInjectionReport is a <see cref="DataItem">DataItem</see> that is replacement for a chromatogram.
    /// It contains the xml data and a compressed spreadsheet.
    /// </summary>
    /// <remarks> </remarks>
    [CmDataContractAttribute]
    public class ElectronicInjectionReport : DataItem<ElectronicInjectionReportData>, IElectronicInjectionReport
    {
        /// <summary>
        /// This is the data category in which the compressed spreadsheet
        /// which was created from the binary filetype is stored.
        /// </summary>
        public const string CompressedSpreadsheetCategory = "CompressedSpreadsheet";

        /// <summary>
        /// Constructor for creating a new item in memory only
        /// </summary>
        /// <param name="xmlData">The xml data</param>
        /// <param name="compressedSpreadsheet">Compressed spreadsheet as bytes</param>
        /// <param name="relativeInjectionId">The relative id of the injection</param>
        /// <param name="parent">The parent data item</param>
        /// <remarks> </remarks>
        public ElectronicInjectionReport(
            string xmlData,
            byte[] compressedSpreadsheet,
            int relativeInjectionId, IParentItem parent)
            : this(xmlData, compressedSpreadsheet, relativeInjectionId)
        {
            // The index -1 is passed through to MoveToInternal together with the parent, as a
            // child relation.
            MoveToInternal(-1, parent, ParentChildRelationType.Child);
        }

        /// <summary>
        /// Constructor for creating a new item in memory only without any parent
        /// </summary>
        /// <param name="xmlData">The xml data</param>
        /// <param name="compressedSpreadsheet">Compressed spreadsheet as bytes</param>
        /// <param name="relativeInjectionId">The relative id of the injection</param>
        /// <remarks> </remarks>
        public ElectronicInjectionReport(
            string xmlData,
            byte[] compressedSpreadsheet,
            int relativeInjectionId)
        : base(relativeInjectionId.ToString(CultureInfo.InvariantCulture))
        {
            // XML must be non-empty, while the spreadsheet may be empty but not null; the
            // deserialization constructor uses this with " " and an empty array.
            if (String.IsNullOrEmpty(xmlData))
            {
                throw new Exceptions.StringArgumentNullOrEmptyException("xmlData");
            }

            if (compressedSpreadsheet == null)
            {
                throw new ArgumentNullException("compressedSpreadsheet");
            }

            // CreateData must run before the Data fields are assigned.
            CreateData();
            Data.XmlData = xmlData;
            Data.CompressedSpreadsheet = compressedSpreadsheet;
            Data.RelativeInjectionId = relativeInjectionId;
        }

        /// <summary>
        /// Copy constructor, creates a report
        /// </summary>
        /// <param name="report">the existing report</param>
        /// <param name="name">The name of the new item</param>
        /// <param name="parent">The parent data item</param>
        /// <remarks> </remarks>
        public ElectronicInjectionReport(IElectronicInjectionReport report,
                                 String name,
                                 IParentItem parent)
        : base(report, name)
        {
            using (new PerformanceTimer("ElectronicInjectionReport.Copy", report.ToString(), PerformanceLog))
            {
                // CloneData and the move run inside the update-flag scope, which takes the report
                // as well as this item.
                using (new UpdateFlagCopyScope(this, report))
                {
                    CloneData(report);
                    MoveToInternal(-1, parent, ParentChildRelationType.Child);
                }
            }
        }

        /// <summary>
        /// Copy constructor, creates a report
        /// </summary>
        /// <param name="report">the existing report</param>
        /// <param name="id">The id of the new item</param>
        /// <param name="name">The name of the new item</param>
        /// <param name="parent">The parent data item</param>
        /// <param name="versionInfo">Suggested version info for the new item</param>
        /// <remarks> </remarks>
        internal ElectronicInjectionReport(IElectronicInjectionReport report,
                                 Guid id,
                                 string name,
                                 IParentItem parent,
                                 IDataItemVersionInfo versionInfo)
            : base(report, id, name, versionInfo)
        {
            using (new PerformanceTimer("ElectronicInjectionReport.Copy", report.ToString(), PerformanceLog))
            {
                using (new UpdateFlagCopyScope(this, report))
                {
                    CloneData(report);
                    MoveToInternal(-1, parent, ParentChildRelationType.Child);
                }
            }
        }

        /// <summary>
        /// Create a new item as copy of a different version
        /// </summary>
        internal ElectronicInjectionReport(IElectronicInjectionReport report, long versionTransactionNumber, IParentItem parent)
            : base(report, versionTransactionNumber)
        {
            using (new PerformanceTimer("ElectronicInjectionReport.Copy", report.ToString(), PerformanceLog))
            {
                // This version copy uses no UpdateFlagCopyScope, unlike the two copy constructors
                // above.
                CloneData(report);
                MoveToInternal(-1, parent, ParentChildRelationType.Child);
            }
        }

        /// <summary>
        /// Constructor for attaching item to cache
        /// </summary>
        /// <param name="cache">item cache</param>
        /// <param name="id">unique ID</param>
        /// <param name="copiedId">copied ID</param>
        /// <param name="versionTransactionNumber">version number</param>
        /// <param name="name">item name</param>
        /// <param name="parent">parent item</param>
        /// <param name="relativeId">relative ID</param>
        /// <param name="relationType">relation type</param>
        /// <remarks> </remarks>
        internal ElectronicInjectionReport(ItemCache cache,
                                 Guid id,
                                 Guid copiedId,
                                 long versionTransactionNumber,
                                 string name,
                                 IParentItem parent,
                                 int relativeId,
                                 ParentChildRelationType relationType)
            : base(
                cache,
                id,
                copiedId,
                versionTransactionNumber,
                name,
                parent,
                relativeId,
                relationType)
        {
        }

        /// <summary>
        /// Constructor used for de-serializing an item - only for usage in the CM framework
        /// </summary>
        /// <remarks> </remarks>
        // ReSharper disable once UnusedMember.Local
        private ElectronicInjectionReport()
            : this(" ", new byte[0], 0)
        {
        }

        /// <summary>
        /// The file extension
        /// </summary>
        /// <remarks> </remarks>
        public override string Extension => "einjreport";

        /// <summary>
        /// The xml data that is the report
        /// </summary>
        /// <value>This data cannot be changed - it is read-only</value>
        /// <remarks> </remarks>
        public string XmlData => Data.XmlData;

        /// <summary>
        /// The compressed spreadsheet data of the report
        /// </summary>
        /// <value></value>
        /// <remarks>If not yet present, the data is loaded on demand.</remarks>
        /// <remarks> This data cannot be changed - it is read-only</remarks>
        public byte[] CompressedSpreadsheet
        {
            get
            {
                // data is not duplicated: if data is null, load it from disk
                if (Data.CompressedSpreadsheet == null)
                {
                    try
                    {
                        // Without a connection adapter nothing is loaded and the getter returns
                        // null.
                        if (ConnectionAdapter != null)
                        {
                            LoadData(CompressedSpreadsheetCategory);
                        }
                    }
                    catch (NotSupportedException e)
                    {
                        Log.Error(e.Message, e);
                        // The error is logged and then rethrown; other exception types pass
                        // through without logging.
                        throw;
                    }
                }
                return Data.CompressedSpreadsheet;
            }
        }

        /// <summary>
        /// The relative injection id
        /// </summary>
        /// <value></value>
        /// <remarks>This the id of the injection that the electronic report refers to</remarks>
        public int RelativeInjectionId => Data.RelativeInjectionId;

        /// <summary>
        /// The minimum type version
        /// </summary>
        /// <value>This always returns <see cref="SchemaVersions.VersionWithElectronicReport"/>.</value>
        /// <remarks> </remarks>
        public override Version MinimumTypeVersion => SchemaVersions.VersionWithElectronicReport;

        internal override void AssureAllVersionedDataLoaded()
        {
            base.AssureAllVersionedDataLoaded();
            // Force load of CompressedSpreadsheet data, which otherwise might not be loaded during copy:
            byte[] unused = CompressedSpreadsheet;
        }

        #region private members

        /// <summary>
        /// Factory method to create the item's data: overridden to create a
        /// <see cref="ElectronicInjectionReportData">ElectronicInjectionReportData</see> instance.
        /// </summary>
        /// <returns>the item's new data</returns>
        /// <remarks> </remarks>
        protected override ElectronicInjectionReportData NewData()
        {
            return new ElectronicInjectionReportData(this);
        }

        internal override bool CanAbortCopyOperation => false;

        internal override DataItem CopyItemNoVersions(IParentItem parent, String name, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, CopyAborted copyAborted)
        {
            return new ElectronicInjectionReport(this, name, parent);
        }

        protected override IDataItem CopyVersion(Guid id, IParentItem parent, String name, IDataItemVersionInfo versionInfo)
        {
            return new ElectronicInjectionReport(this, id, name, parent, versionInfo);
        }

        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            return new ElectronicInjectionReport(this, versionTransactionNumber, parent);
        }

        internal override void WriteDataToHashStream(IHashWriter writer)
        {
            // The hash covers the XML, the spreadsheet bytes and the injection id, in that order;
            // changing this order changes every hash.
            base.WriteDataToHashStream(writer);
            writer.WriteString(XmlData);
            // This reads the property, so hashing can load the spreadsheet from storage.
            writer.WriteBytes(CompressedSpreadsheet);
            writer.WriteInt(RelativeInjectionId);
        }

        #endregion private members

        /// <summary>
        /// Write just the data (only the data overwritting the one in the inherited class)
        /// </summary>
        /// <param name="writer">BinaryWriter</param>
        /// <remarks> </remarks>
        public void WriteBinaryDataTo(BinaryWriter writer)
        {
            Data.WriteBinaryDataTo(writer);
        }

        /// <summary>
        /// Read just the data (only the data overwritting the one in the inherited class)
        /// </summary>
        /// <param name="reader">BinaryReader</param>
        /// <remarks> </remarks>
        public void ReadBinaryDataFrom(
            BinaryReader reader)
        {
            Data.ReadBinaryDataFrom(reader);
        }

        /// <summary>
        /// Compresses an array of bytes
        /// </summary>
        /// <param name="uncompressedBlob">the uncompressed array of bytes</param>
        /// <returns>The compressed array of bytes</returns>
        /// <remarks> </remarks>
        public static byte[] CompressBlob(byte[] uncompressedBlob)
        {
            MemoryStream stream = new MemoryStream();
            // The GZip stream must be disposed before ToArray, because disposing writes the
            // remaining compressed bytes and the trailer.
            using (GZipStream compStream = new GZipStream(stream, CompressionMode.Compress))
            {
                // A null input throws NullReferenceException when Length is read.
                compStream.Write(uncompressedBlob, 0, uncompressedBlob.Length);
            }
            byte[] blob = stream.ToArray();
            stream.Close();
            return blob;
        }

        /// <summary>
        /// Uncompress an array of bytes
        /// </summary>
        /// <param name="compressedBlob">An array of compressed bytes</param>
        /// <param name="sizeOfUncompressedBlob">length of the uncompressed blob</param>
        /// <returns>The uncompressed array of bytes</returns>
        /// <remarks> </remarks>
        public static byte[] UncompressBlob(byte[] compressedBlob, int sizeOfUncompressedBlob)
        {
            MemoryStream memStream = new MemoryStream(compressedBlob);
            // The result always has exactly the given length; if the stream holds less data, the
            // remaining bytes stay zero, and any extra data is ignored.
            byte[] buffer = new byte[sizeOfUncompressedBlob];
            using (GZipStream compStream = new GZipStream(memStream, CompressionMode.Decompress))
            {
                int offset = 0;
                int read;
                // Read may return fewer bytes than asked, so the loop continues until the buffer
                // is full or the stream ends with a read of 0.
                while (offset < sizeOfUncompressedBlob
                       && (read = compStream.Read(buffer, offset, sizeOfUncompressedBlob - offset)) > 0)
                {
                    offset += read;
                }
            }
            memStream.Close();
            return buffer;
        }
    }
}
