/*
 * Supplies the database mapper for smart detection settings: it resolves processing method data to
 * the settings list attached to its smart detection item, and builds new setting objects from
 * identity values.
 */
using System;
using System.Collections;
using System.Globalization;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Common;

namespace Mivotor.Chromeleon.Data
{
    internal class SmartDetectionSettingMapper : DetectionSettingMapperBase<ISmartDetectionSetting>
    {
        public SmartDetectionSettingMapper(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter)
        {
        }

        public override IList GetItemList(ItemData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Only ProcessingMethodData is accepted; any other ItemData type fails with
            // ArgumentException. The later cast to SmartDetection throws InvalidCastException if
            // the item is another implementation.
            var pmData = data as ProcessingMethodData;
            if (pmData == null)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(ProcessingMethodData)));
            }

            // Return the data _connected_ to the SmartDetection data item.
            return ((SmartDetection)pmData.SmartDetection).LegacySmartDetectionSettings;
        }

        /// <summary>
        /// The item is built from the three identity values alone.
        /// </summary>
        protected override ISimpleItem NewItem(Guid id, Guid copiedId, int relativeId)
        {
            return new SmartDetectionSetting(id, copiedId, relativeId);
        }
    }
}
