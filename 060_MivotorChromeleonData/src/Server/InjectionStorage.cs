/*
 * Configures DataItemStorage for injection items by adding version columns bound to named values.
 * Most are sample columns such as concentration level, position, inject volume, weight, dilution
 * factor and comment. It reports ItemTypeId.Injection and creates InjectionTransferData as the
 * empty version container. It marks the type both as a link source and as having custom values.
 */
using System;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
	internal class InjectionStorage : DataItemStorage
	{
		public InjectionStorage(CommandManager commandManager, GeneralStorages generalStorages, DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages, VersionCompatibility compatibility) : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
		{
			// Each binding pairs a database column with the name it is exposed under, and is added
			// to the base class's VersionColumnBindings.
			base.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleConcentrationLevelColumn, "ConcentrationLevel"));
			base.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleSampleTypeColumn, "Type"));
			SimpleColumnBinding item = new SimpleColumnBinding(DatabaseSchema.InjectionSampleStatusColumn, "Status");
			base.VersionColumnBindings.Add(item);
			base.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleSamplePositionColumn, "Position"));
			base.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleInjectVolumeColumn, "InjectVolume"));
			// The inject time uses one binding over three columns (the UTC time, the local time
			// and the time-zone offset), all under the single name InjectTime.
			DateTimeOffsetBinding item2 = new DateTimeOffsetBinding(DatabaseSchema.SampleInjectTimeUtcColumn, DatabaseSchema.SampleInjectTimeColumn, DatabaseSchema.SampleInjectTimeTimeZoneOffsetColumn, "InjectTime");
			base.VersionColumnBindings.Add(item2);
			base.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleSpikeGroupColumn, "SpikeGroup"));
			base.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleWeightColumn, "Weight"));
			base.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleDilutionFactorColumn, "DilutionFactor"));
			base.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleIstdAmountColumn, "IstdAmount"));
			base.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleIdentificationColumn, "Identification"));
			base.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleReplicateIdColumn, "ReplicateId"));
			base.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleLockedStatusColumn, "LockedStatus"));
			// The lock transaction is bound through GuidColumnBinding, unlike the simple column
			// bindings around it.
			base.VersionColumnBindings.Add(new GuidColumnBinding(DatabaseSchema.SampleSingleInjectionLockTransactionColumn, "LockTransaction", true));
			SimpleColumnBinding item3 = new SimpleColumnBinding(DatabaseSchema.SampleGuidColumn, "Guid");
			base.VersionColumnBindings.Add(item3);
			base.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleNumberOfReinjectionsColumn, "NumberOfReinjections"));
			// ProcedureSampleCategory is read from a procedure column rather than a sample column.
			base.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcedureSampleCategoryColumn, "ProcedureSampleCategory"));
			base.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleCommentColumn, "Comment"));
		}

		public override ItemTypeId ItemType
		{
			get
			{
				return ItemTypeId.Injection;
			}
		}

		protected override VersionTransferData CreateEmptyVersionTransferData()
		{
			return new InjectionTransferData();
		}

		protected override bool IsLinkSource
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Unlike InjectionQueryStorage, this storage reports that it has custom values.
		/// </summary>
		protected override bool HasCustomValues
		{
			get
			{
				return true;
			}
		}
	}
}
