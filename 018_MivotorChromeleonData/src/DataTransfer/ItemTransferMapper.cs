/*
 * Base class for per-type mappers that turn data items into transfer records: an item record
 * (identity, parent, transaction log ids, hash, compressed additional data), version records
 * (name, transaction numbers, gzipped display settings and extensible data, links, fields, custom
 * values, simple child items) and logical version records. The constructor fixes the item type.
 * Subclasses supply the concrete empty version record and override virtual hooks such as
 * IsLinkSource, HasFields, HasCustomValues and the field collection sources, all of which default
 * to off or empty. With fullData false only identity fields are filled; with true, unversioned or
 * versioned data is loaded through the load methods and then read from BaseData. Simple child
 * items come from the SimpleItemMappers list, which starts empty.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Xml;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;
using Mivotor.Common.CmLzma;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    internal abstract class ItemTransferMapper
    {
        /// <summary>
        /// ItemType is stamped into every item record as TypeId; the field and custom value mappers
        /// are created once and used by every call on this instance.
        /// </summary>
        protected ItemTransferMapper(ItemTypeId itemType)
        {
            ItemType = itemType;
            FieldDataMapper = new FieldDataMapper();
            CustomValueDataMapper = new CustomValueDataMapper();
            SimpleItemMappers = new List<SimpleItemTransferMapper>();
        }

        public ItemTypeId ItemType
        {
            get;
            private set;
        }

        /// <summary>
        /// Identity fields (id, type, parent, relation, copied id, relative id) are always set; log
        /// ids, last transaction number, hash, cache data and additional data are set only when
        /// fullData is true.
        /// </summary>
        public virtual ItemTransferData CreateItemTransferData(IDataItem item, bool fullData)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            DataItem impl = item as DataItem;

            // Guid.Empty stands for a missing creation or last-update log entry.
            Guid createTransactionLogId = Guid.Empty;
            Guid lastModTransactionLogId = Guid.Empty;
            ItemData data = null;

            if (fullData)
            {
                data = impl.BaseData;
            }

            if (item.CreationLogEntry != null)
            {
                createTransactionLogId = item.CreationLogEntry.Id;
            }

            if (item.LastUpdateLogEntry != null)
            {
                lastModTransactionLogId = item.LastUpdateLogEntry.Id;
            }

            // Deleted or parentless items get their parent resolved specially; see
            // GetParentIdForDatabase.
            Guid parentId = GetParentIdForDatabase(item);

            ItemTransferData result = CreateEmptyItemTransferData();
            result.Id = item.Id;
            result.TypeId = this.ItemType;
            result.ParentId = parentId;
            result.ParentRelation = item.ParentRelation;
            result.CopiedId = item.CopiedId;
            result.RelativeId = impl.RelativeIdInternal;

            if (fullData)
            {
                LoadAllUnversionedDataForTransfer(impl);

                result.CreateTransactionLogId = createTransactionLogId;
                result.LastUpdateTransactionLogId = lastModTransactionLogId;
                result.LastUpdateTransactionNumber = data.LastTransactionNumber;
                result.Hash = data.ItemHash;
                result.CacheData = data.CacheData.Target;

                // Additional data is sent only when the item's type version is at least
                // TypeVersionWithUnversionedAdditionalItemData; older items leave AdditionalData
                // at the record's default.
                if (item.CurrentTypeVersion >= DataItem.TypeVersionWithUnversionedAdditionalItemData)
                {
                    byte[] additionalData = CompressAdditionalData(data.AdditionalItemData);
                    result.AdditionalData = additionalData;
                }
            }

            return result;
        }

        /// <summary>
        /// Without fullData the record holds only item id, an empty VersionId, name and type
        /// version. With fullData the overridable loader runs first, then transaction ids and
        /// numbers, encoded display settings, extensible data, hashes, comment, links, fields,
        /// custom values and simple items are added.
        /// </summary>
        public virtual VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo, bool fullData)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            DataItem impl = item as DataItem;

            VersionTransferData result = CreateEmptyVersionTransferData();
            result.ItemId = item.Id;
            // This method never assigns any VersionId other than Guid.Empty.
            result.VersionId = Guid.Empty;
            result.Name = item.Name;
            result.TypeVersion = SafeGetTypeVersion(impl);

            if (fullData)
            {
                LoadAllVersionedDataForTransfer(impl);
                ItemData data = impl.BaseData;

                ITransactionLogEntry createTransactionLog = null;
                ITransactionLogEntry physicalInvalTransactionLog = null;

                // All numbers stay 0 when versionInfo is null or the matching entry is missing.
                long createTransactionNumber = 0;
                long physicalInvalTransactionNumber = 0;

                // The 70 values come from the log entries' own Number, while the plain ones come
                // from versionInfo's transaction numbers. A CreationTransactionNumber of -1 counts
                // as absent and leaves 0, whereas the physical invalidation number is copied as it
                // is.
                long createTransactionNumber70 = 0;
                long physicalInvalTransactionNumber70 = 0;

                if (versionInfo != null)
                {
                    if (versionInfo.CreationLogEntry != null)
                    {
                        createTransactionLog = versionInfo.CreationLogEntry;
                        createTransactionNumber70 = versionInfo.CreationLogEntry.Number;
                    }

                    if (versionInfo.CreationTransactionNumber != -1)
                    {
                        createTransactionNumber = versionInfo.CreationTransactionNumber;
                    }

                    if (versionInfo.PhysicalInvalidationLogEntry != null)
                    {
                        physicalInvalTransactionLog = versionInfo.PhysicalInvalidationLogEntry;
                        physicalInvalTransactionNumber70 = versionInfo.PhysicalInvalidationLogEntry.Number;
                    }

                    physicalInvalTransactionNumber = versionInfo.PhysicalInvalidationTransactionNumber;
                }

                if (createTransactionLog != null)
                {
                    result.CreateTransactionLogId = createTransactionLog.Id;
                }

                if (physicalInvalTransactionLog != null)
                {
                    result.InvalidateTransactionLogId = physicalInvalTransactionLog.Id;
                }

                result.CreateTransactionNumber = createTransactionNumber;
                result.InvalidateTransactionNumber = physicalInvalTransactionNumber;

                result.CreateTransactionNumber70 = createTransactionNumber70;
                result.InvalidateTransactionNumber70 = physicalInvalTransactionNumber70;

                string displaySettings;
                // Default settings become an empty string, which EncodeDisplaySettings turns into
                // null, so only non-default settings are sent.
                if (data.DisplaySettingsAreDefault)
                {
                    displaySettings = string.Empty;
                }
                else
                {
                    displaySettings = data.DisplaySettings;
                }
                result.DisplaySettings = EncodeDisplaySettings(displaySettings);
                
                result.ExtensibleData = GetExtensibleDataBlobFromItemData(data);

                result.VersionHash = data.VersionHash;
                result.DataHash = data.DataHash;

                result.Comment = GetItemComment(item);

                // Each section is null unless the subclass switches on its flag; the base GetLinks
                // returns an empty dictionary.
                result.Links = IsLinkSource ? GetLinks(data) : null;
                result.Fields = HasFields ? GetFieldData(data) : null;
                result.CustomValues = HasCustomValues ? GetCustomValueData(data) : null;

                // Groups child versions by simple item type. Each child receives the parent
                // version's creation and physical invalidation log entries and numbers. Types
                // without children are left out, and if no type has any, SimpleItems is null.
                Dictionary<ItemTypeId, IList<SimpleVersionTransferData>> simpleItems = new Dictionary<ItemTypeId, IList<SimpleVersionTransferData>>();

                foreach (SimpleItemTransferMapper simpleItemMapper in SimpleItemMappers)
                {
                    List<SimpleVersionTransferData> childList = new List<SimpleVersionTransferData>();

                    IList itemsOfType = simpleItemMapper.GetItemList(data);
                    foreach (ISimpleItem subItem in itemsOfType)
                    {
                        SimpleVersionTransferData simpleVersionTransferData = simpleItemMapper.CreateVersionTransferData(subItem, createTransactionLog, physicalInvalTransactionLog, createTransactionNumber, physicalInvalTransactionNumber);
                        childList.Add(simpleVersionTransferData);
                    }
                    if (childList.Count > 0)
                    {
                        simpleItems.Add(simpleItemMapper.ItemType, childList);
                    }
                }

                result.SimpleItems = simpleItems.Count > 0 ? simpleItems : null;
            }

            return result;
        }

        /// <summary>
        /// Without versionInfo the version number is 1 and all transaction values stay zero. The
        /// version hash is sent for pure logical versions or non-physical versions, otherwise null:
        /// pureLogicalVersion false with IsPhysicalVersion true gives null, and so does
        /// pureLogicalVersion false with versionInfo null.
        /// </summary>
        public LogicalVersionTransferData CreateLogicalVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo, bool pureLogicalVersion)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            DataItem impl = item as DataItem;

            LogicalVersionTransferData result = new LogicalVersionTransferData();
            result.ItemId = item.Id;

            if (versionInfo != null)
            {
                result.VersionNumber = versionInfo.Number;
            }
            else
            {
                result.VersionNumber = 1;
            }

            if ((pureLogicalVersion == true) || (versionInfo != null && versionInfo.IsPhysicalVersion == false))
            {
                result.VersionHash = impl.BaseData.VersionHash;
            }
            else
            {
                result.VersionHash = null;
            }

            // Unlike CreateVersionTransferData, invalidation here uses the logical invalidation
            // entry and number, and no invalidation 70 number is produced.
            ITransactionLogEntry createTransactionLog = null;
            ITransactionLogEntry invalTransactionLog = null;

            long createTransactionNumber = 0L;
            long invalTransactionNumber = 0L;
            long createTransactionNumber70 = 0L;

            if (versionInfo != null)
            {
                if (versionInfo.CreationLogEntry != null)
                {
                    createTransactionLog = versionInfo.CreationLogEntry;
                    createTransactionNumber70 = versionInfo.CreationLogEntry.Number;
                }

                if (versionInfo.CreationTransactionNumber != -1)
                {
                    createTransactionNumber = versionInfo.CreationTransactionNumber;
                }

                if (versionInfo.LogicalInvalidationLogEntry != null)
                {
                    invalTransactionLog = versionInfo.LogicalInvalidationLogEntry;
                }

                invalTransactionNumber = versionInfo.LogicalInvalidationTransactionNumber;
            }

            if (createTransactionLog != null)
            {
                result.CreateTransactionLogId = createTransactionLog.Id;
            }

            if (invalTransactionLog != null)
            {
                result.InvalidateTransactionLogId = invalTransactionLog.Id;
            }

            result.CreateTransactionNumber = createTransactionNumber;
            result.InvalidateTransactionNumber = invalTransactionNumber;
            result.CreateTransactionNumber70 = createTransactionNumber70;

            return result;
        }

        /// <summary>
        /// Returns one item record per simple child, ordered by SimpleItemMappers and then by each
        /// mapper's list. No load method is called here, so BaseData is read as it currently is.
        /// </summary>
        public IList<SimpleItemTransferData> CreateSimpleChildrenTransferData(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            DataItem impl = item as DataItem;
            ItemData data = impl.BaseData;

            List<SimpleItemTransferData> result = new List<SimpleItemTransferData>();

            foreach (SimpleItemTransferMapper simpleItemMapper in SimpleItemMappers)
            {
                IList itemsOfType = simpleItemMapper.GetItemList(data);
                foreach (ISimpleItem subItem in itemsOfType)
                {
                    // The same for every child: the parent's current creation log entry, or null
                    // when the item has no VersionInfo.
                    ITransactionLogEntry createTransactionLog = impl.VersionInfo == null ? null : impl.VersionInfo.CreationLogEntry;
                    SimpleItemTransferData simpleItemTransferData = simpleItemMapper.CreateItemTransferData(subItem, createTransactionLog);
                    result.Add(simpleItemTransferData);
                }
            }

            return result;
        }

        /// <summary>
        /// Derived mappers cast the base version result to the type returned here, so the two must
        /// match.
        /// </summary>
        protected abstract VersionTransferData CreateEmptyVersionTransferData();

        protected virtual ItemTransferData CreateEmptyItemTransferData()
        {
            return new ItemTransferData();
        }

        /// <summary>
        /// A deleted item reports its old parent. If Parent is null, the item is fetched from the
        /// cache at the current version transaction number and that copy's parent id is used.
        /// Otherwise the live parent's id is returned.
        /// </summary>
        protected virtual Guid GetParentIdForDatabase(IDataItem item)
        {
            Guid result;

            if (item.Deleted)
            {
                DataItem impl = item as DataItem;
                result = impl.OldParent.Id;
            }
            else if (item.Parent == null)
            {
                DataItem impl = item as DataItem;
                IDataItem parent = impl.Cache.GetCachedItem(item.Id, DataItem.CurrentVersionTransactionNumber);
                result = parent.Parent.Id;
            }
            else
            {
                result = item.Parent.Id;
            }

            return result;
        }

        /// <summary>
        /// Virtual so a type can replace the load, as the audit trail mapper does with an empty
        /// override.
        /// </summary>
        protected virtual void LoadAllVersionedDataForTransfer(DataItem item)
        {
            item.AssureAllVersionedDataLoaded();
        }

        protected void LoadAllUnversionedDataForTransfer(DataItem impl)
        {
            impl.AssureAllUnversionedDataLoaded();
        }

        /// <summary>
        /// Overridable so a subclass can obtain the type version another way, such as the
        /// GetTypeVersionWhen helpers below.
        /// </summary>
        protected virtual Version SafeGetTypeVersion(DataItem item)
        {
            return item.CurrentTypeVersion;
        }

        protected virtual string GetItemComment(IDataItem item)
        {
            return string.Empty;
        }

        protected virtual bool IsLinkSource
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The null check runs even though the base result is always an empty dictionary.
        /// </summary>
        protected virtual IDictionary<LinkUsage, IList<ItemLinkTransferData>> GetLinks(ItemData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            return new Dictionary<LinkUsage, IList<ItemLinkTransferData>>();
        }

        protected virtual bool HasFields
        {
            get
            {
                return false;
            }
        }

        protected FieldDataMapper FieldDataMapper
        {
            get;
            private set;
        }

        /// <summary>
        /// Produces one list of field records per table from GetFieldCollections. A table with no
        /// fields still gets an empty list, fields for which FieldDataMapper returns null are
        /// dropped, and a repeated table name in either source makes Dictionary.Add throw.
        /// </summary>
        protected IDictionary<string, IList<FieldTransferData>> GetFieldData(object data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            var result = new Dictionary<string, IList<FieldTransferData>>();

            var defaultFieldCollections = new Dictionary<string, IFieldCollection>();
            foreach (var kvp in GetDefaultFieldCollections())
            {
                defaultFieldCollections.Add(kvp.Key, kvp.Value);
            }

            foreach (var kvp in GetFieldCollections(data))
            {
                var fields = kvp.Value;
                string tableName = kvp.Key;

                var attributes = new List<FieldTransferData>();
                result.Add(tableName, attributes);

                // Custom fields count as supported only when the collection is an
                // ICustomFieldCollection with a non-null CommonType.
                bool customFieldsSupported = fields is ICustomFieldCollection && ((ICustomFieldCollection)fields).CommonType != null;

                IFieldCollection defaultFields;
                // TryGetValue leaves defaultFields null when the table has no defaults, so every
                // field of that table is mapped with a null definition.
                defaultFieldCollections.TryGetValue(kvp.Key, out defaultFields);

                foreach (var attribute in fields)
                {
                    IField definition = null;
                    // The default definition is matched by the field's MappingName.
                    if (defaultFields != null && defaultFields.Contains(attribute.MappingName))
                    {
                        definition = defaultFields[attribute.MappingName];
                    }

                    FieldTransferData attributeTransfer = FieldDataMapper.ObjectToTransfer(attribute, definition, tableName, customFieldsSupported);
                    if (attributeTransfer != null)
                    {
                        attributes.Add(attributeTransfer);
                    }
                }
            }

            return result;
        }

        protected virtual IEnumerable<KeyValuePair<string, IFieldCollection>> GetDefaultFieldCollections()
        {
            return new List<KeyValuePair<string, IFieldCollection>>();
        }

        /// <summary>
        /// Being an iterator, this null check runs only when enumeration starts, not at the call.
        /// </summary>
        protected virtual IEnumerable<KeyValuePair<string, IFieldCollection>> GetFieldCollections(object data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            yield break;
        }

        protected virtual bool HasCustomValues
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Same shape as GetFieldData but without defaults: one list per table, and every mapped
        /// value is added without a null check.
        /// </summary>
        protected IDictionary<string, IList<CustomValueTransferData>> GetCustomValueData(object itemData)
        {
            if (itemData == null)
            {
                throw new ArgumentNullException("itemData");
            }

            var result = new Dictionary<string, IList<CustomValueTransferData>>();

            foreach (var kvp in GetCustomFieldValueCollections(itemData))
            {
                string tableName = kvp.Key;
                var valueList = kvp.Value;
                var transferDataList = new List<CustomValueTransferData>();
                result.Add(tableName, transferDataList);

                foreach (var value in valueList)
                {
                    CustomValueTransferData valueTransfer = CustomValueDataMapper.ObjectToTransfer(value);
                    transferDataList.Add(valueTransfer);
                }
            }

            return result;
        }

        /// <summary>
        /// As an iterator, the null check is deferred until enumeration begins.
        /// </summary>
        protected virtual IEnumerable<KeyValuePair<string, ICustomFieldValueCollection>> GetCustomFieldValueCollections(object data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            yield break;
        }

        protected CustomValueDataMapper CustomValueDataMapper
        {
            get;
            private set;
        }

        protected IList<SimpleItemTransferMapper> SimpleItemMappers
        {
            get;
            private set;
        }

        /// <summary>
        /// Asks the data source for the type version only when the data is not loaded and the item
        /// is deleted; in every other case CurrentTypeVersion is returned.
        /// </summary>
        protected Version GetTypeVersionWhenDataNotLoaded(DataItem item)
        {
            if (item.DataLoaded == false)
            {
                if (item.Deleted == true)
                {
                    // this call will definitely return object type
                    return LoadTypeVersion(item);
                }
            }

            return item.CurrentTypeVersion;
        }

        /// <summary>
        /// Children loading is checked first: with children unloaded, deleted or moved items query
        /// the data source and DataLoaded is never looked at. With children loaded, only a deleted
        /// item with unloaded data queries it.
        /// </summary>
        protected Version GetTypeVersionWhenDataOrChildrenNotLoaded(DataItem item)
        {
            if (((IParentItemInternal)item).ChildrenLoaded == false)
            {
                if ((item.Deleted == true) || (item.Moved == true))
                {
                    // this call will definitely return object type
                    return LoadTypeVersion(item);
                }
            }
            else if (item.DataLoaded == false)
            {
                if (item.Deleted == true)
                {
                    // this call will definitely return object type
                    return LoadTypeVersion(item);
                }
            }

            return item.CurrentTypeVersion;
        }

        protected virtual bool TypeHasRawData
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Per-item hook that defaults to the per-type TypeHasRawData flag.
        /// </summary>
        protected virtual bool HasRawData(IDataItem item)
        {
            return TypeHasRawData;
        }

        /// <summary>
        /// Serializes AdditionalItemData to XML, writes its text into a buffer with StreamWriter's
        /// default UTF-8 encoding and LZMA-compresses it from the start of that buffer. It returns
        /// a header with method and lengths, followed by the compressed bytes.
        /// </summary>
        private byte[] CompressAdditionalData(AdditionalItemData additionalData)
        {
            CmDataWriter writer = new CmDataWriter();
            writer.Target.WriteObject("AdditionalItemData", additionalData);

            MemoryStream byteStream = new MemoryStream();
            StreamWriter writeStream = new StreamWriter(byteStream);
            string stringContent = writer.XmlDocument.OuterXml;

            writeStream.Write(stringContent);
            writeStream.Flush();

            //just to be safe
            byteStream.Seek(0, SeekOrigin.Begin);

            MemoryStream compressedStream = new MemoryStream();

            LzmaCompressor compressor = new LzmaCompressor();
            // The dictionary size 0x00100000 is 1,048,576 bytes.
            compressor.CompressionLevel = 5;
            compressor.DictionarySize = 0x00100000;

            compressor.Compress(byteStream, compressedStream);

            MemoryStream compressedStreamWithHeader = new MemoryStream();

            // The header records the compressed and then the uncompressed length, both cast to
            // int; for example 4000 bytes of XML packed into 900 bytes give 900 and 4000. The
            // payload follows the header.
            AdditionalItemDataCompression.WriteHeader(compressedStreamWithHeader, AdditionalDataCompressionMethod.Lzma, (int)compressedStream.Length, (int)byteStream.Length);
            compressedStream.WriteTo(compressedStreamWithHeader);

            return compressedStreamWithHeader.ToArray();
        }

        /// <summary>
        /// Null or empty settings give null; any other text is gzipped.
        /// </summary>
        private byte[] EncodeDisplaySettings(string displaySettings)
        {
            if (String.IsNullOrEmpty(displaySettings))
            {
                return null;
            }

            MemoryStream byteStream = new MemoryStream();
            GZipStream gzStream = new GZipStream(byteStream, CompressionMode.Compress);
            StreamWriter writeStream = new StreamWriter(gzStream);

            //read straight into the output stream and flush at the end
            writeStream.Write(displaySettings);
            // Closing the writer also closes the GZipStream, which writes out its final block;
            // ToArray still works on the closed MemoryStream.
            writeStream.Close();
            byte[] resultStream = byteStream.ToArray();

            return resultStream;
        }

        /// <summary>
        /// Returns null when extensible data is missing or default. Otherwise it writes XML with
        /// the LoadSaveDataVault define set and gzips the text the same way as display settings.
        /// </summary>
        private byte[] GetExtensibleDataBlobFromItemData(ItemData data)
        {
            if ((data.ExtensibleData == null) || (data.ExtensibleData.IsDefault))
            {
                return null;
            }

            CmDataWriter writer = new CmDataWriter();
            writer.Conditions.AddDefine("LoadSaveDataVault", true);
            writer.Target.WriteObject(ExtensibleDataXmlTag, data.ExtensibleData);

            XmlDocument document = writer.XmlDocument;
            String serializedData = document.OuterXml;

            MemoryStream byteStream = new MemoryStream();
            GZipStream gzStream = new GZipStream(byteStream, CompressionMode.Compress);
            StreamWriter writeStream = new StreamWriter(gzStream);

            //read straight into the output stream and flush at the end
            writeStream.Write(serializedData);
            writeStream.Close();
            byte[] result = byteStream.ToArray();

            return result;
        }

        /// <summary>
        /// Asks the item's connection adapter, used as an IDataSourceAdapter, for the stored type
        /// version.
        /// </summary>
        private Version LoadTypeVersion(DataItem item)
        {
            IDataSourceAdapter ioAdapter = item.ConnectionAdapter as IDataSourceAdapter;
            return ioAdapter.LoadTypeVersion(item);
        }

        #region Constants
        /// <summary>
        /// Element name under which extensible data is written in the XML.
        /// </summary>
        const string ExtensibleDataXmlTag = "ExtensibleData";
        #endregion
    }
}
