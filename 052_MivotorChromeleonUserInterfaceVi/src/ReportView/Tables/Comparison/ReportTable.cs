/*
 * A comparison report table built on the integration report table: it fixes its table id, header
 * row count and initial column injection choice, builds its ribbon and property window pages, and
 * handles three extra change commands that edit per-column injections, included injection types
 * and custom query conditions. Each of the three applies its change and then records the command
 * in the environment's undo/redo history. Data trending and injection autorepeat are refused.
 * Sheet row height and visibility events are watched so that showing or hiding the injection
 * header row in the sheet is copied into the VisibleAdditionalHeaderRows property, followed by a
 * status change notification.
 */
#region Using

using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Frame = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Comparison
{
    /// <summary>
    /// KnownTypes names the private static GetInternalKnownTypes method below as a string, so
    /// renaming that method means changing this string too; the method simply passes on the
    /// known-type list of IntegrationReportTableBase.
    /// </summary>
    [CmDataContract(KnownTypes = "GetInternalKnownTypes")]
    internal class ReportTable : IntegrationReportTable
    {
        #region Class public variables

        /// <summary>
        /// This id is also what the TableType property returns for this table.
        /// </summary>
        public const string TableId = "comparison";
        #endregion

        #region Properties

        protected override string TableType { get { return TableId; } }

        protected override string ShortTableName
        {
            get { return Resources.SHORT_TABLE_NAME_COMPARISON_TABLE; }
        }

        /// <summary>
        /// New tables start with each column bound to the first injection that has an identified
        /// peak id.
        /// </summary>
        internal override string InitialColumnInjectionSelection
        {
            get { return ColumnInjectionSelection.FirstInjectionWithIdentifiedPeakId; }
        }

        #endregion

        #region Constructor

        public ReportTable()
            : base(true)
        {

        }

        #endregion

        #region Implementation of DefaultTable

        /// <summary>
        /// Only the injection and channel header rows are offered here; they are combined as flags,
        /// so callers test them bitwise.
        /// </summary>
        internal override AdditionalHeaderRows GetAvailableAdditionalHeaderRows()
        {
            return AdditionalHeaderRows.Injection | AdditionalHeaderRows.Channel;
        }

        protected override int NumberOfHeaderRows
        {
            get { return 4; }
        }

        /// <summary>
        /// The ribbon's commands wrap this table directly, while the property pages below wrap the
        /// given command target; the tool strips appear in the order they are added.
        /// </summary>
        protected override IReportTableRibbon CreateReportTableRibbon()
        {
            var ribbon = new GenericReportTableRibbon(new ReportTableCommands(this));

            ribbon.InteractiveAccelerator = "TI";
            ribbon.PrinterLayoutAccelerator = "TT";
            ribbon.Title = Resources.RIBBON_TAB_TITLE_COMPARISON_TABLE;

            ribbon.Add(new InjectionFilterRibbonToolStrip());
            ribbon.Add(new PeakCriteriaRibbonToolStrip());
            ribbon.Add(new SortAndGroupRibbonToolStrip());
            ribbon.Add(new ColumnsRibbonToolStrip());
            ribbon.Add(new ColumnPropertiesRibbonToolStrip());
            ribbon.Add(new LinkOptionsRibbonToolStrip());

            return ribbon;
        }

        public override bool HasEditableProperties
        {
            get { return true; }
        }

        /// <summary>
        /// Most pages are added as factory lambdas, and the channel page as a type, instead of
        /// ready-made controls. All the lambdas that need commands share one ReportTableCommands
        /// built on commandTarget, so edits from any page go through the same target. The link
        /// settings page picks its help topic from InteractiveMode.
        /// </summary>
        protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
        {
            var content = new PropertyWindowContent
            {
                ChangeCommandTarget = commandTarget
            };

            var commands = new ReportTableCommands(commandTarget);

            content.SourceName = Resources.RIBBON_TAB_TITLE_COMPARISON_TABLE;

            content.Add(
                Resources.PAGE_NAME_COMPARISON_TABLE_FILTER_INJECTIONS,
                () => new SummaryReportTableInjectionFilterDialog { CommandInterface = commands },
                HelpTopicId.ReportViewComparisonTableFilteringDialog);

            content.Add(
                Resources.PAGE_NAME_INTEGRATION_TABLE_CHANNEL,
                typeof(IntegrationReportTableChannelDialog),
                HelpTopicId.RepTab_Comparison_Channel);

            content.Add(
                Resources.PAGE_NAME_INTEGRATION_TABLE_PEAK_CRITERIA,
                () => new IntegrationReportTablePeakFilterDialog { CommandInterface = commands },
                HelpTopicId.RepTab_Comparison_FilterPeaks);

            content.Add(
                Resources.PAGE_NAME_INTEGRATION_TABLE_GROUPING_OPTIONS,
                () => new IntegrationReportTableGroupingOptionsDialog
                {
                    ChangeCommandTarget = commandTarget,
                    DataItemName = Resources.OPTION_NAME_GROUP_COLUMNS_BY_INJECTION,
                    Environment = Environment
                },
                HelpTopicId.RepTab_Comparison_SortAndGroup);

            content.Add(
                Resources.PAGE_NAME_REPORT_COLUMN,
                () => new ColumnPropertiesPropertyPage { ViewModel = commands },
                HelpTopicId.RepTab_Comparison_ReportColumn);

            content.Add(
                Resources.PAGE_NAME_HEADER_ROWS,
                () => new RowPropertiesPropertyPage { ChangeCommandTarget = commandTarget },
                HelpTopicId.RepTab_Comparison_HeaderRows);

            content.Add(
                ChromatogramLinkSettingsControl.PageCaption,
                () => new ChromatogramLinkSettingsControl() { ChangeCommandTarget = commandTarget },
                InteractiveMode ? ChromatogramLinkSettingsControl.HelpTopicId_DataProcessing : ChromatogramLinkSettingsControl.HelpTopicId_ReportDesigner);

            return content;
        }

        /// <summary>
        /// Handles the three command ids this table adds, and passes every other id to the base
        /// class. The casts assume each id arrives with its matching payload type; a command with a
        /// different payload throws InvalidCastException. Each branch returns right after recording
        /// its undo entry, so base.Execute is not also run for these ids.
        /// </summary>
        public override void Execute(IChangeCommand command)
        {
            if (command.CommandId == "InjectionOfColumn")
            {
                SetInjectionOfColumn((ChangeCommand<ColumnPropertyData<string>[]>)command);
                Environment.UndoRedo.AddCommand(command, this);
                return;
            }

            if (command.CommandId == "ChangeIncludeInjectionType")
            {
                // First holds the sample type and Second whether injections of that type are
                // included; WithInjectionType returns a new selection, which replaces the stored
                // one.
                var value = ((ChangeCommand<Pair<SampleType, bool>>)command).Value;
                Properties.InjectionSelection = Properties.InjectionSelection.WithInjectionType(value.First, value.Second);
                Environment.UndoRedo.AddCommand(command, this);
                return;
            }
            if (command.CommandId == "SetCustomCondition")
            {
                // The command carries the conditions as a string, which is turned back into a
                // query model against the support database query for the current injection list.
                IInjectionQueryDataModel value = CustomConditionsHelper.Deserialize(Environment.GetOrCreateSupportDataBaseQueryForCurrentInjectionList(), ((ChangeCommand<string>)command).Value);

                Properties.InjectionSelection = Properties.InjectionSelection.WithCustomConditions(value);
                Environment.UndoRedo.AddCommand(command, this);
                return;
            }
            base.Execute(command);
        }

        /// <summary>
        /// Only entries whose Type is Injection are applied, by their ColumnIndex into
        /// ColumnDescriptions; other entries are skipped. For example, entries {column 2,
        /// Injection} and {column 0, some other type} change only column 2. The table is
        /// re-rendered and the event raised once after the loop, even when no entry matched.
        /// </summary>
        private void SetInjectionOfColumn(ChangeCommand<ColumnPropertyData<string>[]> command)
        {
            ColumnPropertyData<string>[] properties = command.Value;
            foreach (ColumnPropertyData<string> property in properties)
            {
                if (property.Type != ColumnProperty.Injection)
                {
                    continue;
                }
                ColumnDescriptions[property.ColumnIndex].Injection = property.Value;
            }
            Render();
            RaiseSelectedColumnSettingsChangedEvent();
        }

        /// <summary>
        /// Must list the same three ids that Execute handles itself; any other id is decided by the
        /// base class.
        /// </summary>
        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            switch (command.CommandId)
            {
                case "InjectionOfColumn":
                case "ChangeIncludeInjectionType":
                case "SetCustomCondition":
                    return MayExecuteResult.Yes;
            }

            return base.MayExecute(command);
        }

        public override SupportsDataTrendingResult SupportsDataTrending()
        {
            return SupportsDataTrendingResult.NotSupportedGenerally;
        }

        /// <summary>
        /// Injection repeating and grouping return false; every other autorepeat type returns true.
        /// </summary>
        public override bool SupportsAutorepeating(AutorepeatType autorepeatType)
        {
            switch (autorepeatType)
            {
                // Autorepeat over injections is refused (the table compares the injections
                // itself); every other autorepeat type is allowed.
                case AutorepeatType.RepeatInjections:
                case AutorepeatType.GroupInjections:
                    return false;
                default:
                    return true;
            }
        }

        #region Selecting table rows/columns and showing selection properties

        /// <summary>
        /// After the base handling, this can only switch the injection header row on, never off.
        /// When the changed range has sub-ranges, only the first one is checked; otherwise the
        /// whole range is used. Both ends are converted to renderer rows before comparing with
        /// InjectionRowNumber. Example: renderer rows 1 to 3 with InjectionRowNumber 2 go on; rows
        /// 3 to 5 return early.
        /// </summary>
        protected override void OnSheetRowHeightChanged(object sender, RowHeightChangedEventArgs e)
        {
            base.OnSheetRowHeightChanged(sender, e);

            int row0;
            int row1;
            bool visivlyChanged = false;

            if (e.Range.SubRanges.Any())
            {
                row0 = Renderer.SheetRowToRendererRow(e.Range.SubRanges.First().Top);
                row1 = Renderer.SheetRowToRendererRow(e.Range.SubRanges.First().Bottom);
            }
            else
            {
                row0 = Renderer.SheetRowToRendererRow(e.Range.Top);
                row1 = Renderer.SheetRowToRendererRow(e.Range.Bottom);

            }
            // Check if row range (of height changes) include injection row. 
            // If not, return. In this way additional headerrow properties will not changed.
            if (row0 > InjectionRowNumber || row1 < InjectionRowNumber)
            {
                return;
            }

            int row = Renderer.RendererRowToSheetRow(InjectionRowNumber);

            // The height is read from the injection row itself, not from the event, so a positive
            // height means the row now shows in the sheet while the property still marks it
            // hidden.
            double height = Renderer.Sheet.GetRowHeight(row);

            if (height > 0 && !IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Injection))
            {
                Properties.VisibleAdditionalHeaderRows |= AdditionalHeaderRows.Injection;
                visivlyChanged = true;
            }

            if (visivlyChanged)
            {
                OnStatusChanged(new StatusChangedEventArgs("SetVisibleAdditionalHeaderRows"));
            }
        }

        /// <summary>
        /// The changed rows cover renderer rows row0 up to, but not including, row0 + NumberOfRows.
        /// Example: row0 1 with 2 rows covers rows 1 and 2, so an InjectionRowNumber of 3 returns
        /// early because 1 + 2 &lt;= 3.
        /// </summary>
        protected override void OnSheetRowsVisibilityChanged(object sender, RowsVisibilityChangedEventArgs e)
        {
            base.OnSheetRowsVisibilityChanged(sender, e);

            int row0 = Renderer.SheetRowToRendererRow(e.FirstRow);
            if (row0 > InjectionRowNumber || row0 + e.NumberOfRows <= InjectionRowNumber)
            {
                return;
            }

            bool visivlyChanged = false;

            if (e.RowsVisible)
            {
                if (!IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Injection))
                {
                    Properties.VisibleAdditionalHeaderRows |= AdditionalHeaderRows.Injection;
                    visivlyChanged = true;
                }
            }
            else
            {
                if (IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Injection))
                {
                    // XOR clears the injection flag here because this branch runs only when the
                    // flag is already set; other header row flags are left as they were.
                    Properties.VisibleAdditionalHeaderRows ^= AdditionalHeaderRows.Injection;
                    visivlyChanged = true;
                }
            }

            // The status change is raised only when the property actually changed, so repeated
            // events with no effect stay silent.
            if (visivlyChanged)
            {
                OnStatusChanged(new StatusChangedEventArgs("SetVisibleAdditionalHeaderRows"));
            }
        }
        #endregion

        /// <summary>
        /// Resets the channel selection to a new default and switches injection selection to
        /// summary-injection mode.
        /// </summary>
        internal void SetDefaultComparisonTableProperties()
        {
            Properties.ChannelSelection = new TableChannelSelection();
            Properties.InjectionSelection = new TableInjectionSelection(TableInjectionSelectionMode.SummaryInjections);
        }

        private static IEnumerable<System.Type> GetInternalKnownTypes()
        {
            return IntegrationReportTableBase.GetKnownTypes();
        }

        #endregion
    }
}
