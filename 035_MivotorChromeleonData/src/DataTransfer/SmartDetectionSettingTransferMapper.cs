using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    /// <summary>
    /// Class to transfer processing method smart detection settings to and from 
    /// Chromeleon SQL server content databases.
    /// Used by Chromeleon 7.2 proc methods.
    /// </summary>
    internal class SmartDetectionSettingTransferMapper : DetectionSettingBaseTransferMapper
    {
        /// <summary>
        /// Construction
        /// </summary>
        public SmartDetectionSettingTransferMapper()
            : base(ItemTypeId.ProcessingMethodSmartDetectionSetting)
        {
        }

        /// <summary>
        /// Get the item list of the specified data
        /// </summary>
        /// <param name="data">Processing method data</param>
        /// <returns>Smart detection settings</returns>
        public override IList GetItemList(ItemData data)
        {
            // A null argument is reported separately from a wrong type so callers can tell the two
            // failures apart.
            if (data == null)
                throw new ArgumentNullException("data");

            // Only processing method data carries smart detection settings; any other item data is
            // rejected rather than yielding an empty list.
            ProcessingMethodData procMethodData = data as ProcessingMethodData;
            if (procMethodData == null)
                throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType,
                    typeof(ProcessingMethodData)));

            // The cast assumes the concrete SmartDetection class, because the legacy settings list
            // is read from it and not from the interface.
            return ((SmartDetection)procMethodData.SmartDetection).LegacySmartDetectionSettings;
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
            // The base fills the shared version fields first; this method then adds only the
            // parameter name.
            SimpleVersionTransferData simpleData = base.CreateVersionTransferData(simpleItem,
                createTxn, invalidateTxn, createTxnNumber, invalidateTxnNumber);
            // The as casts assume the empty transfer data below and a smart detection setting
            // item; anything else gives null and fails on the next assignment.
            SmartDetectionSettingTransferData simpleDataItem = simpleData as SmartDetectionSettingTransferData;
            ISmartDetectionSetting detectionSetting = simpleItem as ISmartDetectionSetting;

            simpleDataItem.ParameterName = detectionSetting.ParameterName;
            return simpleDataItem;
        }

        /// <summary>
        /// Create an empty smart detection setting transfer data
        /// </summary>
        /// <returns>New empty smart detection setting transfer data</returns>
        protected override SimpleVersionTransferData CreateEmptyVersionTransferData()
        {
            return new SmartDetectionSettingTransferData();
        }
    }
}
