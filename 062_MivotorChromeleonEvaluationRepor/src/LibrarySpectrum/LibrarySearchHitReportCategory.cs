using System;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.SpectraLibrary;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using ReportUtilities=Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities.ReportCategory;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.LibrarySpectrum
{
    /// <summary>
    /// Category for a library search hit: every library spectrum variable plus match score, library
    /// name and links to the library, sequence and acquisition step.
    /// </summary>
    public class LibrarySearchHitReportCategory : ReportCategory
    {
        public const string MatchId = "match";
        public const string LibNameId = "libName";
        public const string LibraryRecordId = "specLib";
        public const string SequenceHeaderRecordId = "sequence";
        public const string AcquisitionStepId = "acqStep";
        public const string Cm6InjectionRecordId = "sample";

        private LibrarySearchHitReportCategory()
            : base(LibrarySpectrumVariableResources.CATEGORYNAME_HITSPECTRUM, Mivotor.Chromeleon.Help.HelpTopicId.MetaCatObject4_SEARCH_MATCH_OVERVIEW)
        {
        }

        /// <summary>
        /// Kept out of the constructor and called once from NeutralInstance after construction.
        /// </summary>
        private void CreateVariables()
        {
            // A fresh library spectrum category is used so the copied variable descriptions are
            // not shared with the library spectrum neutral instance.
            var library=LibrarySpectrumReportCategory.FreshInstance;
            foreach(var v in library.Variables)
            {
                AddVariableDescription(v);
            }

            AddStringVariableDescription(LibNameId,
                                             LibrarySpectrumVariableResources.HITSPECTRUM_LIBNAME_DISPLAYNAME,
                                             LibrarySpectrumVariableResources.HITSPECTRUM_LIBNAME_SHORTNAME,
                                               Help.HelpTopicId.MetaCatObject4_SEARCH_MATCH_LIBRARY_NAME);
            
            // The match score is numeric with an empty unit and no decimals.
            AddVariableDescription(MatchId,
                                             LibrarySpectrumVariableResources.HITSPECTRUM_MATCH_DISPLAYNAME,
                                             LibrarySpectrumVariableResources.HITSPECTRUM_MATCH_SHORTNAME,
                                             ReportValue.ValueType.Numeric, "\"\"", "0", ReportUtilities.NoParameters,
                                               Help.HelpTopicId.MetaCatObject4_SEARCH_MATCH_SCORE_VARIABLE);

            // Sub-object variable: formulas can go through it into the spectra library category's
            // variables.
            AddVariableDescription(
                LibraryRecordId,
                LibrarySpectrumVariableResources.LibraryRecord_DisplayName,
                "\"_ \"",
                SpecLibRepCategory.NeutralInstance,
                "\"\"", Constants.GeneralFormat, NoParameters,
                Help.HelpTopicId.MetaCatObject4_SEARCH_LIBRARY_VARIABLE);

            AddVariableDescription(SequenceHeaderRecordId,
                LibrarySpectrumVariableResources.SequenceHeaderRecord_DisplayName,
                 "\"_ \"",
                Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence.SequenceReportCategory.NeutralInstance,
                "\"\"", Constants.GeneralFormat, NoParameters,
                Help.HelpTopicId.SaxSequence_PARENT_SAXSEQUENCE_VARIABLE);

            // Acquisition step is reported in seconds with one decimal place.
            AddVariableDescription(AcquisitionStepId,
                LibrarySpectrumVariableResources.AcquisitionStep_DisplayName,
                LibrarySpectrumVariableResources.AcquisitionStep_ShortName,
                ReportValue.ValueType.Numeric, "\"s\"", "0.0", NoParameters,
                Help.HelpTopicId.MetaCatObject4_SPECTRUM_ACQSTEP_VARIABLE);

            // "sample" is accepted but not listed among the offered variables.
            AddKnownVariableIdentifier(Cm6InjectionRecordId);
        }


        private static LibrarySearchHitReportCategory s_NeutralInstance;

        /// <summary>
        /// Lazily built; CreateVariables runs only on first access, and without a lock concurrent
        /// first calls may build more than one instance.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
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
