using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    /// <summary>
    /// Class to transfer processing method unidentified peak group settings to and from 
    /// Chromeleon SQL server content databases.
    /// Used by Chromeleon 72 proc methods.
    /// </summary>
    internal class UnidentifiedPeakGroupTransferMapper : PeakIdentificationTransferMapper
    {
        /// <summary>
        /// Construction
        /// </summary>
        public UnidentifiedPeakGroupTransferMapper()
            : base(ItemTypeId.UnidentifiedPeakGroup)
        {
        }

        /// <summary>
        /// Get the item list of the specified data
        /// </summary>
        /// <param name="data">Processing method data</param>
        /// <returns>Unidentified peak groups</returns>
        public override IList GetItemList(ItemData data)
        {
            // Null and wrong-type inputs raise distinct exceptions, as in the other mappers.
            if (data == null)
                throw new ArgumentNullException("data");

            ProcessingMethodData procMethodData = data as ProcessingMethodData;
            if (procMethodData == null)
                throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType,
                     typeof(ProcessingMethodData)));

            return procMethodData.UnidentifiedPeakGroups;
        }

        /// <summary>
        /// Simple item transfer data with data stored in the specified simple item.
        /// </summary>
        /// <param name="simpleItem">Simple item</param>
        /// <param name="createTxn">Create txn</param>
        /// <param name="invalidateTxn">Invalidate txn</param>
        /// <param name="createTxnNumber">Create txn number</param>
        /// <param name="invalidateTxnNumber">Invalidate txn number</param>
        /// <returns></returns>
        public override SimpleVersionTransferData CreateVersionTransferData(ISimpleItem simpleItem,
            ITransactionLogEntry createTxn, ITransactionLogEntry invalidateTxn,
            long createTxnNumber, long invalidateTxnNumber)
        {
            SimpleVersionTransferData simpleData = base.CreateVersionTransferData(simpleItem,
                createTxn, invalidateTxn, createTxnNumber, invalidateTxnNumber);
            // These casts rely on the base returning this mapper's empty transfer data and on the
            // item being an unidentified peak group.
            UnidentifiedPeakGroupTransferData simpleDataItem = simpleData as UnidentifiedPeakGroupTransferData;
            UnidentifiedPeakGroup peakIdentification = simpleItem as UnidentifiedPeakGroup;

            // Both times must be set: .Value on an unset nullable time throws
            // InvalidOperationException.
            simpleDataItem.StartTime = peakIdentification.StartTime.UncheckedValue.Value;
            simpleDataItem.EndTime = peakIdentification.EndTime.UncheckedValue.Value;

            return simpleDataItem;
        }

        /// <summary>
        /// Create an empty unidentified peak group transfer data
        /// </summary>
        /// <returns>New empty unidentified peak group transfer data</returns>
        protected override SimpleVersionTransferData CreateEmptyVersionTransferData()
        {
            return new UnidentifiedPeakGroupTransferData();
        }

        /// <summary>
        /// Gets custom field value collections from data.
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>Pairs of custom field collection name and value collection.</returns>
        protected override IEnumerable<KeyValuePair<string, ICustomFieldValueCollection>>
            GetCustomFieldValueCollections(object data)
        {
            // Null is rejected before the type check so each failure gets its own exception.
            if (data == null)
                throw new ArgumentNullException("data");

            // The peak must also implement ICustomFieldCompatible, or the cast in the yield throws
            // InvalidCastException.
            IPeakIdentification peak = data as IPeakIdentification;
            if (peak == null)
                throw new ArgumentException(String.Format(CultureInfo.CurrentCulture,
                    ErrorMessages.UnexpectedParameterType, typeof(IPeakIdentification)));

            // The key names the custom field collection this record's values are stored under, so
            // it must match what readers look up.
            yield return new KeyValuePair<string, ICustomFieldValueCollection>(
                "UnidentifiedPeakGroups.CustomFieldCollection", peak.CustomFieldValues);
        }
    }
}
