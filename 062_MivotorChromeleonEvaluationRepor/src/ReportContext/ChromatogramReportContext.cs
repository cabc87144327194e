/*
 * Turns report-formula identifiers into report objects for one chromatogram. The constructor
 * stores the chromatogram, query and custom formula source. Injection and ProcessingMethod are
 * recomputed from the chromatogram on each read. The Description getter builds the category list
 * once through the virtual CreateVariableDescriptions and caches it. GetValue maps a lower-cased
 * identifier, including short aliases, to a fresh report object, then falls back to global
 * functions and finally to an unknown-variable value.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Chromeleon.Evaluation.ReportCategories.CustomFormulas;
using Mivotor.Chromeleon.Evaluation.ReportCategories.General;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Chromeleon.Evaluation.ReportCategories.InstrumentMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
    /// <summary>
    /// Report context for one chromatogram: the chromatogram with its injection, sequence, processing and
    /// instrument method. The peak, peak group and unidentified peak group contexts add their categories on top.
    /// </summary>
    public class ChromatogramReportContext : ReportObjectBase
    {
        /// <summary>
        /// The categories of the context; created by <see cref="CreateVariableDescriptions"/> on first use, to which
        /// the derived contexts add theirs.
        /// </summary>
        protected ReportObjectDescription m_Description;

        public ChromatogramReportContext(IChromatogram chromatogram, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
        {
            Chromatogram = chromatogram;
            Query = query;
            CustomFormulaSource = customFormulaSource;
        }

        public IChromatogram Chromatogram { get; }

        /// <summary>The injection of the chromatogram; null without a chromatogram.</summary>
        public IInjection Injection => Chromatogram?.Injection;

        public IInjectionQueryDataItem Query { get; }

        public ICustomFormulaSource CustomFormulaSource { get; }

        /// <summary>
        /// The null-conditional makes a missing chromatogram or injection give a null method
        /// instead of throwing.
        /// </summary>
        private IProcessingMethod ProcessingMethod => Injection?.TryGetProcessingMethodOrParent();

        public override IReportObjectDescription Description
        {
            get
            {
                // Built on the first read only; later reads return the same cached instance, so
                // overrides of CreateVariableDescriptions run once per context.
                if (m_Description == null)
                {
                    CreateVariableDescriptions();
                }
                return m_Description;
            }
        }

        /// <summary>
        /// The Description getter returns m_Description as it stands after this call, so an
        /// override that skips this base method must assign the field itself.
        /// </summary>
        protected virtual void CreateVariableDescriptions()
        {
            m_Description = new ReportObjectDescription();
            m_Description.AddGeneralCategory();
            m_Description.AddSequenceCategory(Injection);
            m_Description.AddInjectionCategory(Injection);
            m_Description.AddProcessingMethodCategory(ProcessingMethod);
            m_Description.AddInstrumentMethodCategory();
            m_Description.AddChromatogramCategory(Chromatogram);
            m_Description.AddGlobalFunctionsCategory();
            m_Description.AddPreconditionCategory(Chromatogram);
            m_Description.AddAuditTrailCategory(Chromatogram);
            // The sequence is reached through the injection, so a context without a chromatogram
            // passes a null sequence.
            m_Description.AddCustomFormulasCategory(Injection?.Sequence, Query, null, CustomFormulaSource);
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Lower-casing makes matching case-insensitive, so "CHM" and "chm" resolve alike; a
            // null identifier throws here.
            switch (identifier.ToLower())
            {
                // Every call builds a new report object, and paired labels such as "smp" and
                // "injection" are aliases for the same kind of object.
                case "chm":
                    return new ReportValue(new ChromatogramReportObject(Chromatogram, Query, CustomFormulaSource));
                case "smp":
                case "injection":
                    return new ReportValue(new InjectionReportObject(Injection, Query, CustomFormulaSource, null));
                case "qnt":
                case "procmeth":
                    return new ReportValue(new ProcessingMethodReportObject(ProcessingMethod, Injection, Query, CustomFormulaSource));
                case "pgm":
                case "instmeth":
                    return new ReportValue(new InstrumentMethodReportObject(Injection?.InstrumentMethod));
                case "seq":
                    // The "as" cast gives the sequence object null when the injection's parent is
                    // not an ISequence.
                    return new ReportValue(new SequenceReportObject(Injection?.Parent as ISequence));
                case "gen":
                    return new ReportValue(new GeneralReportObject());
                case "audit":
                    return new ReportValue(new AuditTrailReportObject(Chromatogram, null));
                case "precond":
                    return new ReportValue(new PreconditionReportObject(Chromatogram));
                case "cf":
                    // Unlike the other cases, this passes the context itself to the report object.
                    return new ReportValue(new CustomFormulasReportObject(Injection?.Sequence, Query, this, CustomFormulaSource));
                default:
                    // When no global function matches, the unknown-variable exception is wrapped
                    // in a ReportValue and returned rather than thrown.
                    return GlobalFunctionsReportObject.TryGetValue(identifier, arguments)
                           ?? new ReportValue(new UnknownReportVariableException(identifier));
            }
        }
    }
}
