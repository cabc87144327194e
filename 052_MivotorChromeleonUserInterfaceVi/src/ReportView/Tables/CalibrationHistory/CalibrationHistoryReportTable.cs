/*
 * Report table, built on the summary table, that shows calibration history for the currently
 * selected injection. Its injections come from the calibration settings that the injection's
 * processing method generates, and each becomes one InjectionChannels entry. It supplies its own
 * ribbon with four tool strips, a property window with four pages, and rules for which autorepeat
 * modes apply. When the selected sample changes, it marks its dependencies as changed and renders
 * again. It reports the current injection's single-injection lock time as its date threshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.CalibrationHistory
{
    /// <summary>
    /// CalibrationHistoryReportTable is the user interface component
    /// that presents the data of calibration report table, for 
    /// viewing and editing.This is the primary user interface visible
    /// to the user.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    class CalibrationHistoryReportTable : SummaryReportTable
    {
        #region Construction
        /// <summary>
        /// The creator returns this id as its object type id, and the ribbon id is this id with
        /// "ribbon:" in front.
        /// </summary>
        public const string TableId = "calibration_history";
        public const string RibbonId = "ribbon:" + TableId;
        /// <summary>
        /// Filled on first use by GetKnownTypes, which the CmDataContract attribute names as the
        /// source of extra known types.
        /// </summary>
        private static List<Type> s_KnownTypes = null;

        public CalibrationHistoryReportTable()
            : base(true)
        {
        }
        #endregion

        #region Properties
        protected override string TableType
        {
            get { return TableId; }
        }

        /// <summary>
        /// Returns an empty sequence when no sample is selected, or when neither the sample nor a
        /// parent yields a processing method. Otherwise it yields one InjectionChannels per
        /// calibration setting. The Select is lazy, so the entries are created only when the caller
        /// enumerates them.
        /// </summary>
        protected override IEnumerable<InjectionChannels> GetInjections()
        {
            IInjection currentInjection = ContextHelper.CurrentSample;
            if (currentInjection == null)
            {
                return new InjectionChannels[0];
            }

            IProcessingMethod processingMethod = currentInjection.TryGetProcessingMethodOrParent();
            if (processingMethod == null)
            {
                return new InjectionChannels[0];
            }

            IList<ICalibrationSetting> calSettings = processingMethod.Calibration.GenerateCalibrationSettings(currentInjection);
            return calSettings.Select(c => new InjectionChannels(c.Injection));
        }

        /// <summary>
        /// Reuses the sort and group, columns, column properties and link options tool strips,
        /// added in this order, with the summary table commands behind the ribbon.
        /// </summary>
        protected override IReportTableRibbon CreateReportTableRibbon()
        {
            var ribbon = new GenericReportTableRibbon(new SummaryReportTableCommands(this))
            {
                InteractiveAccelerator = "T",
                Title = Properties.Resources.RIBBON_TAB_TITLE_CALIBRATION_HISTORY,
            };

            ribbon.Add(new SortAndGroupRibbonToolStrip());
            ribbon.Add(new ColumnsRibbonToolStrip());
            ribbon.Add(new ColumnPropertiesRibbonToolStrip());
            ribbon.Add(new LinkOptionsRibbonToolStrip());
            return ribbon;
        }

        /// <summary>
        /// Flag combination: only channel and component header rows are offered for this table.
        /// </summary>
        internal override AdditionalHeaderRows GetAvailableAdditionalHeaderRows()
        {
            return AdditionalHeaderRows.Channel | AdditionalHeaderRows.Component;
        }

        public override bool HasEditableProperties
        {
            get { return true; }
        }

        /// <summary>
        /// The grouping options page is registered by its type. The other three pages are built by
        /// factories when called, and each is wired either to this table's commands or to the given
        /// command target.
        /// </summary>
        protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
        {
            var tableProperties = new PropertyWindowContent()
            {
                ChangeCommandTarget = commandTarget,
                SourceName = Properties.Resources.RIBBON_TAB_TITLE_CALIBRATION_HISTORY
            };

            tableProperties.Add(Properties.Resources.PAGE_NAME_SUMMARY_TABLE_GROUPING_OPTIONS,
                typeof(SummaryReportTableGroupingOptionsDialog), HelpTopicId.RepTab_CalibrationHistory_SortAndGroup);
            tableProperties.Add(Properties.Resources.PAGE_NAME_REPORT_COLUMN,
                () => new ColumnPropertiesPropertyPage() { ViewModel = Commands },
            HelpTopicId.RepTab_CalibrationHistory_ReportColumn);
            tableProperties.Add(Properties.Resources.PAGE_NAME_HEADER_ROWS,
                () => new RowPropertiesPropertyPage() { ChangeCommandTarget = commandTarget },
                HelpTopicId.RepTab_CalibrationHistory_HeaderRows);
            tableProperties.Add(ChromatogramLinkSettingsControl.PageCaption,
                () => new ChromatogramLinkSettingsControl() { ChangeCommandTarget = commandTarget },
                GetChromatogramLinkSettingsHelpTopic());

            return tableProperties;
        }

        protected override string ShortTableName
        {
            get { return Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.SHORT_TABLE_NAME_CALIBRATION_HISTORY; }
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// The dependency flag is set before Render, so the render sees that something has changed.
        /// </summary>
        protected override void OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }
        #endregion

        public override SupportsDataTrendingResult SupportsDataTrending()
        {
            return SupportsDataTrendingResult.NotSupportedGenerally;
        }

        /// <summary>
        /// For example, repeating channels returns true unless the table's properties fix a
        /// channel, and repeating injections always returns false. Any type not listed also returns
        /// false.
        /// </summary>
        public override bool SupportsAutorepeating(AutorepeatType autorepeatType)
        {
            switch (autorepeatType)
            {
                case AutorepeatType.RepeatComponents:
                case AutorepeatType.RepeatPeaks:
                case AutorepeatType.GroupInjections:
                case AutorepeatType.GroupChannels:
                    return true;

                case AutorepeatType.RepeatChannels:
                    if (Data.Properties.HasFixedChannel)
                    {
                        return false;
                    }
                    return true;

                case AutorepeatType.RepeatInjections:
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Null when there is no context helper, no current sample, or no single-injection lock
        /// time on that sample.
        /// </summary>
        protected override DateTimeOffset? GetDateTimeThreshold()
        {
            DateTimeOffset? time = null;

            if (ContextHelper != null)
            {
                IInjection injection = ContextHelper.CurrentSample;
                if (injection != null)
                {
                    time = injection.GetTimeOfSingleInjectionLockOrNull();
                }
            }

            return time;
        }

        /// <summary>
        /// Builds the list once and returns the same instance on later calls; it holds only
        /// SummaryReportTableData.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypes == null)
            {
                s_KnownTypes = new List<Type>();
                s_KnownTypes.Add(typeof(SummaryReportTableData));
            }
            return s_KnownTypes;
        }
    }
}
