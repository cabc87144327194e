/*
 * Resolves report formula variables for one fraction tube. Names such as "smp", "frac", "tube",
 * "gen", "audit" and "precond" map to report objects that are built fresh on each request. Any
 * other name is tried as a global function. The constructors fix the tube, chromatogram, query and
 * custom formula source, and take the injection from the tube or, failing that, from the
 * chromatogram. The fraction is either supplied up front or looked up from the chromatogram's
 * audit trail the first time it is read. The category description is built on first read and then
 * reused, and the macros come from the chosen injection.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

#endregion

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
    /// <summary>
    /// Only the description and a found fraction are kept between calls; every GetValue call builds
    /// a new report object.
    /// </summary>
    public class FractionReportContext : ReportObjectBase, IMacroProvider
    {
        #region Fields

        private IReportObjectDescription m_Description;
        private FractionInformation m_Fraction;

        #endregion

        #region Properties

        public IInjection Injection { get; private set; }

        private FractionInformation Fraction
        {
            get
            {
                // The lookup runs only when no fraction was passed in and both chromatogram and
                // tube are set. If GetFraction yields null, m_Fraction stays null, so the audit
                // trail is evaluated again on the next read.
                if (m_Fraction == null && Chromatogram != null && Tube != null)
                {
                    var collection = AuditTrailUtilities.EvaluateFractionCollectionInformation(Chromatogram);
                    m_Fraction = collection.GetFraction(Tube);
                }
                return m_Fraction;
            }
        }

        public FractionTubeInformation Tube { get; private set; }

        public IChromatogram Chromatogram { get; private set; }

        private ICustomFormulaSource CustomFormulaSource { get; set; }

        private IInjectionQueryDataItem Query { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Passing the fraction here means the Fraction getter never has to consult the audit
        /// trail.
        /// </summary>
        public FractionReportContext(FractionInformation fraction, FractionTubeInformation tube, IChromatogram chromatogram, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
        {
            Chromatogram = chromatogram;
            m_Fraction = fraction;
            Tube = tube;
            Injection = SafeGetInjection(tube, chromatogram);
            CustomFormulaSource = customFormulaSource;
            Query = query;
        }

        /// <summary>
        /// This leaves m_Fraction null, so the fraction is resolved from the chromatogram's audit
        /// trail the first time "frac" is requested.
        /// </summary>
        public FractionReportContext(FractionTubeInformation tube, IChromatogram chromatogram, IInjectionQueryDataItem query,
            ICustomFormulaSource customFormulaSource)
        {
            Chromatogram = chromatogram;
            Tube = tube;
            Injection = SafeGetInjection(tube, chromatogram);
            CustomFormulaSource = customFormulaSource;
            Query = query;
        }
        /// <summary>
        /// The tube's own injection wins. The chromatogram's injection is used only when the tube
        /// or its injection is null, and if both are absent the result is null rather than an
        /// exception.
        /// </summary>
        private static IInjection SafeGetInjection(FractionTubeInformation tube, IChromatogram chromatogram)
        {
            if (tube != null && tube.Injection != null)
                return tube.Injection;

            if (chromatogram != null)
                return chromatogram.Injection;

            return null;
        }

        /// <summary>
        /// Categories are added in this fixed order, and each injection-dependent one receives the
        /// injection chosen by SafeGetInjection at construction.
        /// </summary>
        private IReportObjectDescription CreateReportDescription()
        {
            var description = new ReportObjectDescription();
            description.AddGeneralCategory();
            description.AddInjectionCategory(Injection);
            description.AddFractionCategory();
            description.AddFractionTubeCategory();
            description.AddPreconditionCategory(Injection);
            description.AddAuditTrailCategory(Injection);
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
            // Matching is case-insensitive through ToLower, so "SMP" and "smp" both reach the
            // injection case. A null identifier throws before any case is tried.
            switch (identifier.ToLower())
            {
                case "smp":
                case "injection":
                    return new ReportValue(new InjectionReportObject(Injection, Query, CustomFormulaSource, null));

                case "frac":
                    return new ReportValue(new FractionReportObject(Fraction, Chromatogram, Query, CustomFormulaSource));

                case "tube":
                    return new ReportValue(new FractionTubeReportObject(Tube, Chromatogram, Query, CustomFormulaSource));

                case "gen":
                    return new ReportValue(new ReportCategories.General.GeneralReportObject());

                case "audit":
                    return new ReportValue(new AuditTrailReportObject(Injection, null));

                case "precond":
                    return new ReportValue(new PreconditionReportObject(Injection));

                // Unmatched names are tried as global functions. Only when that yields null does
                // the method return, rather than throw, a value wrapping
                // UnknownReportVariableException.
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
        /// This is an explicit interface member, so it is reachable only through an IMacroProvider
        /// reference. It is computed from the resolved injection, which can be null.
        /// </summary>
        IDictionary<string, string> IMacroProvider.Macros => Mivotor.Chromeleon.Functionality.DataItemUtilities.InjectionExtensions.GetMacros(Injection);

        #endregion
    }
}
