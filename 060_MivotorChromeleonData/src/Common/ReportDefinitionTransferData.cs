/*
 * Carries a report definition as a single byte array, BlobData, on top of the versioned base, for
 * both serializers.
 */
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
    [Mivotor.Common.Serialization.CmDataContract]
    [ProtoContract]
	public class ReportDefinitionTransferData : VersionTransferData
	{
		public ReportDefinitionTransferData()
		{
		}

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(1)]
        public byte[] BlobData { get; set; }
	}
}
