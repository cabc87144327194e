/*
 * Describes a column of a summary report table that may be bound to a fixed peak and may carry a
 * custom formula source. In this class only m_FixedPeak is marked as a data member. Clone goes
 * through the copy constructor, and WriteTo adds the channel and component formulas after the base
 * properties. RequiresComponent decides whether the column's formula needs component data for a
 * given channel.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    [CmDataContract]
    internal class SummaryReportTableColumn : ReportTableColumnHeader
    {
        #region c'tor's
        public SummaryReportTableColumn()
        {
        }
        public SummaryReportTableColumn(ICustomFormulaSource customFormulaSource)
        {
            this.CustomFormulaSource = customFormulaSource;
        }
        public SummaryReportTableColumn(SummaryReportTableColumn other) : base(other)
        {
            // FixedPeak is copied as the same value, without being cloned.
            m_FixedPeak = other.FixedPeak;
            this.CustomFormulaSource = other.CustomFormulaSource;
        }
        #endregion

        #region Properties
        internal bool HasFixedPeak { get { return this.m_FixedPeak != null; } }
        protected ICustomFormulaSource CustomFormulaSource { get; set; }
        internal SummaryReportTablePeakSelection FixedPeak { get { return this.m_FixedPeak; } set { this.m_FixedPeak = value; } }
        #endregion Properties

        #region Cloning
        public override ReportTableColumnHeader Clone()
        {
            return new SummaryReportTableColumn(this);
        }
        #endregion

        #region Formatted Serialization
        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            base.WriteTo(target);
            // These are written after the base properties, under the property names held in the
            // resources.
            target.WriteProperty(Resources.FORMATTED_CHANNEL_HEADER_FORMULA, this.GetChannelFormula());//$NON-NLS-$
            target.WriteProperty(Resources.FORMATTED_COMPONEN_HEADER_FORMULA, this.GetComponentFormula());//$NON-NLS-$
        }
        #endregion Formatted Serialization

        #region MsData-Handling

        public override ICustomFormulaSource GetCustomFormulaSource()
        {
            return this.CustomFormulaSource;
        }

        public override void SetCustomFormulaSource(ICustomFormulaSource source)
        {
            this.CustomFormulaSource = source;
        }


        public bool RequiresComponent(string channelName)
        {
            // The base flag wins. Otherwise the result is true only for a channel named
            // MS_Quantitation, ignoring case, whose formula refers to the category chm, also
            // ignoring case. Example: channel ms_quantitation with a formula that uses category
            // CHM gives true. Channel UV, an empty channel name or a null formula gives false.
            if (this.FormulaRequiresComponent) return true;
            if (ReferenceEquals(this.Formula, null)) return false;
            if (string.IsNullOrEmpty(channelName)) return false;

            var compStringComparer = StringComparer.InvariantCultureIgnoreCase;
            if (!compStringComparer.Equals(channelName, @"MS_Quantitation")) return false;//$NON-NLS$

            return Formula.FindAllReportCategories().Any(category => compStringComparer.Equals(category, @"chm"));
        }
        #endregion

        #region Fields
        [CmDataMember(MemberName = "FixedPeak")]
        private SummaryReportTablePeakSelection m_FixedPeak;
        #endregion Fields
    }
}
