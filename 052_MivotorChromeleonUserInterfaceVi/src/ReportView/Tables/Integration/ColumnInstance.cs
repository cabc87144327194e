using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    /// <summary>
    /// One shown copy of an <see cref="IntegrationReportTableColumn"/>: the description, the channel
    /// selection it was expanded with and the chromatogram it shows by default.
    /// </summary>
    internal class ColumnInstance : IColumnInstance<ColumnInstance>
    {
        private readonly IntegrationReportTableColumn m_Description;
        private readonly ColumnChannelSelection m_ChannelSelection;
        private readonly ChromatogramReference m_DefaultChromatogramReference;
        private readonly bool m_IsEllipsis;

        public ColumnInstance(IntegrationReportTableColumn description, ColumnChannelSelection channelSelection, ChromatogramReference defaultChromatogramReference, bool isEllipsis = false)
        {
            if (description == null)
            {
                throw new ArgumentNullException("description");
            }
            m_Description = description;
            m_ChannelSelection = channelSelection ?? description.ChannelSelection;
            m_DefaultChromatogramReference = defaultChromatogramReference;
            m_IsEllipsis = isEllipsis;
        }

        public IntegrationReportTableColumn Description { get { return m_Description; } }

        public ColumnChannelSelection ChannelSelection { get { return m_ChannelSelection; } }

        public ColumnInjectionSelection InjectionSelection { get { return m_Description.InjectionSelection; } }

        public ChromatogramReference DefaultChromatogramReference { get { return m_DefaultChromatogramReference; } }

        public bool IsEllipsis { get { return m_IsEllipsis; } }

        /// <summary>
        /// Set while rendering when the formulas of this instance refer to the table's variables.
        /// </summary>
        public bool ContainsTableVariables { get; set; }

        public bool HasConstantChannelForAllRows { get { return m_ChannelSelection.HasConstantChannelForAllRows; } }

        /// <summary>
        /// The channel of this instance is its own, not the one currently selected in the table.
        /// </summary>
        public bool HasFixedChannel { get { return m_ChannelSelection.Mode != ColumnChannelSelectionMode.SelectedChannel; } }

        public ReportFormula Formula { get { return m_Description.Formula; } }

        public ReportFormula HeaderFormula { get { return m_Description.HeaderFormula; } }

        public ReportFormula UnitFormula { get { return m_Description.UnitFormula; } }

        public ReportFormula InjectionFormula { get { return m_Description.InjectionFormula; } }

        public ReportFormula ChannelFormula { get { return m_Description.ChannelFormula; } }

        public ReportFormula ComponentFormula { get { return m_Description.ComponentFormula; } }

        public Guid DescriptionId { get { return m_Description.ColumnId; } }

        /// <summary>
        /// The peak of the row that this column shows.
        /// </summary>
        public RowPeak SelectPeak(IntegrationReportTableRow row)
        {
            return InjectionSelection.SelectPeak(m_ChannelSelection, m_DefaultChromatogramReference, row);
        }

        public ColumnInstance AsEllipsis()
        {
            return new ColumnInstance(m_Description, m_ChannelSelection, m_DefaultChromatogramReference, true);
        }

        /// <summary>
        /// One instance for each description, in the order of the layout info when one is given.
        /// </summary>
        public static IEnumerable<ColumnInstance> CreateDefaultInstances(ColumnDescriptionList<IntegrationReportTableColumn> descriptions, ColumnInstanceLayoutInfo columnLayoutInfo)
        {
            if (descriptions == null)
            {
                yield break;
            }
            IEnumerable<IntegrationReportTableColumn> ordered = columnLayoutInfo == null
                ? descriptions
                : columnLayoutInfo.Select(id => descriptions.FirstOrDefault(c => c.ColumnId == id)).Where(c => c != null);
            foreach (IntegrationReportTableColumn description in ordered)
            {
                yield return new ColumnInstance(description, description.ChannelSelection, null);
            }
        }
    }
}
