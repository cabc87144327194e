/*
 * Registers the peak identification columns that derived storages such as ComponentStorage share,
 * binding each column to a property path on the transferred item. It also marks these items as
 * link sources that carry custom values.
 */
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    internal abstract class PeakIdentificationStorage : SimpleItemStorage
    {
        /// <summary>
        /// Passes ProcessingMethod as the item type argument to the base constructor for every
        /// derived storage, regardless of the ItemType each subclass reports.
        /// </summary>
        protected PeakIdentificationStorage(CommandManager commandManager, CommonSimpleItemStorage commonStorage)
            : base(commandManager, ItemTypeId.ProcessingMethod, commonStorage)
        {
            // These bindings are added before any derived constructor body runs, so a subclass's
            // own bindings always follow them in ColumnBindings.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationChannelColumn, "Channel"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationGroupColumn, "PeakGroup"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationFactorColumn, "Factor"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationLinkedItemColumn, "LinkedItem"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationDiscretePropertiesColumn, "DiscreteProperties"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationIntegrationTypeColumn, "IntegrationType"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationIntegrationOptionColumn, "IntegrationOption"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationExcludeIstdComponentsColumn, "ExcludeIstdComponents"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationCalibrationModeColumn, "CalibrationMode"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationCurveFitTypeColumn, "CurveFitType"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationPolynomOrderColumn, "PolynomOrder"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationBaseFunctionColumn, "BaseFunction"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationCalibrationWeightColumn, "CalibrationWeight"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationCalibrationZeroTypeColumn, "CalibrationZeroType"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationAverageAllResponseValuesColumn, "AverageAllResponseValues"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationManualC0Column, "ManualC0"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationManualC1Column, "ManualC1"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationManualC2Column, "ManualC2"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationManualC3Column, "ManualC3"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakIdentificationCommentColumn, "Comment"));
        }

        /// <summary>
        /// Every derived storage is a link source. ComponentStorage also makes itself a link
        /// target.
        /// </summary>
        protected override bool IsLinkSource => true;

        /// <summary>
        /// Turns on the base class's custom-value handling for all derived storages.
        /// </summary>
        protected override bool HasCustomValues => true;
    }
}
