/*
 * Converts instrument method item versions into InstrumentMethodTransferData. The common fields
 * come from the base mapper, and a full-data request adds the server, the instrument and the
 * method's blob taken from the item's InstrumentMethodData. The type version is read without
 * loading the item's data, and the comment sent for the item is its title.
 */
using System;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    internal class InstrumentMethodTransferMapper : ItemTransferMapper
    {
        public InstrumentMethodTransferMapper() : base(ItemTypeId.InstrumentMethod)
        {
        }

        public override VersionTransferData CreateVersionTransferData(IDataItem item,
            IDataItemVersionInfo versionInfo, bool fullData)
        {
            if (item == null) throw new ArgumentNullException("item");

            var cmItem = item as DataItem;

            var transferData = base.CreateVersionTransferData(item, versionInfo, fullData) as
                InstrumentMethodTransferData;
            if (fullData)
            {
                // With full data, the item's BaseData is expected to be InstrumentMethodData; this
                // code does no type check before reading its fields.
                var instrumentMethodData = cmItem.BaseData as InstrumentMethodData;

                transferData.Server = instrumentMethodData.Server;
                transferData.Instrument = instrumentMethodData.Instrument;
                transferData.BlobData = instrumentMethodData.BlobData;
            }

            return transferData;
        }

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new InstrumentMethodTransferData();
        }

        protected override Version SafeGetTypeVersion(DataItem item)
        {
            return GetTypeVersionWhenDataNotLoaded(item);
        }

        /// <summary>
        /// Instead of a separate comment field, the title from the InstrumentMethod's Data is what
        /// the transfer gets as the item comment.
        /// </summary>
        protected override string GetItemComment(IDataItem item)
        {
            var cmItem = item as InstrumentMethod;
            return cmItem.Data.Title;
        }
    }
}
