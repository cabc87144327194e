/*
 * Stores processing method versions by extending the generic data item storage with a fixed list
 * of column bindings for the method's settings. It also keeps each version's calibration settings
 * in step through a separate CalibrationStorage. Inserts, updates and deletes all go through the
 * base storage, and each also writes or removes the calibration rows keyed by the version's
 * VersionId. When writing version rows, it appends columns that have no binding, with fixed values
 * that depend on the schema version.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
	internal class ProcessingMethodStorage : DataItemStorage
	{
		/// <summary>
		/// Only calibrationStorage is checked for null here; the other arguments go straight to the
		/// base constructor.
		/// </summary>
		public ProcessingMethodStorage(
			CommandManager commandManager,
			GeneralStorages generalStorages,
			DataItemStorages itemStorages,
			SimpleItemStorages simpleItemStorages,
			VersionCompatibility compatibility,
			CalibrationStorage calibrationStorage
			)
			: base(
				commandManager,
				generalStorages,
				itemStorages,
				simpleItemStorages,
				compatibility
			)
		{
			// Checked before any binding is added, so a failed construction leaves no half-built
			// binding list behind.
			if (calibrationStorage == null)
			{
				throw new ArgumentNullException("calibrationStorage");
			}

			// Set once here and never reassigned, so the calibration calls in the methods below
			// can rely on it being non-null.
			this.CalibrationStorage = calibrationStorage;

			// Each pair is appended to the inherited VersionColumnBindings list in this order,
			// joining a schema column to a property name string.
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodAppearanceColumn, "Appearance"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodAdditionalDataColumn, "AdditionalData"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodMatrixBlankSubtractionEnabledColumn, "MatrixBlankRunSubtractionEnabled"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodRetentionTimeDeterminationColumn, "RetentionTimeDetermination"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodDetectionAlgorithmColumn, "DetectionAlgorithmMode"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodBlankRunSubtractionModeColumn, "BlankRunSubtractionMode"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodInjectVolumeColumn, "InjectVolume"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodReferenceInjectVolumeTypeColumn, "ReferenceInjectVolumeType"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodDeadTimeColumn, "DeadTime"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSecondDetectorColumn, "SecondDetector"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSecondDetectorDelaytimeColumn, "SecondDetectorDelayTime"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodThirdDetectorColumn, "ThirdDetector"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodThirdDetectorDelaytimeColumn, "ThirdDetectorDelayTime"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodCalibrationModeColumn, "CalibrationMode"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodCurveFittingColumn, "CurveFitting"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSeparateCalibrationColumn, "SeparateCalibration"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodScreeningThresholdColumn, "ScreeningThreshold"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodScreeningMatchCriterionColumn, "ScreeningMatchCriterion"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodScreeningRestrictWavelengthRangeColumn, "ScreeningRestrictWavelengthRange"));

			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodScreeningSpectrumDerivativeColumn, "ScreeningSpectrumDerivative"));
			// A wavelength range takes two columns: the Min column is bound to the pair's .First
			// and the Max column to .Second.
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodScreeningWavelengthRangeMinColumn, "ScreeningWavelengthRange.First"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodScreeningWavelengthRangeMaxColumn, "ScreeningWavelengthRange.Second"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVBackgroundSubtractionModeColumn, "UVBackgroundSubtractionMode"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVPeakSpectrumBunchColumn, "UVPeakSpectrumBunch"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVLeftRegionBunchColumn, "UVLeftRegionBunch"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVRightRegionBunchColumn, "UVRightRegionBunch"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVPeakPurityLimitColumn, "UVPeakPurityLimit"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVMatchCriterionColumn, "UVMatchCriterion"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVRestrictWavelengthRangeColumn, "UVRestrictWavelengthRange"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVSpectrumDerivativeColumn, "UVSpectrumDerivative"));
			// The three UV ranges follow the same Min to .First and Max to .Second pattern as the
			// screening range above.
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVFirstRangeMinColumn, "UVFirstRange.First"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVFirstRangeMaxColumn, "UVFirstRange.Second"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVSecondRangeMinColumn, "UVSecondRange.First"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVSecondRangeMaxColumn, "UVSecondRange.Second"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVWavelengthRangeMinColumn, "UVWavelengthRange.First"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodUVWavelengthRangeMaxColumn, "UVWavelengthRange.Second"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionMinimumPeakWidthColumn, "SmartDetectionMinimumPeakWidth"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionConsiderVoidPeakColumn, "SmartDetectionConsiderVoidPeak"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionBaselineNoiseStartTimeColumn, "SmartDetectionBaselineNoiseStartTime"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionBaselineNoiseEndTimeColumn, "SmartDetectionBaselineNoiseEndTime"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionBaselineNoiseAutoRangeColumn, "SmartDetectionBaselineNoiseAutoRange"));

			// The title column is bound to the property named Comment, not to a property named
			// Title.
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodTitleColumn, "Comment"));

			// Each Obsolete column is bound to the same property name as its current counterpart
			// above, so one property value goes to two columns.
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodScreeningRestrictWavelengthRangeColumnObsolete, "ScreeningRestrictWavelengthRange"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionMinimumPeakWidthColumnObsolete, "SmartDetectionMinimumPeakWidth"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionConsiderVoidPeakColumnObsolete, "SmartDetectionConsiderVoidPeak"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionBaselineNoiseStartTimeColumnObsolete, "SmartDetectionBaselineNoiseStartTime"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionBaselineNoiseEndTimeColumnObsolete, "SmartDetectionBaselineNoiseEndTime"));
			this.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcessingMethodSmartDetectionBaselineNoiseAutoRangeColumnObsolete, "SmartDetectionBaselineNoiseAutoRange"));
		}

		#region ItemStorage Members

		public override ItemTypeId ItemType => ItemTypeId.ProcessingMethod;

		/// <summary>
		/// Supplies the concrete transfer type; the casts in InsertVersionsSpecial and
		/// UpdateCurrentVersion assume every version is a ProcessingMethodTransferData like this
		/// one.
		/// </summary>
		protected override VersionTransferData CreateEmptyVersionTransferData() { return new ProcessingMethodTransferData(); }

		#endregion

		#region DataItemStorage Members

		/// <summary>
		/// The base inserts the version rows first, and then all calibration settings from the
		/// batch go to CalibrationStorage in a single Insert call.
		/// </summary>
		public override void InsertVersionsSpecial(IList<VersionTransferData> versions, Version schemaVersion)
		{
			base.InsertVersionsSpecial(versions, schemaVersion);

			// Keyed by VersionId; Dictionary.Add throws ArgumentException if two versions in the
			// batch share an id.
			Dictionary<Guid, IList<CalibrationSettingTransferData>> calibrationsById = new Dictionary<Guid, IList<CalibrationSettingTransferData>>();

			foreach (VersionTransferData version in versions)
			{
				ProcessingMethodTransferData processingMethod = version as ProcessingMethodTransferData;

				// Versions whose CalibrationSettings is null or empty are skipped. Example: three
				// versions with 2 settings, null and 0 settings give a dictionary with one entry
				// holding 2 settings.
				if ((processingMethod.CalibrationSettings != null) && (processingMethod.CalibrationSettings.Count > 0))
				{
					calibrationsById.Add(processingMethod.VersionId, processingMethod.CalibrationSettings);
				}
			}

			// Called even when no version had settings, in which case the dictionary passed in is
			// empty.
			CalibrationStorage.Insert(calibrationsById, schemaVersion);
		}

		#endregion

		#region VersionedItemStorage Members

		/// <summary>
		/// Private, and assigned only in the constructor.
		/// </summary>
		private CalibrationStorage CalibrationStorage
		{
			get;
			set;
		}

		protected override IEnumerable<DataColumn> GetVersionColumns(StatementTypes statementTypes, Version schemaVersion)
		{
			foreach (DataColumn tempColumn in base.GetVersionColumns(statementTypes, schemaVersion))
			{
				yield return tempColumn;
			}
			// After all of the base columns, the two no binding holds, in the order of the values
			// GetVersionValues adds for them: the compare restrictions, then (for schema versions
			// that use it) the column for searching all spectra libraries.
			yield return DatabaseSchema.ProcessingMethodScreeningCompareRestrictionsColumn;
			// The two search columns are checked separately. Each is yielded only when
			// DatabaseSchema.IsUsedBySchema reports it as part of the given schema version.
			if (DatabaseSchema.IsUsedBySchema(DatabaseSchema.ProcessingMethodScreeningSearchInAllSpectraLibrariesColumn, schemaVersion))
			{
				yield return DatabaseSchema.ProcessingMethodScreeningSearchInAllSpectraLibrariesColumn;
			}
			if (DatabaseSchema.IsUsedBySchema(DatabaseSchema.ProcessingMethodScreeningSearchInAllSpectraLibrariesColumnObsolete, schemaVersion))
			{
				yield return DatabaseSchema.ProcessingMethodScreeningSearchInAllSpectraLibrariesColumnObsolete;
			}
		}

		/// <summary>
		/// Produces the base values followed by exactly two more, whatever the schema version.
		/// </summary>
		protected override IEnumerable<object> GetVersionValues(VersionTransferData version, StatementTypes statementTypes, Version schemaVersion)
		{
			foreach (object tempValue in base.GetVersionValues(version, statementTypes, schemaVersion))
			{
				yield return tempValue;
			}
			// Value for the compare restrictions column: always an empty string, not taken from
			// the version.
			yield return string.Empty;
			// Value for the search-all-spectra-libraries column: always false. Example: for a
			// schema that uses only the current search column, the columns are base plus two and
			// the values are base plus two.
			yield return false;
		}

		protected override bool IsLinkSource => true;
		protected override bool HasFields => true;

		/// <summary>
		/// The base updates the current version row first, and then the calibration rows for that
		/// VersionId are replaced.
		/// </summary>
		protected override void UpdateCurrentVersion(ItemTransferData item, VersionTransferData version, SaveOperationContext context, Version schemaVersion)
		{
			base.UpdateCurrentVersion(item, version, context, schemaVersion);

			ProcessingMethodTransferData processingMethod = version as ProcessingMethodTransferData;

			// Deleting before inserting makes the stored settings match the new list, rather than
			// being added to whatever was stored before.
			this.CalibrationStorage.Delete(new[] { version.VersionId });
			// Unlike InsertVersionsSpecial, the settings list is passed on with no null or empty
			// check.
			Dictionary<Guid, IList<CalibrationSettingTransferData>> calibrationsById = new Dictionary<Guid, IList<CalibrationSettingTransferData>>()
			{
				{ version.VersionId, processingMethod.CalibrationSettings }
			};
			this.CalibrationStorage.Insert(calibrationsById, schemaVersion);
		}

		/// <summary>
		/// Calibration rows for the version are removed before the base deletes the version itself;
		/// the base's return string is passed back unchanged.
		/// </summary>
		protected override string DeleteVersion(VersionRecord currentVersion, bool isOnlyVersion, CopiedItemPath basePath, IList<CopiedItemPath> rawDataToKeep, Version schemaVersion)
		{
			this.CalibrationStorage.Delete(new[] { currentVersion.VersionId });
			return base.DeleteVersion(currentVersion, isOnlyVersion, basePath, rawDataToKeep, schemaVersion);
		}

		/// <summary>
		/// Batch form of the delete: calibrations for every id in versionIds are removed first,
		/// then the base deletes the versions, with hint and attempt passed through as given.
		/// </summary>
		protected override void DeleteVersionsSpecial(ICollection<Guid> versionIds, Version schemaVersion, ApplicationHint hint, int attempt)
		{
			this.CalibrationStorage.Delete(versionIds);
			base.DeleteVersionsSpecial(versionIds, schemaVersion, hint, attempt);
		}

		#endregion
	}
}
