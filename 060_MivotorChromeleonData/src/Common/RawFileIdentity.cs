using Mivotor.Common.Serialization;
using ProtoBuf;
using System;
using System.Globalization;

namespace Mivotor.Chromeleon.Data.Common
{
	/// <summary>
	/// Identification of a raw data file
	/// </summary>
	[ProtoContract]
	public class RawFileIdentity
	{
		// Deserialization only
		protected RawFileIdentity()
		{ }

		// For the copier
		protected RawFileIdentity(Guid copiedId)
		{
			// Only CopiedId is set here; FileId stays null and ItemId empty until assigned.
			CopiedId = copiedId;
		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="fileId">Id of data file</param>
		/// <param name="itemId">Id of the data item this file belongs to</param>
		/// <param name="itemType">Type of Chromeleon item</param>
		/// <param name="copiedId">CopyId of the Chromeleon item</param>
		public RawFileIdentity(string fileId, Guid itemId, ItemTypeId itemType, Guid copiedId)
		{
			// No argument is checked, so a null fileId is stored and printed as empty text by
			// ToString.
			FileId = fileId;
			ItemId = itemId;
			ItemType = itemType;
			CopiedId = copiedId;
		}

		/// <summary>
		/// Id of the file
		/// </summary>
		[ProtoMember(1)]
		public string FileId { get; private set; }

		/// <summary>
		/// Id of the data item this file belongs to
		/// </summary>
		[ProtoMember(2)]
		public Guid ItemId { get; private set; }

		/// <summary>
		/// Type of Chromeleon item
		/// </summary>
		public ItemTypeId ItemType
		{
			get { return m_ItemTypeAdapter.Value; }
			private set { m_ItemTypeAdapter.Value = value; }
		}

		/// <summary>
		/// ItemType is sent through this adapter as protobuf member 3 under the name "ItemType";
		/// the public property has no member attribute of its own.
		/// </summary>
		[ProtoMember(3, Name = "ItemType")]
		private readonly EnumSerializationAdapter<ItemTypeId> m_ItemTypeAdapter = new EnumSerializationAdapter<ItemTypeId>();

		/// <summary>
		/// Object copied id, needed to map ItemId from the xvault
		/// </summary>
		[ProtoMember(4)]
		public Guid CopiedId
		{
			get;
			private set;
		}

		/// <summary>
		/// Returns a string representation of the file identification
		/// </summary>
		/// <returns>A string representation of the file identification</returns>
		public override string ToString()
		{
			// CopiedId is left out of the text, so two identities differing only in copy id print
			// alike.
			return string.Format(CultureInfo.InvariantCulture, "File: {0}, Item: {1}, Type: {2}",
				FileId,
				ItemId,
				ItemType);
		}
	}
}
