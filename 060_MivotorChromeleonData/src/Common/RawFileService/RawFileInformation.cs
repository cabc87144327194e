using System.ComponentModel;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
	[CmDataContract]
	[DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class RawFileInformation
    {
        /// <summary>
        /// The starting values are -1, false and NoError. The DefaultValue attributes below repeat
        /// them, so change both together.
        /// </summary>
        public RawFileInformation(FileIdentificationExtended fileIdentification)
        {
            Size = -1;
            Exists = false;
            ErrorCode = RawFileStatisticErrorCode.None;
            WhichFile = fileIdentification;
        }

        /// <summary>
        /// The only value taken from the constructor argument, stored as given.
        /// </summary>
        [CmDataMember]
        [DataMember]
        public FileIdentificationExtended WhichFile { get; set; }

        /// <summary>
        /// This is the file size in bytes. A value of -1 means the file size
        /// could not be obtained.
        /// </summary>
        [DefaultValue(-1L)]
        [DataMember]
        [CmDataMember]
        public long Size { get; set; }

        /// <summary>
        /// The enum travels through this adapter field, named StatisticErrorCode for CmDataMember
        /// and by the field name for DataMember. ErrorCode only forwards to it.
        /// </summary>
        [DataMember]
		[DefaultValue(RawFileStatisticErrorCode.None)]
        [CmDataMember(MemberName = "StatisticErrorCode")]
        private EnumSerializationAdapter<RawFileStatisticErrorCode> m_RawFileStatisticErrorCodeAdapter = new EnumSerializationAdapter<RawFileStatisticErrorCode>();

        /// <summary>
        /// Gets or sets the Error code or warning code if there was an issue retrieving the file status/information
        /// </summary>
        /// <value>
        /// The error code.
        /// </value>
        public RawFileStatisticErrorCode ErrorCode
        {
            get { return m_RawFileStatisticErrorCodeAdapter.Value; }
            set { m_RawFileStatisticErrorCodeAdapter.Value = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this RawFile exists.
        /// If false the rest of the properties in this class should be ignored.
        /// </summary>
        /// <value>
        ///   <c>true</c> if exists; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        [CmDataMember]
        [DataMember]
        public bool Exists { get; set; }
    }
}
