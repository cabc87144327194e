using System;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
	/// <summary>	
	/// This is class contains all data points that uniquely identify a record in the HPCE LogicalVersion table.
	/// </summary>
	///<version Format="U(2.1.3.C)"/>
	[CmDataContract]
	[ProtoContract]
	public class LogicalVersionTransferData
	{
		/// <summary>
		/// Gets or sets the id of the item.
		/// </summary>
		[CmDataMember]
		[ProtoMember(1)]
		public Guid ItemId { get; set; }

		/// <summary>
		/// Gets or sets the logical version number of the item.
		/// </summary>
		[CmDataMember]
		[ProtoMember(2)]
		public int VersionNumber { get; set; }

		/// <summary>
		/// Gets or sets the id of the log that created the item.
		/// </summary>
		[CmDataMember]
		[ProtoMember(3)]
		public Guid CreateTransactionLogId { get; set; }

		/// <summary>
		/// Gets or sets the id of the log that updated the version that invalidated this item.
		/// </summary>
		[CmDataMember]
		[ProtoMember(4)]
		public Guid InvalidateTransactionLogId { get; set; }

		/// <summary>
		/// Gets or sets the transaction number during which the item was created from scratch.
		/// </summary>
		[CmDataMember]
		[ProtoMember(5)]
		public long CreateTransactionNumber { get; set; }

		/// <summary>
		/// Gets or sets the transaction number during which the item was created from scratch.
		/// <remarks>Duplicated value of CreateTransactionNumber so that 7.0 client's don't break during rehydration</remarks>
		/// </summary>
		[CmDataMember]
		[ProtoMember(6)]
		public long CreateTransactionNumber70 { get; set; }

		/// <summary>
		/// Gets or sets the transaction number during which the data item was updated the last time
		/// and, thus, invalidated the last version.
		/// </summary>
		[CmDataMember]
		[ProtoMember(7)]
		public long InvalidateTransactionNumber { get; set; }

		/// <summary>
		/// Hash of the current version, used to identify items that should be consolidated with the defunct items.
		/// </summary>
		[CmDataMember]
		[ProtoMember(8)]
		public Byte[] VersionHash { get; set; }
	}
}
