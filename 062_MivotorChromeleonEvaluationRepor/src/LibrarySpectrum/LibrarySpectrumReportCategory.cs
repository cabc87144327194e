/*
 * Describes the variables of a library spectrum for report formulas. Most are registered through a
 * GlobalizedPropertyAttributeInfo built for LibrarySpectrum together with a property name of that
 * type. Detector name, unique id, sequence name, injection name and retention time take resource
 * strings directly instead. The injection and spectrum data variables are typed by other
 * categories' descriptions, so their values are report objects of those categories. kovatsIndex is
 * accepted only as a known identifier. NeutralInstance caches one instance for shared use, while
 * FreshInstance builds a new one on each call; LibrarySearchHitReportCategory uses FreshInstance
 * to copy these variables into its own list.
 */
using System;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using ReportUtilities=Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities.ReportCategory;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.LibrarySpectrum
{
    public class LibrarySpectrumReportCategory : ReportCategory
    {
        public const string NameId = "name";
        public const string CommentId = "comment";
        public const string InjectionUrlId = "injUrl";
        public const string InjectionId = "injection";
        public const string InstrumentId = "instrument";
        public const string InstrumentMethodId = "instMethod";
        public const string AcquisitionDateTimeId = "injTime";
        public const string RetentionIndexId = "retIndex";
        public const string ObsoleteKovatsIndexId = "kovatsIndex";
        public const string SolventCompositionId = "solvents";
        public const string DetectorNameId = "detName";
        public const string DetectorSerialNumberId = "detSerNo";
        public const string ExtractDateTimeId = "extrTime";
        public const string ExtractUserId = "extrUser";
        public const string ExtremaCountId = "nExtrema";
        public const string BasicSpectrumDataId = "specData";
        public const string VersionId = "version";
        public const string UniqueId = "id";
        public const string SequenceNameId = "seqName";
        public const string InjectionNameId = "injName";
        public const string RetentionTimeId = "retTime";


        private LibrarySpectrumReportCategory()
            : base(LibrarySpectrumVariableResources.CATEGORYNAME_LIBSPECTRUM, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_LibrarySpectrum)
        {
            // This is a short alias for the empty parameter list that is passed to several
            // variables below.
            var no = ReportUtilities.NoParameters;

            // Each property name string passed with pi must match a property of LibrarySpectrum,
            // because the variable's text is looked up from that property.
            var pi = new GlobalizedPropertyAttributeInfo(typeof(Mivotor.Chromeleon.Data.LibrarySpectrum));
            AddStringVariableDescription(pi, "Title", NameId, Help.HelpTopicId.RepVar_LibrarySpectrum_name);
            AddStringVariableDescription(pi, "Comment", CommentId, Help.HelpTopicId.RepVar_LibrarySpectrum_comment);
            AddStringVariableDescription(pi, "SolventComposition", SolventCompositionId, Help.HelpTopicId.RepVar_LibrarySpectrum_solvents);
            AddDateTimeVariableDescription(pi, "ExtractDate", ExtractDateTimeId, Help.HelpTopicId.RepVar_LibrarySpectrum_extrTime);
            AddStringVariableDescription(pi, "ExtractUser", ExtractUserId, Help.HelpTopicId.RepVar_LibrarySpectrum_extrUser);
            AddStringVariableDescription(pi, "Instrument", InstrumentId, Help.HelpTopicId.RepVar_LibrarySpectrum_instrument);
            AddStringVariableDescription(pi, "InstrumentMethodName", InstrumentMethodId, Help.HelpTopicId.RepVar_LibrarySpectrum_instMethod);
            // Detector name bypasses pi and uses its own display and short name resources.
            AddStringVariableDescription(DetectorNameId, LibrarySpectrumVariableResources.DETECTOR_NAME_DISPLAYNAME, LibrarySpectrumVariableResources.DETECTOR_NAME_SHORTNAME, Help.HelpTopicId.RepVar_LibrarySpectrum_detName);
            AddStringVariableDescription(pi, "DetectorSerialNumber", DetectorSerialNumberId, Help.HelpTopicId.RepVar_LibrarySpectrum_detSerNo);
            // The retention index is numeric with format "0", so 1234.6 would print as 1235.
            AddVariableDescription(pi, "RetentionIndex", RetentionIndexId, ReportValue.ValueType.Numeric, "\"\"", "0", no, Help.HelpTopicId.RepVar_LibrarySpectrum_retIndex);
            AddStringVariableDescription(pi, "OriginalInjectionUrl", InjectionUrlId, Help.HelpTopicId.RepVar_LibrarySpectrum_injUrl);
            // The original injection is typed by InjectionReportCategory.NeutralInstance, so its
            // value is described by the injection category rather than by a plain type.
            AddVariableDescription(pi, "OriginalInjection", InjectionId, InjectionReportCategory.NeutralInstance,
                "\"\"", Constants.GeneralFormat, no, Help.HelpTopicId.RepVar_LibrarySpectrum_injection);
            AddDateTimeVariableDescription(pi, "AcquisitionDate", AcquisitionDateTimeId, 
                Help.HelpTopicId.RepVar_LibrarySpectrum_injTime);

            // The extremum count uses the same numeric form as the retention index, with an empty
            // quoted string and format "0".
            AddVariableDescription(pi, "ExtremumCount", ExtremaCountId, ReportValue.ValueType.Numeric, "\"\"", "0", no,
                Help.HelpTopicId.RepVar_LibrarySpectrum_nExtrema
                );


            // The unique id, sequence name and injection name use resource strings directly with
            // no property lookup.
            AddStringVariableDescription(UniqueId,
                LibrarySpectrumVariableResources.LibSpec_UniqueID_DisplayName,
                LibrarySpectrumVariableResources.LibSpec_UniqueID_ShortName,
                Help.HelpTopicId.RepVar_LibrarySpectrum_id);


            AddStringVariableDescription(SequenceNameId,
                LibrarySpectrumVariableResources.LibSpec_SequenceName_DisplayName,
                LibrarySpectrumVariableResources.LibSpec_SequenceName_ShortName,
               Mivotor.Chromeleon.Help.HelpTopicId.RepVar_LibrarySpectrum_seqName);

            AddStringVariableDescription(InjectionNameId,
                LibrarySpectrumVariableResources.LibSpec_InjectionName_DisplayName,
                LibrarySpectrumVariableResources.LibSpec_InjectionName_ShortName,
               Mivotor.Chromeleon.Help.HelpTopicId.RepVar_LibrarySpectrum_injName);

            // Retention time uses the spectrum resources, with unit "min" and format "0.00", so
            // 3.14159 would print as 3.14.
            AddVariableDescription(RetentionTimeId,
                SpectrumVariableResources.RETENTION_TIME,
                SpectrumVariableResources.RETENTION_TIME_HEADER, 
                ReportValue.ValueType.Numeric,"\"min\"","0.00",NoParameters,
                Help.HelpTopicId.RepVar_LibrarySpectrum_retTime);

            // kovatsIndex has no description, but formulas that name it are still recognised
            // alongside retIndex.
            AddKnownVariableIdentifier(ObsoleteKovatsIndexId);

            // Spectrum data is typed by SpectrumReportCategory.UVInstance, so its value follows
            // the UV spectrum category.
            AddVariableDescription(BasicSpectrumDataId, LibrarySpectrumVariableResources.SPECTRUM_DATA_DISPLAYNAME, LibrarySpectrumVariableResources.SPECTRUM_DATA_SHORTNAME, 
                SpectrumReportCategory.UVInstance, "\"\"", Constants.GeneralFormat, no,
                Help.HelpTopicId.RepVar_LibrarySpectrum_specData);

            // The version variable is registered with its own help topic.
            AddVersionVariable(VersionId, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_LibrarySpectrum_version);
        }

        private static LibrarySpectrumReportCategory s_NeutralInstance;

        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                // The category is built on first access and the same instance is returned
                // afterwards.
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new LibrarySpectrumReportCategory();
                }
                return s_NeutralInstance;
            }
        }


        /// <summary>
        /// A new category is returned on each call and never cached, so callers that read its
        /// Variables get a list that is not shared with NeutralInstance.
        /// </summary>
        internal static LibrarySpectrumReportCategory FreshInstance
        {
            get
            {
                return new LibrarySpectrumReportCategory();
            }
        }
    }
}
