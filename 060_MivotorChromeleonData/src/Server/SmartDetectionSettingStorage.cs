/*
 * Stores smart detection settings through the shared detection-setting base, adding one binding of
 * the detection parameter name column to the ParameterName property and reporting its item type as
 * SmartDetectionSetting.
 */
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    class SmartDetectionSettingStorage : DetectionSettingStorageBase
    {
        public SmartDetectionSettingStorage(CommandManager commandManager, CommonSimpleItemStorage commonStorage)
            : base(commandManager, commonStorage)
        {
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DetectionSettingDetectionParameterNameColumn,
                                                       "ParameterName"));
        }

        public override ItemTypeId ItemType
        {
            get
            {
                return ItemTypeId.SmartDetectionSetting;
            }
        }
    }
}
