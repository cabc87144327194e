using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Data.DataTransfer
{
	/// <summary>
	/// Base for mappers that turn a simple item into item and version transfer records. Subclasses
	/// supply the list of items and the concrete empty version record, and may override the name,
	/// comment, link and custom value hooks.
	/// </summary>
	internal abstract class SimpleItemTransferMapper
	{
		protected const string ExtensibleDataXmlTag = "ExtensibleData";

		public abstract IList GetItemList(ItemData data);
		protected abstract SimpleVersionTransferData CreateEmptyVersionTransferData();

		protected SimpleItemTransferMapper(ItemTypeId itemType)
		{
			ItemType = itemType;
			CustomValueDataMapper = new CustomValueDataMapper();
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public ItemTypeId ItemType { get; private set; }

		/// <summary>
		/// Implements the creation of the version trensfer dats for a <see cref="SimpleItem"/>
		/// </summary>
		/// <param name="simpleItem">The <see cref="SimpleItem"/> that should be converted to trnasfer data.</param>
		/// <param name="createTxn">The <see cref="ITransactionLogEntry"/> that created this item.</param>
		/// <param name="invalidateTxn">The <see cref="ITransactionLogEntry"/> that invalidated this item.</param>
		/// <param name="createTxnNumber">The <see cref="ITransactionLogEntry.Number"/> of the <paramref name="createTxn"/>.</param>
		/// <param name="invalidateTxnNumber">The <see cref="ITransactionLogEntry.Number"/> of the <paramref name="invalidateTxn"/>.</param>
		/// <returns>The version transfer data that represents the <paramref name="simpleItem"/>.</returns>
		public virtual SimpleVersionTransferData CreateVersionTransferData(ISimpleItem simpleItem, ITransactionLogEntry createTxn, ITransactionLogEntry invalidateTxn, long createTxnNumber, long invalidateTxnNumber)
		{
			// The concrete record type comes from the subclass, so every field set below must
			// exist on the common base record.
			var transferData = CreateEmptyVersionTransferData();

			transferData.ItemId = simpleItem.Id;
			// The version id is always left empty here, whatever the item holds.
			transferData.VersionId = Guid.Empty;
			transferData.Name = GetItemName(simpleItem);
			transferData.Comment = GetItemComment(simpleItem);

			// The 7.0-era transaction id and number are filled only when a transaction entry is
			// given. The plain numbers below are always copied from the arguments, so the two
			// pairs can differ.
			if (createTxn != null)
			{
				transferData.CreateTransactionLogId = createTxn.Id;
				transferData.CreateTransactionNumber70 = createTxn.Number;
			}
			if (invalidateTxn != null)
			{
				transferData.InvalidateTransactionLogId = invalidateTxn.Id;
				transferData.InvalidateTransactionNumber70 = invalidateTxn.Number;
			}
			transferData.CreateTransactionNumber = createTxnNumber;
			transferData.InvalidateTransactionNumber = invalidateTxnNumber;

			// Links and custom values stay null, not empty, unless the subclass opts in through
			// IsLinkSource or HasCustomValues.
			transferData.Links = IsLinkSource ? GetLinks(simpleItem) : null;
			transferData.CustomValues = HasCustomValues ? GetCustomValueData(simpleItem) : null;

			// If the item is not a SimpleItem, the cast yields null and the blob helper throws
			// ArgumentNullException.
			var simpleItemTrans = simpleItem as SimpleItem;
			var extensibleDataBlob = GetExtensibleDataBlobFromSimpleItem(simpleItemTrans);
			transferData.ExtensibleData = extensibleDataBlob;
			return transferData;
		}

		/// <summary>
		/// Builds the item-level record. Without a creating transaction, the create and last-update
		/// ids become Guid.Empty and the numbers become 0.
		/// </summary>
		public SimpleItemTransferData CreateItemTransferData(ISimpleItem simpleItem, ITransactionLogEntry createTxn)
		{
			var transferData = CreateEmptyItemTransferData();

			transferData.Id = simpleItem.Id;
			transferData.TypeId = ItemType;

			transferData.CopiedId = simpleItem.CopiedId;
			transferData.RelativeId = simpleItem.RelativeId;

			// Workaround for starting the service: added because there is a protected setter, so the SimpleVersionTransferData.ParentRelation is never set in CreateVersionTransferData().
			// Another problem, see SimpleItemVersionInfo.ParentRelation: for items, there are three aspects: (1) this item relationship (2) the relationship type it has 
			// with its parent within the traversal context and (3) the relationship type it has with its parent in original context.
			transferData.ParentRelation = ParentChildRelationType.Unknown;

			if (createTxn != null)
			{
				transferData.CreateTransactionLogId = createTxn.Id;
				// The last-update fields are set to the creating transaction, so a fresh record
				// looks as if it was never updated afterwards.
				transferData.LastUpdateTransactionLogId = createTxn.Id;

				transferData.CreateTransactionLogNumber = createTxn.Number;
				transferData.LastUpdateTransactionLogNumber = createTxn.Number;
			}
			else
			{
				transferData.CreateTransactionLogId = Guid.Empty;
				transferData.LastUpdateTransactionLogId = Guid.Empty;

				transferData.CreateTransactionLogNumber = 0;
				transferData.LastUpdateTransactionLogNumber = 0;
			}

			transferData.AdditionalData = GetAdditionalDataBlobFromSimpleItem(simpleItem);

			return transferData;
		}

		protected SimpleItemTransferData CreateEmptyItemTransferData()
		{
			return new SimpleItemTransferData();
		}

		/// <summary>
		/// Default name and comment are empty strings. A null item still throws, so overrides get
		/// the same precondition.
		/// </summary>
		protected virtual string GetItemName(ISimpleItem simpleItem)
		{
			if (simpleItem == null)
				throw new ArgumentNullException("simpleItem");
			return string.Empty;
		}

		protected virtual string GetItemComment(ISimpleItem simpleItem)
		{
			if (simpleItem == null)
				throw new ArgumentNullException("simpleItem");
			return string.Empty;
		}

		protected virtual bool IsLinkSource { get { return false; } }
		protected virtual IDictionary<LinkUsage, IList<ItemLinkTransferData>> GetLinks(ISimpleItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			return new Dictionary<LinkUsage, IList<ItemLinkTransferData>>();
		}

		protected virtual bool HasCustomValues { get { return false; } }
		protected CustomValueDataMapper CustomValueDataMapper { get; private set; }
		/// <summary>
		/// Builds one list per category from the collections that GetCustomFieldValueCollections
		/// yields. A duplicate category key makes Dictionary.Add throw. A category with no values
		/// still gets an empty list.
		/// </summary>
		protected IDictionary<string, IList<CustomValueTransferData> > GetCustomValueData(object itemData)
		{
			if (itemData == null)
				throw new ArgumentNullException("itemData");

			var transferDataMap= new Dictionary<string, IList<CustomValueTransferData>>();

			foreach (var collectionPair in GetCustomFieldValueCollections(itemData))
			{
				var category = collectionPair.Key;
				var collection = collectionPair.Value;

				var transferDataList = new List<CustomValueTransferData>();
				transferDataMap.Add(category, transferDataList);

				foreach (var customField in collection)
				{
					var transferData = CustomValueDataMapper.ObjectToTransfer(customField);
					transferDataList.Add(transferData);
				}
			}

			return transferDataMap;
		}

		/// <summary>
		/// The default yields nothing, so the map is empty unless a subclass supplies collections.
		/// </summary>
		protected virtual IEnumerable<KeyValuePair<string, ICustomFieldValueCollection>> GetCustomFieldValueCollections(object data)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			yield break;
		}

		/// <summary>
		/// When exporting an item (above all when exporting a transaction) we are interested in the data of an item and not its physical CM-file-based content.
		/// As long as the new BinaryCopy or RawCopy mode isn't supported we serialize the object representation into an XML file and save this into a blob field.
		/// Since a significant part is similar to the TXP format we use the same XML structure and store the XML file in the DB-binary field.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Refactor later")]
        protected virtual byte[] GetExtensibleDataBlobFromSimpleItem(SimpleItem simpleItem)
		{
			if (simpleItem == null)
				throw new ArgumentNullException("simpleItem");
			  
			// Missing or default extensible data gives null rather than an empty blob, so readers
			// must treat null as no data.
			if (simpleItem.ExtensibleData == null || simpleItem.ExtensibleData.IsDefault)
				return null;

			var writer = new CmDataWriter();
			writer.Target.WriteObject(ExtensibleDataXmlTag, simpleItem.ExtensibleData);
			var xmlDoc = writer.XmlDocument;
			var xmlOuterText = xmlDoc.OuterXml;

			// The blob is the gzip-compressed XML text of the data under the ExtensibleData tag.
			var memStream = new MemoryStream();
			var zipStream = new GZipStream(memStream, System.IO.Compression.CompressionMode.Compress); // open in write mode
			var textWriter = new StreamWriter(zipStream);

			textWriter.Write(xmlOuterText);
			// Closing the writer flushes and closes the gzip stream, which writes the gzip
			// trailer. ToArray must come after this, or the blob is truncated.
			// MemoryStream.ToArray still works on a closed stream.
			textWriter.Close();

			var extensibleDataBlob = memStream.ToArray();
			return extensibleDataBlob;
		}

		protected virtual byte[] GetAdditionalDataBlobFromSimpleItem(ISimpleItem item)
		{
			return null;
		}
	}
}
