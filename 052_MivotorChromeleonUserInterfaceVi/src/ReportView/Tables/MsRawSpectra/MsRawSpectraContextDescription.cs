/*
 * Describes and supplies the report formula context of an MS raw spectra report table.
 * MsRawSpectraReportContext takes its injection from the peak in the presentation context. It
 * builds an MsRawSpectraContextDescription on first request and caches it until UpdateDescription
 * discards it. The description registers a "table" variable plus the standard variables for the
 * context's injection, processing method, query and custom formula source.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsRawSpectra
{

    #region MsRawSpectraContextDescription

    internal class MsRawSpectraContextDescription : ReportTableContextDescriptionBase
    {
        //------------------------------------
        // Constructors and Destructors
        //------------------------------------
        #region Constructors and Destructors
        internal MsRawSpectraContextDescription(MsRawSpectraReportContext context, IInjectionQueryDataItem query,
                                                ICustomFormulaSource customFormulaSource) :
            base(Resources.NAME_OF_MS_RAW_SPECTRA_TABLE_CONTEXT, (HelpTopicId)806)
        {
            // The "table" variable takes no parameters and uses the neutral group-statistics
            // category.
            var tableDescription = new ReportVariableDescription("table",
                Resources.REPORT_OBJECT_MS_RAW_SPECTRA_TABLE, GroupStatisticsReportCategory.NeutralInstance,
                ReportVariableParameterDescription.NoParameters, 806);
            AddVariableDescription(tableDescription);

            // Without a context, every standard-variable source is passed as null.
            if (context != null)
                AddStandardVariables(context.Injection, context.ProcessingMethod, query, customFormulaSource);
            else
                AddStandardVariables(null, null, null, null);
        }
        #endregion
    }
    #endregion

    #region MsRawSpectraReportContext
    internal class MsRawSpectraReportContext : ReportTableContextBase
    {
        readonly MsRawSpectraReportTable m_Table;
        internal MsRawSpectraReportTable Table { get { return m_Table; } }

        private Mivotor.Common.ReportFormula.Categories.IReportObjectDescription m_Description;

        public MsRawSpectraReportContext(MsRawSpectraReportTable table, Frame.IDataPresentationContext context)
            : base(table)
        {
            m_Table = table;
            // Injection stays unset unless the whole chain from context through peak context data,
            // peak and chromatogram is non-null.
            if (context != null)
            {
                if (context.PeakContextData != null)
                {
                    if (context.PeakContextData.Peak != null)
                    {
                        if (context.PeakContextData.Peak.Chromatogram != null)
                        {
                            Injection = context.PeakContextData.Peak.Chromatogram.Injection;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The custom formula source and query item are fetched only when the description is built.
        /// Later changes to them appear only after UpdateDescription clears the cache.
        /// </summary>
        public override IReportObjectDescription Description
        {
            get
            {
                if (m_Description == null)
                {
                    var customFormulaSource = GetCustomFormulaSource();
                    var injectionQueryDataItem = GetInjectionQueryDataItem();
                    m_Description = new MsRawSpectraContextDescription(this, injectionQueryDataItem, customFormulaSource);
                }
                return m_Description;
            }
        }

        public override void UpdateDescription()
        {
            m_Description = null;
        }

        /// <summary>
        /// Returns null for every identifier, so this context adds no values of its own beyond
        /// those of the base class.
        /// </summary>
        protected override Mivotor.Common.ReportFormula.ReportValue GetAdditionalValue(string identifier, Mivotor.Common.ReportFormula.IReportVariableArguments arguments)
        {
            return null;
        }
    }
    #endregion
}
