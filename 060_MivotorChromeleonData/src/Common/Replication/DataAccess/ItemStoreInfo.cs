/*
 * Protobuf-serializable holder for a TxpItemId; the private constructor exists for the serializer.
 */
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
	[ProtoContract]
	public class ItemStoreInfo
	{
		private ItemStoreInfo()
		{
		}

		public ItemStoreInfo(TxpItemId itemId)
		{
			ItemId = itemId;
		}

		[ProtoMember(1)]
		public TxpItemId ItemId { get; set; }
	}
}
