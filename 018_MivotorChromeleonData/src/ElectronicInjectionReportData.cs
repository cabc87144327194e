using System;
using System.IO;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Electronic injection report specific part of data
    /// </summary>
    [CmDataContract]
    public class ElectronicInjectionReportData : ItemData
    {
        #region static definitions for storing the spreadsheet

        /// <summary>
        /// The tag is written first and checked first on read, so a stream that does not start with
        /// these eight bytes is rejected before any length is trusted.
        /// </summary>
        private const long SpreadsheetTag = 0x74726F70657265;
        /// <summary>
        /// Readers accept only this exact version; raising it makes every spreadsheet written under
        /// the old number unreadable.
        /// </summary>
        private const int SpreasheetVersion = 1;

        #endregion

        [CmDataMember(MemberName = "XmlData")]
        private string m_XmlData;

        /// <summary>
        /// Not marked as a data member; it travels through WriteTo and ReadFrom as a base64 string
        /// and through the binary writer instead.
        /// </summary>
        private byte[] m_CompressedSpreadsheet;
        [CmDataMember(MemberName = "RelativeInjectionId")] private int m_RelativeInjectionId;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item"></param>
        public ElectronicInjectionReportData(DataItem item) : base(item)
        {
        }


        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="data"></param>
        /// <param name="item"></param>
        internal ElectronicInjectionReportData(ElectronicInjectionReportData data, DataItem item)
            : base(data, item)
        {
            m_XmlData = data.m_XmlData;
            // The spreadsheet array is cloned so the copy and the source do not share one buffer;
            // a null source stays null.
            m_CompressedSpreadsheet = data.m_CompressedSpreadsheet?.Clone() as byte[];
            m_RelativeInjectionId = data.m_RelativeInjectionId;
        }

        /// <summary>
        /// The xml data
        /// </summary>
        internal string XmlData
        {
            get { return m_XmlData; }
            set { m_XmlData = value; }
        }


        /// <summary>
        /// Gets or sets the compressed spreadsheet image
        /// </summary>
        internal byte[] CompressedSpreadsheet
        {
            get { return m_CompressedSpreadsheet; }
            set { m_CompressedSpreadsheet = value; }
        }

        /// <summary>
        /// Relative Injection Id for selecting the injection inside the sequence or report
        /// </summary>
        internal int RelativeInjectionId
        {
            get { return m_RelativeInjectionId; }
            set { m_RelativeInjectionId = value; }
        }

        /// <inheritdoc />
        internal override ItemData Copy(DataItem newItem)
        {
            return new ElectronicInjectionReportData(this, newItem);
        }

        /// <inheritdoc />
        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);

            // The spreadsheet is written only when the target defines SerializeRawData; otherwise
            // it is left out entirely.
            if (target.Conditions.GetDefinedValue("SerializeRawData") != null && m_CompressedSpreadsheet != null)
            {
                // Base64 keeps the binary image intact inside a string field. A null spreadsheet
                // is left out, and reading it back yields null.
                var asString = Convert.ToBase64String(m_CompressedSpreadsheet);
                target.WriteString("CompressedSpreadsheet", asString);
            }
        }

        /// <inheritdoc />
        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);

            // The field is read as optional, so sources without it load and the spreadsheet is
            // reset to null.
            if (source.ReadString("CompressedSpreadsheet", out string value, false))
            {
                m_CompressedSpreadsheet = Convert.FromBase64String(value);
            }
            else
            {
                m_CompressedSpreadsheet = null;
            }
        }

        /// <summary>
        /// write the data for the Electronic injection report as binary
        /// </summary>
        /// <param name="writer"></param>
        internal void WriteBinaryDataTo(BinaryWriter writer)
        {
            // Layout: 8-byte tag, 4-byte version, 4-byte length, then that many bytes.
            // ReadBinaryDataFrom expects exactly this order.
            writer.Write(SpreadsheetTag);
            writer.Write(SpreasheetVersion);
            // A null spreadsheet throws here, so one must be set before writing binary data.
            writer.Write(m_CompressedSpreadsheet.Length);
            writer.Write(m_CompressedSpreadsheet);
        }

        /// <summary>
        /// read the data for the Electronic injection report as binary
        /// </summary>
        /// <param name="reader"></param>
        internal void ReadBinaryDataFrom(BinaryReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // ReSharper disable once UnusedVariable
            var stream = reader.BaseStream;

            long spreadsheetTag = reader.ReadInt64();
            if (spreadsheetTag != SpreadsheetTag)
            {
                throw new InvalidDataException(ErrorMessages.UnknownElectronicReportFormat);
            }

            int spreadsheetVersion = reader.ReadInt32();
            if (spreadsheetVersion != SpreasheetVersion)
            {
                throw new InvalidDataException(ErrorMessages.UnknownElectronicReportFormat);
            }

            int arrayLength = reader.ReadInt32();

            // ReadBytes returns fewer bytes than asked if the stream ends early, so a truncated
            // stream yields a short array without an error.
            m_CompressedSpreadsheet = reader.ReadBytes(arrayLength);
        }
    }
}
