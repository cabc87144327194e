using System;
using System.Collections;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    /// <summary>
    /// Maps a processing method's detection settings, adding the parameter name to the fields
    /// filled by the base mapper.
    /// </summary>
    internal class DetectionSettingTransferMapper : DetectionSettingBaseTransferMapper
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DetectionSettingTransferMapper()
            : base(ItemTypeId.DetectionSetting)
        {
        }

        /// <summary>
        /// Get item list. Used with Transfer with child transfers. Without child transfers
        /// you only need item type id.
        /// </summary>
        /// <param name="data">processing method (or BatchDetails) item</param>
        /// <returns>detection setting list</returns>
        public override IList GetItemList(ItemData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            ProcessingMethodData method = data as ProcessingMethodData;

            if (method == null)
            {
                throw new ArgumentException(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(ProcessingMethodData)));
            }

            return method.DetectionSettings;
        }

        /// <summary>
        /// Creates the version transfer data to transfer from the database.
        /// </summary>
        /// <param name="simpleItem">Simple item.</param>
        /// <param name="createTxn">Create transaction.</param>
        /// <param name="invalidateTxn">Invalidate transaction.</param>
        /// <param name="createTxnNumber"> Transacation number of the create transaction </param>
        /// <param name="invalidateTxnNumber"> Transacation number of the invalidate transaction </param>
        /// <returns>detection setting version transfer data</returns>
        public override SimpleVersionTransferData CreateVersionTransferData(ISimpleItem simpleItem, ITransactionLogEntry createTxn, ITransactionLogEntry invalidateTxn, long createTxnNumber, long invalidateTxnNumber)
        {
            // The base fills the shared fields on the record made by
            // CreateEmptyVersionTransferData below, so that override must stay a
            // DetectionSettingTransferData for the cast and the parameter name assignment to work.
            SimpleVersionTransferData transferData = base.CreateVersionTransferData(simpleItem, createTxn, invalidateTxn, createTxnNumber, invalidateTxnNumber);
            DetectionSettingTransferData transferItemData = transferData as DetectionSettingTransferData;

            IDetectionSetting detectionSetting = simpleItem as IDetectionSetting;
            // The item must implement IDetectionSetting, otherwise the cast gives null and this
            // line throws.
            transferItemData.ParameterName = detectionSetting.ParameterName;
            return transferItemData;
        }

        /// <summary>
        /// Create empty version transfer data
        /// </summary>
        /// <returns>DetectionSettingTransferData</returns>
        protected override SimpleVersionTransferData CreateEmptyVersionTransferData()
        {
            return new DetectionSettingTransferData();
        }
    }
}
