/*
 * Item data for an MS raw item. It owns an MSRawMetadataWrapper for the item, and it persists and
 * hashes only that wrapper's database part, under the "Metadata" id. File-derived metadata is
 * never serialized here. The write positions, file id, hash and temp file info are runtime state
 * set through internal setters.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.RawData.MS;
using Mivotor.Common.Serialization;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data
{
    [CmDataContract]
    public class MSRawItemData : ItemData, IHashable
    {
        private const string metadatawrapper_serializationId = "Metadata";
        private readonly MSRawMetadataWrapper m_MetadataWrapper;

        public MSRawItemData(DataItem item)
            : base(item)
        {
            // MSRawItem uses an as-cast, so an item of another type gives null here and the
            // wrapper constructor throws ArgumentNullException.
            m_MetadataWrapper = new MSRawMetadataWrapper(MSRawItem);
            FirstWrittenFilePosition = -1;
            LastWrittenFilePosition = -1;
            WasFinishedBefore = false;
        }

        /// <summary>
        /// Copy constructor behind Copy. It casts the new item directly, clones the old wrapper's
        /// parts and resets both write positions to -1. WasFinishedBefore records whether the
        /// copied metadata was already finished.
        /// </summary>
        internal MSRawItemData(MSRawItemData data, DataItem item)
            : base(data, item)
        {
            m_MetadataWrapper = new MSRawMetadataWrapper(data.MetadataWrapper, (MSRawItem)item);
            FirstWrittenFilePosition = -1;
            LastWrittenFilePosition = -1;
            WasFinishedBefore = m_MetadataWrapper.IsFinished;
        }

        [CanBeNull]
        internal MSRawItem MSRawItem
        {
            get
            {
                return Item as MSRawItem;
            }
        }

        internal IDataSource RawFileDataSource { get; set; }

        internal string FileId { get; set; }

        internal byte[] RawFileHash { get; set; }

        internal System.IO.FileInfo TempFileInfo { get; set; }

        public MSRawMetadataWrapper MetadataWrapper
        {
            get
            {
                return m_MetadataWrapper;
            }
        }

        internal long FirstWrittenFilePosition { get; set; }
        internal long LastWrittenFilePosition { get; set; }
        internal bool WasFinishedBefore { get; set; }

        internal override ItemData Copy(DataItem newItem)
        {
            return new MSRawItemData(this, newItem);
        }

        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);

            // The existing database part is passed in and the return value is ignored, so the read
            // must fill that instance; the wrapper keeps that part in a readonly field, which
            // cannot be replaced.
            source.ReadObject<MSRawMetadataDatabasePart>(metadatawrapper_serializationId, m_MetadataWrapper.DatabasePart, true);
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);

            target.WriteObject(metadatawrapper_serializationId, m_MetadataWrapper.DatabasePart);
        }

        /// <summary>
        /// Hashes the same database part that WriteTo stores, so the hash follows only the
        /// persisted metadata.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            writer.WriteObject(m_MetadataWrapper.DatabasePart);
        }
    }
}
