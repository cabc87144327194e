#region

using System;
using Mivotor.Chromeleon.Data.Common;

#endregion

namespace Mivotor.Chromeleon.Data.DataTransfer
{
	/// <summary>
	/// Converter of <see cref="SharedItemAuditTrailEntry"/>
	/// </summary>
	public class ObjectAuditTrailDataMapper
	{
		/// <summary>
		/// Convert to transfer type
        /// </summary>
		/// <param name="entry"><see cref="SharedItemAuditTrailEntry"/> to convert</param>
		/// <returns><see cref="SharedAuditTrailTransferData"/> contains the data from <paramref name="entry"/></returns>
		/// <exception cref="ArgumentNullException">If <paramref name="entry"/> is null</exception>
		public SharedAuditTrailTransferData ObjectToTransfer(SharedItemAuditTrailEntry entry)
		{
			if (entry == null)
			{
				throw new ArgumentNullException("entry");
			}

			var itemAuditTrailData = new SharedAuditTrailTransferData();			
            itemAuditTrailData.Description = entry.Description;
            // Throws if the item type is not in the known types, since the indexer is used without
            // a check.
            itemAuditTrailData.ItemType = ItemTypeCollection.KnownTypes[entry.ItemType].ItemTypeId;
            itemAuditTrailData.Operation = entry.Operation;
            
            // Both the current transaction id and the older 7.0 number are filled in, so either
            // schema can read the entry.
            if (entry.TransactionLogEntry != null)
            {
                // refactored transaction columns
				itemAuditTrailData.TransactionId = entry.TransactionLogEntry.Id;
				// Chromeleon 7.0
                itemAuditTrailData.TransactionNumber70 = entry.TransactionLogEntry.Number;
            }

            // entries with transaction number <= 0 were not submitted to the database
			if (entry.TransactionNumber > 0)
			{
				itemAuditTrailData.TransactionNumber = entry.TransactionNumber;
			}

			itemAuditTrailData.Details = entry.CompressedDetails;

			// Every relation is copied, whereas reading back expects each entry to carry exactly
			// one relation.
			foreach (var relation in entry.Relations)
			{
				itemAuditTrailData.Relations.Add(
					new AuditTrailRelationTransferData()
						{
							ItemId = relation.Item.Id,
							Number = relation.Number,
                            RelativePath = relation.RelativePath
						});
			}

        	return itemAuditTrailData;
       }
    }
}
