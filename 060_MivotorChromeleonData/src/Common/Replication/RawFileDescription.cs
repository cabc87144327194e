/*
 * Data contract describing a stretch of the file named by FileId, from StartLength to EndLength;
 * the three-argument constructor stores its length argument as EndLength.
 */
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
	/// <summary>
	/// Defines the raw file replication data
	/// </summary>
	[DataContract]
	public class RawFileDescription
	{
		public RawFileDescription()
		{
		}

		public RawFileDescription(string fileId, long startLength, long length)
		{
			FileId = fileId;
			StartLength = startLength;
			EndLength = length;
		}

		[DataMember]
		public string FileId { get; set; }

		[DataMember]
		public long StartLength { get; set; }

		[DataMember]
		public long EndLength { get; set; }
	}
}
