/*
 * Marks a SpectrumTransferData subtype for both serializers; it adds no members of its own.
 */
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
	[CmDataContract]
    [ProtoContract]
	public class ReferenceSpectrumTransferData : SpectrumTransferData
	{
		public ReferenceSpectrumTransferData()
		{
		}
	}
}
