/*
 * Defines the report table for unidentified peak groups on top of IntegrationReportTableBase. It
 * supplies the table's identity (TableId and a short name), builds its four property pages and its
 * ribbon tab, limits extra header rows to the channel row and reports that data trending is not
 * supported. SetDefaultUnidentifiedPeakGroupTableProperties writes the starting properties;
 * ReportTableCreator calls it right after constructing a table. For serialization,
 * GetInternalKnownTypes returns a cached list that contains IntegrationReportTableData.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.ComponentTable;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Tube;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.UnidentifiedPeakGroup
{
    /// <summary>
    /// The KnownTypes string names the static method GetInternalKnownTypes below, so renaming one
    /// requires renaming the other.
    /// </summary>
    [CmDataContract(KnownTypes = "GetInternalKnownTypes")]
    internal class ReportTable : IntegrationReportTableBase
    {
        #region Fields

        /// <summary>
        /// Returned as TableType and also as ReportTableCreator.ObjectTypeID, which ties the
        /// creator to this table kind.
        /// </summary>
        public const string TableId = "unidentified_peak_group";

        /// <summary>
        /// Filled on the first call to GetInternalKnownTypes and reused after that.
        /// </summary>
        private static List<Type> m_KnownTypes;

        #endregion

        #region Public Properties

        protected override string TableType
        {
            get { return TableId; }
        }

        protected override string ShortTableName
        {
            get { return Resources.SHORT_TABLE_NAME_UNIDENTIFIED_PEAK_GROUP_TABLE; }
        }

        #endregion

        #region Trending

        public override SupportsDataTrendingResult SupportsDataTrending()
        {
            return SupportsDataTrendingResult.NotSupportedGenerally;
        }

        #endregion

        #region Overide Peak-based Standard Methods

        /// <summary>
        /// Returns true, matching the pages that CreateTableProperties builds.
        /// </summary>
        public override bool HasEditableProperties
        {
            get { return true; }
        }

        protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
        {
            // Every page in this content works against the given command target, not against the
            // table itself.
            var properties = new PropertyWindowContent
            {
                ChangeCommandTarget = commandTarget
            };

            // Only the column page's factory below uses this commands object.
            var commands = new IntegrationReportTableCommands(commandTarget, false);
            properties.SourceName = Resources.RIBBON_TAB_TITLE_UNIDENTIFIED_PEAK_GROUP_TABLE;
            // The sort and filter pages are added by type. The column and header-row pages are
            // added through factory lambdas that build a new page each time they run.
            properties.Add(Resources.PAGE_NAME_UNIDENTIFIED_PEAK_GROUP_TABLE_SORT,
                typeof(CompTableRprtTableSortOptionsDialog),
                HelpTopicId.RepTab_UnidentifiedPeakGroupTable_SortAndGroup);
            properties.Add(Resources.PAGE_NAME_UNIDENTIFIED_PEAK_GROUP_TABLE_FILTER,
                typeof(ExtendedChannelFilterPropertiesDialog),
                HelpTopicId.PROPMENU_UNIDENTIFIED_PEAK_GROUP_FILTER);
            properties.Add(Resources.PAGE_NAME_REPORT_COLUMN,
                () => new ColumnPropertiesPropertyPage {ViewModel = commands},
                HelpTopicId.RepTab_UnidentifiedPeakGroupTable_ReportColumn);
            properties.Add(Resources.PAGE_NAME_HEADER_ROWS,
                () => new RowPropertiesPropertyPage {ChangeCommandTarget = commandTarget},
                HelpTopicId.RepTab_UnidentifiedPeakGroupTable_HeaderRows);
            return properties;
        }

        #endregion

        #region Ribbon

        protected override IReportTableRibbon CreateReportTableRibbon()
        {
            // The ribbon's commands are bound to this table itself, while the property pages use
            // the target passed in.
            var ribbon = new GenericReportTableRibbon(new IntegrationReportTableCommands(this, false))
            {
                InteractiveAccelerator = "TT",
                Title = Resources.RIBBON_TAB_TITLE_UNIDENTIFIED_PEAK_GROUP_TABLE
            };
            // Adds three strips: sort and group, columns, and column properties.
            ribbon.Add(new SortAndGroupRibbonToolStrip());
            ribbon.Add(new ColumnsRibbonToolStrip());
            ribbon.Add(new ColumnPropertiesRibbonToolStrip());
            return ribbon;
        }

        #endregion

        #region Header Rows

        internal override AdditionalHeaderRows GetAvailableAdditionalHeaderRows()
        {
            // Only the channel header row can be added to this table.
            return AdditionalHeaderRows.Channel;
        }

        #endregion

        #region Controlling Data

        /// <summary>
        /// Starting state: not in integration-table mode, every channel selected, the unidentified
        /// peak group table included and the component table and unidentified peaks excluded.
        /// </summary>
        public void SetDefaultUnidentifiedPeakGroupTableProperties()
        {
            Properties.IncludeUnidentifiedPeaks = false;
            Properties.IsIntegrationTableMode = false;
            Properties.ChannelSelection = new TableChannelSelection(TableChannelSelectionMode.AllChannels);
            Properties.IncludeUnidentifiedPeakGroupTable = true;
            Properties.IncludeComponentTable = false;
            Properties.SortByPeakNumber = false;
            // Rows are ordered by this formula, the peak group's start time, because sorting by
            // peak number is turned off just above.
            Properties.SortFormula = "uiPeakGroup.start_time";
        }

        #endregion

        #region Help Topics

        private static IEnumerable<Type> GetInternalKnownTypes()
        {
            if (m_KnownTypes == null)
            {
                m_KnownTypes = new List<Type> {typeof (IntegrationReportTableData)};
            }

            return m_KnownTypes;
        }

        #endregion

    }
}
