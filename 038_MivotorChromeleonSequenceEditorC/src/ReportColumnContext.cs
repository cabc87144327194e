using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// The report context the report columns of the injection table are evaluated in: the injection on the
    /// selected channel (the chromatogram's categories where the injection has a chromatogram on the channel,
    /// else the injection's). Written from the callers in 038 (the report column values, the column headers,
    /// the formula module's current context).
    /// </summary>
    public class ReportColumnContext : IReportObject
    {
        private readonly IInjectionQueryDataItem m_Query;
        private readonly ICustomFormulaSource m_CustomFormulaSource;

        public ReportColumnContext(IInjectionQueryDataItem query)
            : this(query, null)
        {
        }

        public ReportColumnContext(IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
        {
            m_Query = query;
            m_CustomFormulaSource = customFormulaSource;
        }

        /// <summary>The injection the formulas are evaluated for (null for none).</summary>
        public IInjection Injection { get; set; }

        /// <summary>The channel the formulas are evaluated on (null or empty for the injection alone).</summary>
        public string ChannelName { get; set; }

        /// <summary>Makes the context of <paramref name="injection"/> on <paramref name="channelName"/> (the report column cache's factory).</summary>
        public static IReportObject Create(IInjection injection, string channelName, ICustomFormulaSource customFormulaSource)
        {
            return new ReportColumnContext(null, customFormulaSource) { Injection = injection, ChannelName = channelName };
        }

        public IReportObjectDescription Description
        {
            get { return Inner.Description; }
        }

        public ReportValue GetDefaultValue()
        {
            return Inner.GetDefaultValue();
        }

        public ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            return Inner.GetValue(identifier, arguments);
        }

        /// <summary>The context of the chromatogram on the channel, or of the injection where it has none.</summary>
        private IReportObject Inner
        {
            get
            {
                IChromatogram chromatogram = null;
                if (Injection != null && !string.IsNullOrEmpty(ChannelName))
                {
                    IChannel channel = Injection.TryGetChannel(ChannelName);
                    chromatogram = channel == null ? null : Injection.TryGetChromatogram(channel);
                }
                return chromatogram != null
                    ? (IReportObject)new ChromatogramReportContext(chromatogram, m_Query, m_CustomFormulaSource)
                    : new InjectionReportContext(Injection, m_Query, m_CustomFormulaSource);
            }
        }
    }
}
