/*
 * Maps audit-trail items to version transfer data: the base mapper fills the common version
 * fields, and with full data this class adds the raw-file id and hash plus the start time,
 * instrument and highest severity from the item's AuditTrailData. It marks its type as carrying
 * raw data and replaces the base step that loads all versioned data with one that does nothing.
 */
using System;

using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    internal class AuditTrailTransferMapper : ItemTransferMapper
    {
        public AuditTrailTransferMapper()
            : base(ItemTypeId.AuditTrail)
        {
        }

        /// <summary>
        /// With this empty override, CreateVersionTransferData in full-data mode reads BaseData
        /// without first calling AssureAllVersionedDataLoaded.
        /// </summary>
        protected override void LoadAllVersionedDataForTransfer(DataItem item)
        {
            // Nothing to do here.
        }

        public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo, bool fullData)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            DataItem impl = item as DataItem;
            AuditTrailTransferData result = base.CreateVersionTransferData(item, versionInfo, fullData) as AuditTrailTransferData;

            if (fullData)
            {
                AuditTrailData data = impl.BaseData as AuditTrailData;

                //
                // raw data part
                //

                string rawFileId = String.Empty;
                byte[] rawFileHash = null;

                // HasRawData falls back to TypeHasRawData, which is true here, so unless a
                // subclass overrides HasRawData the item is read as an IRawDataItem; otherwise the
                // id stays empty and the hash null.
                if (HasRawData(item))
                {
                    IRawDataItem rawDataItem = item as IRawDataItem;
                    rawFileId = rawDataItem.FileId;
                    rawFileHash = rawDataItem.RawFileHash;
                }

                result.RawFileId = rawFileId;
                result.RawFileHash = rawFileHash;

                //
                // audit trail part
                //

                result.StartDateTime = data.StartDateTime;
                result.Instrument = data.Instrument;
                result.HighestSeverity = data.HighestSeverity;
            }

            return result;
        }

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new AuditTrailTransferData();
        }

        /// <summary>
        /// Makes the base HasRawData return true for every audit trail item.
        /// </summary>
        protected override bool TypeHasRawData
        {
            get
            {
                return true;
            }
        }
    }
}
