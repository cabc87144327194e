using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;
using log4net;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
	/// <summary>
	///  Encapsulation of raw file
	/// </summary>
	[CmDataContract]
	[DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
	public class FileIdentification
	{
        #region Sub Types
        /// <summary>
        /// Derived from the file-name extension, not transmitted under the custom contract.
        /// UnknownEnumValue marks both an unmatched extension and a type not yet computed.
        /// </summary>
        public enum FileType
        {
            RawFile,
            SpectraField,
            UnknownEnumValue,
            // Names the item mappers use: signal files, spectra, and types known by TypeEx only.
            Uncompressed = RawFile,
            DAD = RawFile,
            Spectrum = SpectraField,
            Unknown = UnknownEnumValue,
            Undefined = UnknownEnumValue,
            Unspecified = UnknownEnumValue,
        }

        /// <summary>
        /// A list of file types that is extended beyond what <see cref="FileType"/> does.
        /// </summary>
        public enum FileTypeEx
        {
            /// <summary>
            /// A raw file with signals from the acquisition
            /// </summary>
            Signal,

            /// <summary>
            /// An uncompressed audit trail file
            /// </summary>
            UncompressedAuditTrail,

            /// <summary>
            /// A compressed audit trail file
            /// </summary>
            CompressedAuditTrail,

            /// <summary>
            /// <see cref="FileType.SpectraField"/> 
            /// </summary>
            SpectraField,

            /// <summary>
            /// The server should handle all files internally
            /// </summary>
            Irrelevant,

            /// <summary>
            /// Files are kept in the nativename of the vendor (.rfd or .wiff etc.)            
            /// </summary>
            XRaw,

            /// <summary>
            /// An audit trail file of an older data vault, compressed or not: its format is read
            /// from its header.
            /// </summary>
            AudittrailLegacy,

            /// <summary>
            /// The file of a custom raw item, stored as the client gave it.
            /// </summary>
            CustomRawItem,
            /// <summary>
            /// Default fallback for the serialization adapter when it meets a value it does not
            /// know.
            /// </summary>
            UnknownEnumValue,
            // Names the item mappers use for the same kinds.
            Chromeleon = Signal,
            DAD = Signal,
            Dx32 = Signal,
            Audittrail = CompressedAuditTrail,
            AudittrailUncompressed = UncompressedAuditTrail,
            MSSource = XRaw
        }
        #endregion
		#region Class Members

        /// <summary>
        /// The datasource of the raw file.
        /// </summary>
        [CmDataMember(MemberName = "Datasource")]
        private String m_Datasource;


		/// <summary>
		/// The identifier of the raw file.
		/// </summary>
        [CmDataMember(MemberName = "FileId")]
		private String m_FileId;

        /// <summary>
        /// The Hash of the file data, if any stored as a hex string.
        /// </summary>
        [CmDataMember(MemberName = "RawFileHash")]
        private String m_RawFileHash;

        /// <summary>
        /// Signifies that the HASH should be calculated
        /// </summary>
        [CmDataMember(MemberName = "GetRawFileHash")]
	    private Boolean m_GetRawFileHash = false;

	    /// <summary>
	    /// Has no CmDataMember, so after custom deserialization it stays at UnknownEnumValue and
	    /// the Type getter recomputes it from FileId.
	    /// </summary>
	    private FileType m_Type = FileType.UnknownEnumValue;

        /// <summary>
        /// The extended file type of the raw file.
        /// </summary>
        [CmDataMember(MemberName = "TypeEx")]
        private EnumSerializationAdapter<FileTypeEx> m_TypeEx = new EnumSerializationAdapter<FileTypeEx>();

		#endregion

		#region class constructors

        /// <summary>
        /// A standard constructor for serializing
        /// </summary>
        private FileIdentification()
        {
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Mivotor.Chromeleon.Data.Common.RawFileService.FileIdentification"/> class.
		/// </summary>
        public FileIdentification(String datasource, String fileId, Byte[] rawFileHash, FileTypeEx typeEx)
        {
            // Assigns the fields directly, bypassing the null-checking setters, so a null
            // datasource or fileId is accepted here.
            m_Datasource = datasource;
            m_FileId = fileId;
            // Goes through the setter so the bytes are stored as an upper-case hex string, e.g.
            // {0x0A, 0xFF} becomes "0AFF".
            RawFileHash = rawFileHash;
            m_TypeEx.Value = typeEx;
            // Has to run after m_FileId is set; a null fileId makes this throw
            // NullReferenceException.
            UpdateFileType();
	    }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Mivotor.Chromeleon.Data.Common.RawFileService.FileIdentification"/> class.
        /// </summary>
        public FileIdentification(String datasource, String fileId, FileTypeEx typeEx)
        {
            m_Datasource = datasource;
            m_FileId = fileId;
            m_TypeEx.Value = typeEx;
            UpdateFileType();
        }

	    #endregion

        #region Properties
        /// <summary>
        /// Gets the datasource of the raw file.
        /// </summary>
        [DataMember]
        public String Datasource
        {
            get { return m_Datasource; }

            private set
            {
                // The setter is private and none of the code here calls it; only deserialization
                // through the DataContract property does, and a null value is rejected there.
                if (value == null)
                    throw new ArgumentNullException("value");

                m_Datasource = value;
            }
        }

        /// <summary>
        /// Gets the identifier of the raw file.
        /// </summary>
        [DataMember]
        public String FileId
        {
            get { return m_FileId; }

            private set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                m_FileId = value;
            }
        }

        /// <summary>
        /// Gets the hash of the data within the file
        /// </summary>
        [DataMember]
        public Byte[] RawFileHash
        {
            get
            {
                // Null and empty both read back as null; the hash is decoded from hex on every
                // access, so callers get a fresh array each time.
                if (!String.IsNullOrEmpty(m_RawFileHash))
                {
                    // Reads two hex characters per byte, e.g. "0AFF" gives {10, 255}. An odd
                    // trailing character is dropped, and a non-hex pair throws FormatException.
                    return Enumerable.Range(0, m_RawFileHash.Length / 2).Select(x => Convert.ToByte(m_RawFileHash.Substring(x * 2, 2), 16)).ToArray();

                }
                return null;
            }
            internal set
            {
                // BitConverter gives "0A-FF"; removing the dashes leaves the compact form the
                // getter expects. An empty array stores an empty string, which reads back as null.
                m_RawFileHash = value == null ? null : BitConverter.ToString(value).Replace("-", "");
            }
        }

        /// <summary>
        /// Flag for whether we should calcualte the raw file hash
        /// </summary>
        [DataMember]
        public Boolean GetRawFileHash
        {
            get { return m_GetRawFileHash; }
            internal set { m_GetRawFileHash = value; }
        }

        /// <summary>
        /// Gets the type of the raw file.
        /// </summary>
        [DataMember]
        public FileType Type
        {
            get
            {
                // Lazily fixes up instances whose m_Type was never set, such as after custom
                // deserialization; a FileId with no known extension is recomputed on every read.
                if (m_Type == FileType.UnknownEnumValue)
                    UpdateFileType();

                return m_Type;
            }

            private set
            {
                m_Type = value;
            }
        }

        /// <summary>
        /// Gets the extended type of the raw file.
        /// </summary>
        [DataMember(Order = 2)]
        public FileTypeEx TypeEx
        {
            get
            {
                // The field initializer does not run when a serializer creates the object without
                // a constructor, so the adapter is created on demand.
                if (m_TypeEx == null)
                    m_TypeEx = new EnumSerializationAdapter<FileTypeEx>();

                return m_TypeEx.Value;
            }

            set
            {
                if (m_TypeEx == null)
                    m_TypeEx = new EnumSerializationAdapter<FileTypeEx>();

                m_TypeEx.Value = value;
            }
        }

        #endregion

        #region overrides of Object

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param><filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var other = obj as FileIdentification;

            if (other == null)
                return false;

            // Identity is FileId plus Datasource, compared case-insensitively. Type, TypeEx and
            // the hash do not count, so the same file with different hashes compares equal.
            return (string.Compare(FileId, other.FileId, true, CultureInfo.InvariantCulture) == 0)
                && (0 == string.Compare(Datasource, other.Datasource, true, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode()
        {
            // Upper-casing keeps the hash in line with the case-insensitive Equals. A null FileId
            // or Datasource concatenates as empty, so there is no throw here, unlike
            // UpdateFileType.
            return (FileId + "\\" + Datasource).ToUpperInvariant().GetHashCode();
        }

        /// <summary>
        ///  A stringified getter for the file ID.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            // ReSharper disable once IsStringUtils
            return string.Format("{0}\\\\{1}", Datasource, FileId);
        }

        /// <summary>
        /// Get file type by looking at extension.
        /// </summary>
        private void UpdateFileType()
        {
            // Only the text after the last dot counts, e.g. "a.b.raw" gives "RAW"; with no dot the
            // type is unknown.
            int extensionStart = m_FileId.LastIndexOf('.');
            if (0 > extensionStart)
            {
                m_Type = FileType.UnknownEnumValue;
                return;
            }
            // Upper-casing is redundant for the comparison, since SameExtension already ignores
            // case. A trailing dot gives an empty extension, which maps to unknown.
            var extension = m_FileId.Substring(extensionStart + 1).ToUpperInvariant();
            m_Type = (TypeOfExtension(extension));
        }
        #endregion

        #region Extension to file type mapping
        // Might be overkill, but I want to keep the stuff about extension abstracted away.

        /// <summary>
        /// Get recommended extension for a given file type.
        /// </summary>
        /// <param name="type">The type to get the extension of</param>
        /// <returns>The extension recommended for the given file type</returns>
        public static String ExtensionOfType(FileType type)
        {
            // These extensions are the only source of the mapping; TypeOfExtension compares
            // against them, so changing one changes how existing file ids are classified.
            switch (type)
            {
                
                case FileType.RawFile:
                    return "raw";
                case FileType.SpectraField:
                    return "sfd";
            }
            // UnknownEnumValue has no extension. Its empty string matches an empty extension in
            // TypeOfExtension only after both known types have failed, so the result is still
            // unknown.
            return String.Empty;
        }

        /// <summary>
        /// General function for string comparison
        /// </summary>
        /// <param name="ext1">First extension</param>
        /// <param name="ext2">Second extension</param>
        /// <returns>True if the extensions are equal</returns>
        private static bool SameExtension(String ext1, String ext2)
        {
            return string.Compare(ext1, ext2, true, CultureInfo.InvariantCulture) == 0;
        }

        /// <summary>
        /// Get the recommended file type given an file extension.
        /// </summary>
        /// <returns>The file type that matches the given extension.</returns>
        /// <param name="extension">The file extension to get the type of.</param>
        public static FileType TypeOfExtension(String extension)
        {
            // Known types are checked in order. Any extension other than "raw" or "sfd" gives
            // UnknownEnumValue.
            if (SameExtension(extension, ExtensionOfType(FileType.RawFile)))
                return FileType.RawFile;

            if (SameExtension(extension, ExtensionOfType(FileType.SpectraField)))
                return FileType.SpectraField;

            return FileType.UnknownEnumValue;
        }

        #endregion
	}
}
