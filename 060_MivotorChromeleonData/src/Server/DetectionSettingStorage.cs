/*
 * Binds detection setting fields to database columns for a simple-item storage. The abstract base
 * registers the retention time, parameter value, channel and sample type columns. The concrete
 * class adds the parameter name column and reports DetectionSetting as its item type.
 */
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
	/// Storage implementation for detection setting items.
	/// </summary>
    internal class DetectionSettingStorage : DetectionSettingStorageBase
    {
        public DetectionSettingStorage(CommandManager commandManager, CommonSimpleItemStorage commonStorage)
            : base(commandManager, commonStorage)
        {
            // The base constructor runs first, so this parameter-name binding is the fifth entry
            // in ColumnBindings, after the four bindings added by the base.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DetectionSettingDetectionParameterNameColumn, "ParameterName"));
        }

		public override ItemTypeId ItemType
		{
			get { return ItemTypeId.DetectionSetting; }
		}
    }

    /// <summary>
    /// Base storage implementation for detection setting items.
    /// </summary>
    internal abstract class DetectionSettingStorageBase : SimpleItemStorage
    {
        /// <summary>
        /// The four bindings added here are shared by any subclass, which then adds its own columns
        /// after them.
        /// </summary>
        protected DetectionSettingStorageBase(CommandManager commandManager, CommonSimpleItemStorage commonStorage) : base(commandManager, ItemTypeId.ProcessingMethod, commonStorage)
        {
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DetectionSettingRetentionTimeColumn, "RetentionTime"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DetectionSettingDetectionParameterValueColumn, "ParameterValue"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DetectionSettingChannelColumn, "Channel"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DetectionSettingSampleTypeColumn, "SampleType"));
        }
    }
}
