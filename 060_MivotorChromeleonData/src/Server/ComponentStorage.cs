/*
 * Stores component rows by binding each component database column to a property path on the
 * transferred item, on top of the peak identification columns the base class registers. GetColumns
 * and GetValues extend the base column and value lists with the peak group start and end time
 * columns, and component rows always fill both with 0.0. The storage reports itself as a link
 * target, in addition to being a link source through its base class.
 */
using System.Collections.Generic;
using System.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    internal class ComponentStorage : PeakIdentificationStorage
    {
        /// <summary>
        /// Each binding pairs a schema column with a property path string that names where the
        /// value lives on the item.
        /// </summary>
        public ComponentStorage(CommandManager commandManager, CommonSimpleItemStorage commonStorage)
            : base(commandManager, commonStorage)
        {
            // The base constructor runs first, so ColumnBindings already holds the shared peak
            // identification bindings and the component bindings are appended after them.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentLeftLimitColumn, "LeftLimit"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentRightLimitColumn, "RightLimit"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentComponentTypeColumn, "ComponentType"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentRetentionIndexColumn, "RetentionIndex"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentConcentrationUnitColumn, "ConcentrationUnit"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentLowerConfidenceLimitColumn, "LowerConfidenceLimit"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentUpperConfidenceLimitColumn, "UpperConfidenceLimit"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentRetentionTimeColumn, "RetentionTime"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentRetentionInterpretationColumn, "RetentionInterpretation"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentIsReferenceComponentColumn, "IsReferenceComponent"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentCheckBestHitsOnlyColumn, "CheckBestHitsOnly"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentCheckMassRatioColumn, "CheckMassRatio"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentWindowWidthColumn, "WindowWidth"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentWindowInterpretationColumn, "WindowInterpretation"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentComponentMatchColumn, "ComponentMatch"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentPreviousRetentionEnabledColumn, "PreviousRetentionEnabled"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentPreviousRetentionOptionColumn, "PreviousRetentionOption"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentPreviousRetentionModeColumn, "PreviousRetentionMode"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentNumberOfInjectionsForAverageValueColumn, "NumberOfInjectionsForAverageValue"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentStandardMethodTypeColumn, "StandardMethodType"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentInternalStandardTypeColumn, "InternalStandardType"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentIsIstdComponentColumn, "IsIstdComponent"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentStandardMethodUseChannelColumn, "StandardMethodUseChannel"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentStandardMethodChannelColumn, "StandardMethodChannel"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentReferenceSpectrumMatchCriterionColumn, "ReferenceSpectrumMatchCriterion"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentReferenceSpectrumRestrictWavelengthRangeColumn, "ReferenceSpectrumRestrictWavelengthRange"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentReferenceSpectrumSpectrumDerivativeColumn, "ReferenceSpectrumDerivative"));
            // The dotted paths address the First and Second members of
            // ReferenceSpectrumWavelengthRange, so the one range value is spread over a minimum
            // column and a maximum column.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentReferenceSpectrumWavelengthRangeMinColumn, "ReferenceSpectrumWavelengthRange.First"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentReferenceSpectrumWavelengthRangeMaxColumn, "ReferenceSpectrumWavelengthRange.Second"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentReferenceSpectrumThresholdColumn, "ReferenceSpectrumThreshold"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentCheckNumberOfRelativeExtremaColumn, "ReferenceSpectrumCheckNumberOfRelativeExtrema"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentRelativeMaximumDeviationColumn, "ReferenceSpectrumRelativeMaximumDeviation"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentCalibrationTypeReadOnlyColumn, "CalibrationTypeReadOnly"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentRetentionReadOnlyColumn, "RetentionReadOnly"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentWindowReadOnlyColumn, "WindowReadOnly"));

            // The bindings below reuse property paths already bound above, so each of these
            // properties maps to two columns. For example, ReferenceSpectrumThreshold feeds both
            // ComponentReferenceSpectrumThresholdColumn and
            // ComponentReferenceSpectrumThresholdColumnObsolete. Changing a path here means
            // changing its partner above as well.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentNumberOfInjectionsForAverageValueColumnObsolete, "NumberOfInjectionsForAverageValue"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentReferenceSpectrumMatchCriterionColumnObsolete, "ReferenceSpectrumMatchCriterion"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentReferenceSpectrumRestrictWavelengthRangeColumnObsolete, "ReferenceSpectrumRestrictWavelengthRange"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentReferenceSpectrumSpectrumDerivativeColumnObsolete, "ReferenceSpectrumDerivative"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentReferenceSpectrumWavelengthRangeMinColumnObsolete, "ReferenceSpectrumWavelengthRange.First"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentReferenceSpectrumWavelengthRangeMaxColumnObsolete, "ReferenceSpectrumWavelengthRange.Second"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentReferenceSpectrumThresholdColumnObsolete, "ReferenceSpectrumThreshold"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentCheckNumberOfRelativeExtremaColumnObsolete, "ReferenceSpectrumCheckNumberOfRelativeExtrema"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ComponentRelativeMaximumDeviationColumnObsolete, "ReferenceSpectrumRelativeMaximumDeviation"));
        }

        /// <summary>
        /// Reports Component as the item type handled here. This is separate from the
        /// ProcessingMethod value that PeakIdentificationStorage passes to its base constructor.
        /// </summary>
        public override ItemTypeId ItemType => ItemTypeId.Component;

        /// <summary>
        /// Yields the base columns unchanged and then the two peak group time columns. Their order
        /// must match the two values that GetValues appends.
        /// </summary>
        protected override IEnumerable<DataColumn> GetColumns(System.Version schemaVersion)
        {
            foreach (var column in base.GetColumns(schemaVersion))
            {
                yield return column;
            }

            yield return DatabaseSchema.PeakGroupStartTimeColumn;
            yield return DatabaseSchema.PeakGroupEndTimeColumn;
        }

        /// <summary>
        /// Yields the base values and then two 0.0 constants, one for each peak group time column
        /// added in GetColumns. Every component row therefore gets a start and end time of 0.0,
        /// whatever the item holds.
        /// </summary>
        protected override IEnumerable<object> GetValues(SimpleVersionTransferData version, System.Version schemaVersion)
        {
            foreach (var value in base.GetValues(version, schemaVersion))
            {
                yield return value;
            }

            // The first 0.0 pairs with PeakGroupStartTimeColumn and the second with
            // PeakGroupEndTimeColumn. Adding or reordering columns in GetColumns needs the same
            // change here.
            yield return 0.0;
            yield return 0.0;
        }

        /// <summary>
        /// Marks components as items that others may link to. Because IsLinkSource is inherited as
        /// true, a component is both a link source and a link target.
        /// </summary>
        protected override bool IsLinkTarget => true;
    }
}
