/*
 * Component-table variant of the integration report table, serialized as a CM data contract whose
 * known types come from GetInternalKnownTypes. It supplies a property window with sort, channel
 * filter, report column and header row pages, and a ribbon with sort, columns and column-property
 * strips. Both the window and the ribbon are backed by IntegrationReportTableCommands created with
 * false. Loading CM6 data runs the base reader first. It then converts the properties and every
 * column formula from peak-table form to component form.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.ComponentTable
{
    [CmDataContract(KnownTypes = "GetInternalKnownTypes")]
    internal class ComponentTableReportTable :
        IntegrationReportTableBase
    {
        /// <summary>
        /// Returned as TableType.
        /// </summary>
        public const string TableId = "component_table";

        /// <summary>
        /// Cache filled on the first GetInternalKnownTypes call and reused afterwards.
        /// </summary>
        private static List<Type> m_KnownTypes;

        #region implementation of IReportTable
        protected override string TableType
        {
            get { return TableId; }
        }

        public override bool HasEditableProperties
        {
            get { return true; }
        }

        /// <summary>
        /// Builds a fresh window content per call. The report column page shares the one commands
        /// object created here, while the header rows page binds to the command target directly;
        /// both pages are supplied as factories.
        /// </summary>
        protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
        {
            var parameterSetContent = new PropertyWindowContent {
                ChangeCommandTarget = commandTarget
            };

            var commands = new IntegrationReportTableCommands(commandTarget, false);

            parameterSetContent.SourceName = Resources.RIBBON_TAB_TITLE_COMPONENT_TABLE;

            parameterSetContent.Add(
                Resources.PAGE_NAME_COMPONENT_TABLE_SORT_OPTIONS,
                typeof(CompTableRprtTableSortOptionsDialog),
                HelpTopicId.RepTab_ComponentTable_SortAndGroup);

            parameterSetContent.Add(
                Resources.PAGE_NAME_COMPONENT_TABLE_FILTER,
                typeof(ExtendedChannelFilterPropertiesDialog),
                HelpTopicId.RepTab_ComponentTable_Channel);

            parameterSetContent.Add(
                Resources.PAGE_NAME_REPORT_COLUMN,
                () => new ColumnPropertiesPropertyPage {
                    ViewModel = commands
                },
                HelpTopicId.RepTab_ComponentTable_ReportColumn);

            parameterSetContent.Add(
                Resources.PAGE_NAME_HEADER_ROWS,
                () => new RowPropertiesPropertyPage {
                    ChangeCommandTarget = commandTarget
                },
                HelpTopicId.RepTab_ComponentTable_HeaderRows);

            return parameterSetContent;
        }

        /// <summary>
        /// Channel is the only additional header row offered.
        /// </summary>
        internal override AdditionalHeaderRows GetAvailableAdditionalHeaderRows()
        {
            return AdditionalHeaderRows.Channel;
        }
        #endregion implementation of IReportTable

        #region implementation of IReportTableRibbonCreator
        protected override string ShortTableName { get { return Resources.SHORT_TABLE_NAME_COMPONENT_TABLE; } }

        /// <summary>
        /// The ribbon's commands target this table itself, with "TT" as its interactive
        /// accelerator.
        /// </summary>
        protected override IReportTableRibbon CreateReportTableRibbon()
        {
            var rt = new GenericReportTableRibbon(new IntegrationReportTableCommands(this, false));
            rt.InteractiveAccelerator = "TT";
            rt.Title = Resources.RIBBON_TAB_TITLE_COMPONENT_TABLE;
            rt.Add(new SortAndGroupRibbonToolStrip());
            rt.Add(new ColumnsRibbonToolStrip());
            rt.Add(new ColumnPropertiesRibbonToolStrip());
            return rt;
        }
        #endregion

        /// <summary>
        /// Sets the default component table properties.
        /// </summary>
        public void SetDefaultComponentTableProperties()
        {
            // Defaults: unidentified peaks and their group table are left out, all channels are
            // selected with an empty explicit list, and rows sort by component retention time
            // rather than peak number.
            Properties.IncludeUnidentifiedPeaks = false;
            Properties.IsIntegrationTableMode = false;
            Properties.IncludeComponentTable = true;
            Properties.ChannelSelection = new TableChannelSelection(
                TableChannelSelectionMode.AllChannels, new string[] { });
            Properties.IncludeUnidentifiedPeakGroupTable = false;
            Properties.SortByPeakNumber = false;
            Properties.SortFormula = "component.retention_time";
        }

        /// <summary>
        /// Rewrites every column formula in place, for example "peakTab.area" becomes
        /// "component.area"; each occurrence in the string is replaced, not only a leading one.
        /// Every column is cast to IntegrationReportTableColumn.
        /// </summary>
        public void ConvertToComponentTableReportColumnFormulas()
        {
            string formula;
            string newFormula;
            foreach(IntegrationReportTableColumn column in ColumnDescriptions) {
                formula = column.Formula.Formula;
                newFormula = formula.Replace("peakTab.", "component.");
                column.SetFormula(newFormula);
            }
        }

        public override SupportsDataTrendingResult SupportsDataTrending()
        {
            return SupportsDataTrendingResult.NotSupportedGenerally;
        }

        /// <summary>
        /// The order matters: both conversions work on the properties and columns the base reader
        /// has just filled in.
        /// </summary>
        protected override void DeserializeCM6Data(System.Xml.XmlNode node)
        {
            base.DeserializeCM6Data(node);
            Properties.ConvertToComponentTableReportProperties();
            ConvertToComponentTableReportColumnFormulas();
        }

        /// <summary>
        /// Lists IntegrationReportTableData as the extra type the serializer must know; the list is
        /// built once and then returned from the static cache.
        /// </summary>
        private static IEnumerable<Type> GetInternalKnownTypes()
        {
            if(m_KnownTypes == null) {
                m_KnownTypes = new List<Type>();
                m_KnownTypes.Add(typeof(IntegrationReportTableData));
            }
            return m_KnownTypes;
        }
    }
}
