/*
 * Describes the variables of a library search hit. It takes every variable of a newly built
 * library spectrum category and adds hit-specific ones: library name, match value, the linked
 * spectra library and sequence records, and acquisition step. It also accepts sample as a known
 * identifier. Construction has two steps: the private constructor sets only the category name and
 * help topic, and CreateVariables fills in the variables. NeutralInstance runs both steps once and
 * caches the result, so the hit category depends on LibrarySpectrumReportCategory.FreshInstance.
 */
using System;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.SpectraLibrary;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using ReportUtilities=Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities.ReportCategory;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.LibrarySpectrum
{
    public class LibrarySearchHitReportCategory : ReportCategory
    {
        public const string MatchId = "match";
        public const string LibNameId = "libName";
        public const string LibraryRecordId = "specLib";
        public const string SequenceHeaderRecordId = "sequence";
        public const string AcquisitionStepId = "acqStep";
        public const string Cm6InjectionRecordId = "sample";

        private LibrarySearchHitReportCategory()
            : base(LibrarySpectrumVariableResources.CATEGORYNAME_HITSPECTRUM, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_HitSpectrum)
        {
        }

        private void CreateVariables()
        {
            // A separate library spectrum category is built only to read its variable list, so the
            // shared LibrarySpectrumReportCategory.NeutralInstance is not involved.
            var library=LibrarySpectrumReportCategory.FreshInstance;
            foreach(var v in library.Variables)
            {
                AddVariableDescription(v);
            }

            AddStringVariableDescription(LibNameId,
                                             LibrarySpectrumVariableResources.HITSPECTRUM_LIBNAME_DISPLAYNAME,
                                             LibrarySpectrumVariableResources.HITSPECTRUM_LIBNAME_SHORTNAME,
                                               Help.HelpTopicId.RepVar_HitSpectrum_libName);
            
            // The match value is numeric with format "0", so 87.6 would print as 88. Where acqStep
            // passes "\"s\"", this passes an empty quoted string.
            AddVariableDescription(MatchId,
                                             LibrarySpectrumVariableResources.HITSPECTRUM_MATCH_DISPLAYNAME,
                                             LibrarySpectrumVariableResources.HITSPECTRUM_MATCH_SHORTNAME,
                                             ReportValue.ValueType.Numeric, "\"\"", "0", ReportUtilities.NoParameters,
                                               Help.HelpTopicId.RepVar_HitSpectrum_match);

            // This variable and the next are typed by another category's description instead of a
            // value type. Each shows "\"_ \"" as its short name and uses the general format.
            AddVariableDescription(
                LibraryRecordId,
                LibrarySpectrumVariableResources.LibraryRecord_DisplayName,
                "\"_ \"",
                SpecLibRepCategory.NeutralInstance,
                "\"\"", Constants.GeneralFormat, NoParameters,
                Help.HelpTopicId.RepVar_HitSpectrum_specLib);

            AddVariableDescription(SequenceHeaderRecordId,
                LibrarySpectrumVariableResources.SequenceHeaderRecord_DisplayName,
                 "\"_ \"",
                Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence.SequenceReportCategory.NeutralInstance,
                "\"\"", Constants.GeneralFormat, NoParameters,
                Help.HelpTopicId.RepVar_HitSpectrum_sequence);

            // The acquisition step is numeric with format "0.0" and the quoted text "s", so 1.25
            // would print as 1.3.
            AddVariableDescription(AcquisitionStepId,
                LibrarySpectrumVariableResources.AcquisitionStep_DisplayName,
                LibrarySpectrumVariableResources.AcquisitionStep_ShortName,
                ReportValue.ValueType.Numeric, "\"s\"", "0.0", NoParameters,
                Help.HelpTopicId.RepVar_HitSpectrum_acqStep);

            // Sample has no description, but formulas that name it are still recognised.
            AddKnownVariableIdentifier(Cm6InjectionRecordId);
        }


        private static LibrarySearchHitReportCategory s_NeutralInstance;

        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                 // The instance is assigned before CreateVariables runs, so it is cached before
                 // its variables are added. Later accesses skip both steps.
                 if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new LibrarySearchHitReportCategory();
                    s_NeutralInstance.CreateVariables();
                }
                return s_NeutralInstance;
            }
        }
    }
}
