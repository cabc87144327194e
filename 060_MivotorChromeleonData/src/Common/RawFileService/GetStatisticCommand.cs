/*
 * Request listing the extended file identifications whose statistics are wanted; the list is kept
 * by reference and serialized under the member name WhichFiles.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
	[DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
	[CmDataContract]
	public class GetStatisticCommand
	{
		[DataMember(Name="WhichFiles")]
		[CmDataMember(MemberName="WhichFiles")]
		private List<FileIdentificationExtended> m_FileIds;

		public GetStatisticCommand(List <FileIdentificationExtended> fileIds)
		{
			m_FileIds = fileIds;
		}

		public List <FileIdentificationExtended> WhichFiles
		{
			get { return m_FileIds; }
		}
	}
}
