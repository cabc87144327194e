/*
 * Exposes a comparison report table's injection settings as view-model members and turns each edit
 * into a change command. Reads go to the table properties or the current columns inherited from
 * IntegrationReportTableCommands. Each writer returns early when no change command target is
 * attached (custom conditions and injection type) or when nothing would change. It then builds a
 * ChangeCommand carrying new and old data and passes it to
 * ChangeCommandTargetLink.TryExecuteCommand. The class also lists the two fixed special injection
 * choices a column can take.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.LogicUtil.Commands;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Comparison
{
    internal class ReportTableCommands :
        IntegrationReportTableCommands,
        IInjectionFilterViewModel,
        IInjectionTypesViewModel,
        ICustomConditionsViewModel,
        IViewModel,
        IObjectWithChangeCommandTarget,
        IInjectionOfColumnViewModel
    {
        /// <summary>
        /// These strings identify the commands built below; each is passed as both of the first two
        /// ChangeCommand arguments.
        /// </summary>
        public const string CommandId_InjectionOfColumn = "InjectionOfColumn";
        public const string CommandId_ChangeIncludeInjectionType = "ChangeIncludeInjectionType";
        public const string CommandId_SetCustomCondition = "SetCustomCondition";

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTableCommands" /> class.
        /// </summary>
        /// <param name="target">The target.</param>
        public ReportTableCommands(IChangeCommandTarget target)
            : base(target, true) { }

        /// <summary>
        /// Queues a command that includes or excludes injections of the given sample type. Without
        /// a target nothing happens, and a value equal to the current setting creates no command.
        /// The old value can be taken as the negation of newValue only because equal values
        /// returned early: for newValue true, the current flag was false, so the pairs are (type,
        /// true) and (type, false).
        /// </summary>
        public void SetFilterInjectionTypes(SampleType sampleType, bool newValue)
        {
            if (ChangeCommandTarget == null)
                return;

            if (TableProperties.InjectionSelection.GetIncludeInjectionType(sampleType) == newValue) return;

            // The sample type fills placeholder 0 of the chosen resource text.
            string name = string.Format(newValue
                ? Resources.COMMAND_NAME_INCLUDE_INJECTION_TYPE_1
                : Resources.COMMAND_NAME_DONT_INCLUDE_INJECTION_TYPE_1, sampleType);
            string description = string.Format(newValue
                ? Resources.COMMAND_NAME_DONT_INCLUDE_INJECTION_TYPE_1
                : Resources.COMMAND_NAME_INCLUDE_INJECTION_TYPE_1, sampleType);
            var useNewValue = Pair.Create(sampleType, newValue);
            var useOldValue = Pair.Create(sampleType, !newValue);
            var command = new ChangeCommand<Pair<SampleType, bool>>(
                CommandId_ChangeIncludeInjectionType, CommandId_ChangeIncludeInjectionType, name, description, useNewValue, useOldValue);
            ChangeCommandTargetLink.TryExecuteCommand(command);
        }

        /// <summary>
        /// Reads the include flag for the sample type straight from the table's injection
        /// selection, without going through a command.
        /// </summary>
        public bool GetFilterInjectionTypes(SampleType sampleType)
        {
            return TableProperties.InjectionSelection.GetIncludeInjectionType(sampleType);
        }


        /// <summary>
        /// Custom conditions round-trip as XML produced by CustomConditionsHelper; the getter
        /// yields null when there are no table properties yet.
        /// </summary>
        public string CustomConditionsXml
        {
            get
            {
                var tableProperties = TableProperties;
                return tableProperties == null
                    ? null
                    : CustomConditionsHelper.Serialize(tableProperties.InjectionSelection.CustomConditions);
            }
            set
            {
                if (ChangeCommandTarget == null)
                    return;
                // The current serialized form is the old value; if both are null or the strings
                // are equal, no command is recorded. string.Equals compares ordinally, so
                // equivalent XML with different formatting still counts as a change.
                string oldValue = CustomConditionsXml;
                if (value == null && oldValue == null || value != null && oldValue != null && value.Equals(oldValue))
                    return;
                var command = new ChangeCommand<string>(
                    CommandId_SetCustomCondition, CommandId_SetCustomCondition, Resources.COMMAND_NAME_SET_CUSTOM_INJECTION_CONDITION, Resources.COMMAND_NAME_SET_CUSTOM_INJECTION_CONDITION, value, oldValue);
                ChangeCommandTargetLink.TryExecuteCommand(command);
            }
        }

        public ISupportDataBaseQuery GetOrCreateSupportDataBaseQueryForCurrentInjectionList()
        {
            return Environment.GetOrCreateSupportDataBaseQueryForCurrentInjectionList();
        }

        /// <summary>
        /// Injection of the selected columns as a MultiValue; each column is cast to
        /// IntegrationReportTableColumn, so a column of another type throws InvalidCastException.
        /// </summary>
        public MultiValue<string> InjectionOfColumn
        {
            get { return GetForCurrentColumns(c => ((IntegrationReportTableColumn)c).Injection); }
            set
            {
                // Only selected columns whose injection differs from value yield entries; with
                // none, no command is created.
                var newDatas = GetChangedPropertyDatas<string>(
                    GetColumns(ColumnSelection), column => ((IntegrationReportTableColumn)column).Injection, value, ColumnProperty.Injection);
                if (newDatas.Length <= 0) return;
                var oldDatas = GetNewPropertyDatas<string>(newDatas, value);

                var command = new ChangeCommand<ColumnPropertyData<string>[]>(
                    CommandId_InjectionOfColumn, CommandId_InjectionOfColumn,
                    Resources.COMMAND_NAME_CHANGE_COLUMN_INJECTION, Resources.COMMAND_NAME_CHANGE_COLUMN_INJECTION,
                    oldDatas, newDatas);
                ChangeCommandTargetLink.TryExecuteCommand(command);
            }
        }

        /// <summary>
        /// Iterator that yields, on each enumeration, the first-injection-with-identified-peak
        /// entry and then the all-injections entry, each pairing a display name with a
        /// ColumnInjectionSelection id.
        /// </summary>
        public IEnumerable<SpecialItem> GetSpecialInjections()
        {
            yield return new SpecialItem(
                Resources.INJECTION_SELECTION_DISPLAY_NAME_FIRST_INJECTION,
                ColumnInjectionSelection.FirstInjectionWithIdentifiedPeakId);
            yield return new SpecialItem(
                Resources.INJECTION_SELECTION_DISPLAY_NAME_ALL_INJECTIONS,
                ColumnInjectionSelection.AllInjectionsId);
        }
    }
}
