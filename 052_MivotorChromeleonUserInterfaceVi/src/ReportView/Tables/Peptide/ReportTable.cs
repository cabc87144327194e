/*
 * A peptide report table built on the integration table base. It supplies its id, short name,
 * property pages and ribbon, and swaps in a row comparer that breaks ties by identification group.
 * On the first render of a new table it adds isotope columns. Their number is the largest
 * confirming-peak count among charged components of the current processing method. After every
 * render, it blanks a repeated peptide name, and its retention time, in each row that follows a
 * row with the same name. SetDefaultProperties sets the channel, inclusion and sort defaults that
 * the creator applies before loading columns.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Peptide
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using Data;
    using Mivotor.Chromeleon.Functionality.DataItemUtilities;
    using Mivotor.Common.LogicUtil.Commands;
    using Mivotor.Common.ReportFormula;
    using Mivotor.Common.Serialization;
    using Frame.PropertyWindow;
    using Help;
    using Properties;
    using ReportView.PropertyPages;
    using RibbonControls;
    using Tables.ComponentTable;
    using Tables.Integration;
    using Tables.SharedClasses;
    
    /// <summary>
    /// The KnownTypes string names GetInternalKnownTypes below, which lists
    /// IntegrationReportTableData for serialization.
    /// </summary>
    [CmDataContract(KnownTypes = "GetInternalKnownTypes")]
    internal class ReportTable : IntegrationReportTableBase
    {
        /// <summary>
        /// Also returned as ObjectTypeID by ReportTableCreator, which ties the creator to this
        /// table type.
        /// </summary>
        public const string TableId = "peptide_table";

        private static readonly string s_CreateDynamicColumns = StringHelper.Quote("CreateDynamicColumns");

        /// <summary>
        /// Makes sure the isotope columns are attempted at most once per instance, on the first
        /// DoRender.
        /// </summary>
        private bool m_IsInitialized;

        /// <summary>
        /// Built lazily by GetInternalKnownTypes and kept for the lifetime of the process.
        /// </summary>
        private static List<Type> m_KnownTypes;
        
        internal ReportTable()
        {
        }

        protected override string TableType
        {
            get { return TableId; }
        }

        protected override string ShortTableName
        {
            get { return Resources.SHORT_TABLE_NAME_PEPTIDE_TABLE; }
        }

        public override SupportsDataTrendingResult SupportsDataTrending()
        {
            return SupportsDataTrendingResult.NotSupportedGenerally;
        }

        /// <summary>
        /// Builds four property pages. The sort and filter pages are given as dialog types. The
        /// report-column and header-row pages are built by delegates that capture the same command
        /// target and view model.
        /// </summary>
        protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
        {
            var content = new PropertyWindowContent() { ChangeCommandTarget = commandTarget };

            var viewModel = new IntegrationReportTableCommands(commandTarget, false);

            content.SourceName = Resources.RIBBON_TAB_TITLE_PEPTIDE_TABLE;

            content.Add(Resources.PAGE_NAME_PEPTIDE_TABLE_SORT_OPTIONS,
                      typeof(CompTableRprtTableSortOptionsDialog),
                      HelpTopicId.RepTab_PeptideTable_SortAndGroup);

            content.Add(Resources.PAGE_NAME_PEPTIDE_TABLE_FILTER,
                      typeof(ExtendedChannelFilterPropertiesDialog),
                      HelpTopicId.PeptideTableFilterSettingsDialog);

            content.Add(Resources.PAGE_NAME_REPORT_COLUMN,
                        () => new ColumnPropertiesPropertyPage() { ViewModel = viewModel },
                        HelpTopicId.RepTab_PeptideTable_ReportColumn);

            content.Add(Resources.PAGE_NAME_HEADER_ROWS,
                        () => new RowPropertiesPropertyPage() { ChangeCommandTarget = commandTarget },
                        HelpTopicId.RepTab_PeptideTable_HeaderRows);

            return content;
        }

        protected override IReportTableRibbon CreateReportTableRibbon()
        {
            // The ribbon's commands target this table itself, not an external command target.
            var ribbon = new GenericReportTableRibbon(new IntegrationReportTableCommands(this, false));

            ribbon.InteractiveAccelerator = "TT";
            ribbon.Title = Resources.RIBBON_TAB_TITLE_PEPTIDE_TABLE;
            ribbon.Add(new SortAndGroupRibbonToolStrip());
            ribbon.Add(new ColumnsRibbonToolStrip());
            ribbon.Add(new ColumnPropertiesRibbonToolStrip());

            return ribbon;
        }

        /// <summary>
        /// Called by ReportTableCreator before the default columns are loaded. It selects all
        /// channels with an empty name list and sorts by the peptide.retentionTime formula rather
        /// than by peak number.
        /// </summary>
        public void SetDefaultProperties()
        {
            Properties.IncludePeptideComponents = false;
            Properties.IncludeUnidentifiedPeaks = false;
            Properties.IsIntegrationTableMode = false;
            Properties.IncludeComponentTable = true;
            Properties.ChannelSelection = new TableChannelSelection(TableChannelSelectionMode.AllChannels, new string[0]);
            Properties.IncludeUnidentifiedPeakGroupTable = false;
            Properties.SortByPeakNumber = false;
            // ReportTableRowComparer ignores SortByPeakNumber, so rows are ordered by this
            // formula's result and then by group name.
            Properties.SortFormula = "peptide.retentionTime";
        }

        protected override void DoRender()
        {
            // The flag is set before the attempt, so a failing AddIsotopeColumns is not retried.
            // Any exception is discarded, so the base render still runs.
            if (!m_IsInitialized)
            {
                m_IsInitialized = true;
                // Only new tables get isotope columns; a table that already exists keeps the
                // columns it has.
                if (IsNewTable)
                {
                    try
                    {
                        AddIsotopeColumns();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // Base rendering runs after the columns are added, so new isotope columns render in
            // the same pass.
            base.DoRender();
        }
        
        /// <summary>
        /// Blanking only affects consecutive rows. With names A, A, A, B, the second and third rows
        /// lose their name and retention-time text. This is because lastName keeps the text as read
        /// before blanking. The comparison ignores case and uses the current culture.
        /// </summary>
        protected override void OnEndRender()
        {
            var componentColumnIndex = GetColumnIndexByFormula("peptide.name");
            if (componentColumnIndex >= 0)
            {
                var peakColumnIndex = GetColumnIndexByFormula("peptide.retentionTime");
                var lastName = string.Empty;
                for (int iRow = 0; iRow < NumberOfBodyRows; iRow++)
                {
                    // Renderer rows count header rows first, so the body index is offset by
                    // NumberOfHeaderRows. SetBodyCellValue takes the plain body index.
                    var actualValue = Renderer.GetText(NumberOfHeaderRows + iRow, componentColumnIndex);
                    if (string.Compare(actualValue, lastName, true, CultureInfo.CurrentCulture) == 0)
                    {
                        SetBodyCellValue(iRow, componentColumnIndex, string.Empty);
                        if (peakColumnIndex >= 0)
                        {
                            SetBodyCellValue(iRow, peakColumnIndex, string.Empty);
                        }
                    }
                    lastName = actualValue;
                }
            }
            base.OnEndRender();
        }

        /// <summary>
        /// Returns the index of the first column whose formula text matches, ignoring case, or -1
        /// when no column matches.
        /// </summary>
        private int GetColumnIndexByFormula(string formula)
        {
            var firstPeakName =
                ColumnDescriptions.FirstOrDefault(
                    item => item.Formula != null && string.Compare(item.Formula.Formula, formula, true, CultureInfo.CurrentCulture) == 0);
            var value = -1;
            if (firstPeakName != null)
            {
                var desc = ColumnDescriptions.IndexOf(firstPeakName);
                value = desc.Value;
            }
            return value;
        }

        /// <summary>
        /// Replaces the base comparer with the peptide-specific one defined next to the creator.
        /// </summary>
        protected override IntegrationReportTableRowComparer CreateRowComparer()
        {
            return new ReportTableRowComparer(Properties);
        }

        /// <summary>
        /// One column is produced per isotope number, from 1 to the largest ConfirmingPeakCount.
        /// For example, counts of 2 and 3 give three columns. An existing column whose header
        /// formula equals the quoted header is reused; otherwise a column is inserted. Formula,
        /// unit and number format are overwritten in both cases.
        /// </summary>
        private void AddIsotopeColumns()
        {
            var processingMethod = GetCurrentProcessingMethod();

            if (processingMethod == null)
                return;

            // Get unique list of isotopes, grouping by peak identification group name:

            var identifiedComponents = processingMethod.Components.Where(item => item.Charge.Value.HasValue);

            // Taking the maximum over groups gives the same result as taking it over all charged
            // components, so grouping does not change columnCount.
            var isotopeComponentGroups = identifiedComponents.GroupBy(item => ((IPeakIdentification)item).Group.Value);

            var columnCount = 0;
            // Guards Max, which throws on an empty sequence. With no charged components, no
            // columns are added.
            if (isotopeComponentGroups.Any())
            {
                columnCount =
                    isotopeComponentGroups.Max(list => list.Max(item => ComponentHelper.ConfirmingPeakCount(item)));
            }

            // Starts at the last column and is incremented before each insert, so new columns are
            // appended in isotope order after the existing ones.
            var index = ColumnDescriptions.Count - 1;
            var isotopeColumnCounter = 0;

            for (var i = 0; i < columnCount; i++)
            {
                ++isotopeColumnCounter;
                var headerText = GetIsotopeHeaderText(isotopeColumnCounter);

                var columnDescription =
                    ColumnDescriptions.FirstOrDefault(
                        item => item.HeaderFormula != null && item.HeaderFormula.Formula == headerText);

                if (columnDescription == null)
                {
                    ++index;
                    columnDescription = InsertNewColumn(index);
                    columnDescription.HeaderFormula = new ReportFormula(headerText);
                }

                // For example, isotope 2 gives peptide.isotope(2).massRanges. InvariantCulture
                // keeps the digits fixed regardless of locale.
                var formula = "peptide.isotope(" + isotopeColumnCounter.ToString(CultureInfo.InvariantCulture) + ").massRanges";

                columnDescription.Formula = new ReportFormula(formula);

                columnDescription.UnitFormula = new ReportFormula(@"""m/z""");

                // Body values are shown with five decimal places.
                columnDescription.CachedColumnInformation.BodyNumberFormat = "0.00000";
            }
        }

        /// <summary>
        /// Prefers the context's processing method and falls back to the current sample's. Returns
        /// null when neither is available.
        /// </summary>
        private IProcessingMethod GetCurrentProcessingMethod()
        {
            var processingMethod = ContextHelper.CurrentProcessingMethod;

            if (processingMethod == null)
            {
                var sample = ContextHelper.CurrentSample;

                if (sample != null)
                    processingMethod = sample.TryGetProcessingMethod();
            }

            return processingMethod;
        }

        /// <summary>
        /// The header is quoted with StringHelper.Quote, the same form AddIsotopeColumns compares
        /// against HeaderFormula.Formula when it looks for an existing column.
        /// </summary>
        private static string GetIsotopeHeaderText(int isotopeNumber)
        {
            var header = Resources.IsotopePrefix +  " " + isotopeNumber.ToString(CultureInfo.InvariantCulture);

            return StringHelper.Quote(header);
        }

        private static IEnumerable<Type> GetInternalKnownTypes()
        {
            if (m_KnownTypes == null)
            {
                m_KnownTypes = new List<Type> { typeof(IntegrationReportTableData) };
            }

            return m_KnownTypes;
        }

    }
}
