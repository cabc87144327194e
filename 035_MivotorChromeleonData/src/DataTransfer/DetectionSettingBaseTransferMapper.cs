using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    /// <summary>
    /// Base mapper for detection settings: fills the retention time, parameter value, channel and
    /// sample type shared by all detection setting records.
    /// </summary>
    internal abstract class DetectionSettingBaseTransferMapper : SimpleItemTransferMapper
    {
        /// <summary>
        /// Constructor
        /// </summary>
        protected DetectionSettingBaseTransferMapper(ItemTypeId itemType)
            : base(itemType)
        {
        }

        /// <summary>
        /// Create the version transfer data from the simple item
        /// </summary>
        /// <param name="simpleItem">the simple item</param>
        /// <param name="createTxn">create transaction</param>
        /// <param name="invalidateTxn">invalidate transaction</param>
        /// <param name="createTxnNumber"> Transacation number of the create transaction </param>
        /// <param name="invalidateTxnNumber"> Transacation number of the invalidate transaction </param>
        /// <returns>the created version transfer data</returns>
        public override SimpleVersionTransferData CreateVersionTransferData(ISimpleItem simpleItem, ITransactionLogEntry createTxn, ITransactionLogEntry invalidateTxn, long createTxnNumber, long invalidateTxnNumber)
        {
            SimpleVersionTransferData transferData = base.CreateVersionTransferData(simpleItem, createTxn, invalidateTxn, createTxnNumber, invalidateTxnNumber);
            // The record comes from the derived class's CreateEmptyVersionTransferData, which must
            // return a DetectionSettingTransferDataBase subtype for this cast to be usable.
            DetectionSettingTransferDataBase transferItemData = transferData as DetectionSettingTransferDataBase;

            IDetectionSettingBase detectionSetting = simpleItem as IDetectionSettingBase;

            // Each value is cast to its concrete type to read UncheckedValue; a member of another
            // type gives null here and the next line throws.
            NumericValue retentionTime = detectionSetting.RetentionTime as NumericValue;
            transferItemData.RetentionTime = retentionTime.UncheckedValue;

            NumericValue parameterValue = detectionSetting.ParameterValue as NumericValue;
            transferItemData.ParameterValue = parameterValue.UncheckedValue;

            StringValue channel = detectionSetting.Channel as StringValue;
            transferItemData.Channel = channel.UncheckedValue;

            NumericValue sampleType = detectionSetting.SampleType as NumericValue;
            // The sample type must be set, since Value throws on null, and its number is truncated
            // to int.
            transferItemData.SampleType = (int)sampleType.UncheckedValue.Value;
            return transferItemData;
        }
    }
}
