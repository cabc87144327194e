/*
 * Resolves report formula variables for one injection. It maps identifiers for the injection,
 * processing method, instrument method, sequence, general data, audit trail, preconditions and
 * custom formulas to report objects built fresh on each request. The processing and instrument
 * methods are read through Injection every time, so they follow whatever it currently holds. Names
 * that match no case go to the global functions and otherwise come back as an unknown-variable
 * value. The category description is created once on first read, and the macros come from the
 * injection.
 */
#region Using Directives

using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail;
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

#endregion

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
    public class InjectionReportContext : ReportObjectBase, IMacroProvider
    {
        #region Fields

        private IReportObjectDescription m_Description;

        #endregion

        #region Properties

        /// <summary>
        /// The setter is public, but the cached description keeps whatever Injection was current
        /// when Description was first read.
        /// </summary>
        public IInjection Injection { get; set; }

        public IProcessingMethod ProcessingMethod
        {
            // With no injection, this returns null without calling TryGetProcessingMethodOrParent.
            get { return Injection == null ? null : Injection.TryGetProcessingMethodOrParent(); }
        }

        public IInstrumentMethod InstrumentMethod
        {
            get { return Injection == null ? null : Injection.InstrumentMethod; }
        }

        private readonly ICustomFormulaSource m_CustomFormulaSource;
        private readonly IInjectionQueryDataItem m_Query;

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves Injection, query and custom formula source null. Injection can be assigned later
        /// through its setter, while the two readonly fields stay null.
        /// </summary>
        public InjectionReportContext()
        {
        }

        public InjectionReportContext(IInjection inj, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
        {
            Injection = inj;
            m_CustomFormulaSource = customFormulaSource;
            m_Query = query;
        }

        private IReportObjectDescription CreateReportDescription()
        {
            var description = new ReportObjectDescription();
            description.AddGeneralCategory();
            description.AddSequenceCategory(Injection);
            description.AddInjectionCategory(Injection);
            description.AddProcessingMethodCategory(ProcessingMethod);
            description.AddInstrumentMethodCategory();
            description.AddGlobalFunctionsCategory();
            description.AddPreconditionCategory(Injection);
            description.AddAuditTrailCategory(Injection);
            // The sequence argument is guarded against a missing injection here, and null is
            // passed where the "cf" case in GetValue passes this context.
            description.AddCustomFormulasCategory(Injection == null ? null : Injection.Sequence, m_Query, null, m_CustomFormulaSource);
            return description;
        }

        #endregion

        #region IReportContext Implementation

        public override IReportObjectDescription Description
        {
            get { return m_Description ?? (m_Description = CreateReportDescription()); }
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Matching is case-insensitive, so "PGM" and "instmeth" both reach the instrument
            // method case. Each alias pair yields the same kind of object.
            switch (identifier.ToLower())
            {
                case "smp":
                case "injection":
                    return new ReportValue(new InjectionReportObject(Injection, m_Query, m_CustomFormulaSource, null));

                case "qnt":
                case "procmeth":
                    return new ReportValue(new ProcessingMethodReportObject(ProcessingMethod, Injection, m_Query, m_CustomFormulaSource));

                case "pgm":
                case "instmeth":
                    return new ReportValue(new InstrumentMethodReportObject(InstrumentMethod));

                case "seq":
                    return CreateSequenceReportValue();

                case "gen":
                    return new ReportValue(new General.GeneralReportObject());

                case "audit":
                    return new ReportValue(new AuditTrailReportObject(Injection, null));

                case "precond":
                    return new ReportValue(new PreconditionReportObject(Injection));

                case "cf":
                    return new ReportValue(new CustomFormulasReportObject(Injection.Sequence, m_Query, this, m_CustomFormulaSource));

                default:
                    {
                        var v = GlobalFunctionsReportObject.TryGetValue(identifier, arguments);
                        if (v != null)
                            return v;
                    }
                    break;
            }
            return new ReportValue(new UnknownReportVariableException(identifier));
        }

        /// <summary>
        /// The sequence is the injection's Parent cast with as. A parent that is not an ISequence,
        /// or a missing injection, gives a SequenceReportObject built with null.
        /// </summary>
        private ReportValue CreateSequenceReportValue()
        {
            ISequence seq = null;
            var inj = Injection;
            if (inj != null)
                seq = inj.Parent as ISequence;
            return new ReportValue(new SequenceReportObject(seq));
        }

        /// <summary>
        /// This is an explicit interface member whose macros are recomputed from the current
        /// Injection on each access.
        /// </summary>
        IDictionary<string, string> IMacroProvider.Macros => Mivotor.Chromeleon.Functionality.DataItemUtilities.InjectionExtensions.GetMacros(Injection);

        #endregion
    }
}
