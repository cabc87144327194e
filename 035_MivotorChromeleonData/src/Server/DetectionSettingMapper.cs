/*
 * Maps detection settings between database rows and objects. The generic base binds five schema
 * columns to property paths: ParameterName directly, and the typed values through UncheckedValue.
 * The concrete mapper returns the list to fill from processing method data and creates
 * DetectionSetting items with their identifiers.
 */
namespace Mivotor.Chromeleon.Data.Server
{
	using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Data.Common;
    using System;
	using System.Collections;
	using System.Globalization;

    internal abstract class DetectionSettingMapperBase<T> : SimpleItemMapper where T : IDetectionSettingBase
    {
        protected DetectionSettingMapperBase(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(T))
        {
            // The second argument is a property path on T; the UncheckedValue segment addresses a
            // member of the typed field, not the field itself.
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DetectionSettingRetentionTimeColumn, "RetentionTime.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DetectionSettingDetectionParameterNameColumn, "ParameterName"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DetectionSettingDetectionParameterValueColumn, "ParameterValue.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DetectionSettingChannelColumn, "Channel.UncheckedValue"));
            this.ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DetectionSettingSampleTypeColumn, "SampleType.UncheckedValue"));
        }
    }

	internal class DetectionSettingMapper : DetectionSettingMapperBase<IDetectionSetting>
	{
		public DetectionSettingMapper(DbConnectionAdapter connectionAdapter)
			: base(connectionAdapter)
		{
		}

		/// <summary>
		/// Null data throws ArgumentNullException, and data that is not ProcessingMethodData throws
		/// ArgumentException. Otherwise the method's own DetectionSettings list is returned.
		/// </summary>
		public override IList GetItemList(ItemData data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			var methodData = data as ProcessingMethodData;
			if (methodData == null)
			{
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(ProcessingMethodData)));
			}

			return methodData.DetectionSettings;
		}

		/// <summary>
		/// Passes the identifiers straight to the DetectionSetting constructor.
		/// </summary>
		protected override ISimpleItem NewItem(Guid id, Guid copiedId, int relativeId)
		{
			return new DetectionSetting(id, copiedId, relativeId);
		}
	}
}
