#region Using Directives
using System;
using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Holds the data returned from RawDataFileTransferData
	/// </summary>
	public class RawFileInfo
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public RawFileInfo(RawDataItemTransferData versionData, ItemTransferData itemData, ItemTransactionOptions options)
		{
			TransferData = versionData;
			// versionData and itemData are dereferenced without checks, so either being null
			// throws NullReferenceException.
			ItemId = versionData.ItemId;
			CopiedId = itemData.CopiedId;
			Options = options;
			TypeId = itemData.TypeId;
		}

		public RawDataItemTransferData TransferData
		{
			get;
			private set;
		}

		/// <summary>
		/// ItemId for this item
		/// </summary>
		public Guid ItemId
		{
			get;
			private set;
		}

		/// <summary>
		/// CopiedId for this item
		/// </summary>
		public Guid CopiedId
		{
			get;
			private set;
		}

		/// <summary>
		/// ItemTransactionOptions for this item
		/// </summary>
		public ItemTransactionOptions Options
		{
			get;
			private set;
		}

		/// <summary>
		/// ItemTypeId of the item
		/// </summary>
		public ItemTypeId TypeId
		{
			get;
			private set;
		}

		/// <summary>
		/// String version of this class
		/// </summary>
		public override string ToString()
		{
			// Uses the current culture for formatting.
			return String.Format("TypeId: {0}, CopiedId: {1}, ItemId: {2}", TypeId, CopiedId, ItemId);
		}
	}
}
