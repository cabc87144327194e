using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.DataItem;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.VersionInfo;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.SpectraLibrary
{
    /// <summary>
    /// Pseudo-DataItemReportObject that is returned for a spectral library subitem of a datasource. 
    /// </summary>
    public class SpecLibRepObject : DataItemReportObject
    {
        /// <summary>
        /// Set once in the constructor and never reassigned, so every variable reads the same
        /// library.
        /// </summary>
        private ISpectraLibrary m_SpectraLibrary;

        /// <summary>
        /// Used by DataItemCategory for retrieving extended properties identified
        /// by PROPERTY_IDENT formulas or property label strings.
        /// </summary>
        protected override IDataItem DataItem { get { return SpectraLibrary; } }

        /// <summary>
        /// The spectral library this report object refers to.
        /// </summary>
        public ISpectraLibrary SpectraLibrary
        {
            get { return m_SpectraLibrary; }
        }

        #region Constructor
        /// <summary>
        /// The constructor for creating a SpecLibRepObject in the DatasSourceRepositoryObect.
        /// </summary>
        public SpecLibRepObject(ISpectraLibrary specLib)
        {
            m_SpectraLibrary = specLib;
        }

        #endregion

        /// <summary>
        /// The default category for environments that do not provide a category
        /// </summary>
        public override IReportObjectDescription Description
        {
            get { return SpecLibRepCategory.NeutralInstance; }
        }

        /// <summary>
        /// Called by this SpecLibRepObject (as ReportObject) to retrieve the value of a specialized
        /// variable. This method validates the variable name
        /// of the variable and forwards to the GetXXX methods that actually implement the returned
        /// functionality.
        /// </summary>
        /// <param name="identifier">The variable identifier</param>
        /// <param name="arguments">The variable arguments</param>
        protected override ReportValue GetSpecializedCategoryValue(string identifier, IReportVariableArguments arguments)
        {
            // check the specialized argument-less variables
            SpecLibRepCategory repCategory = SpecLibRepCategory.NeutralInstance as SpecLibRepCategory;
            // Only the argument-less variables "nSpectra" and "version" are handled here; the
            // lookup maps the identifier case-insensitively to its canonical id, so the case
            // labels must match that spelling exactly.
            switch (repCategory.GetIdCaseInsensitively(identifier))
            {
                case "nSpectra":
                    return GetNumberOfSpectra();
                case "version":
                    return GetVersion();
            }
            // Any other identifier becomes an unknown-variable error value named after the
            // spectral library category, never an exception.
            return ReportObjectBase.UnknownVariableError(SpecLibRepResources.Name_SpecLib_Category, identifier);
        }

        protected override string Comment
        {
            // Unlike the variable getters, this does not check for a null library, so a
            // SpecLibRepObject built with null throws here.
            get { return SpectraLibrary.Title; }
        }

        private ReportValue GetVersion()
        {
            // The constructor accepts null, so each getter reports a missing library as an error
            // value instead of dereferencing it.
            if (SpectraLibrary == null)
                return ReportUtilities.Error(SpecLibRepResources.Err_NoSpecLib);

            return new ReportValue(new VersionInfoReportObject(SpectraLibrary));
        }

        private ReportValue GetNumberOfSpectra()
        {
            if (SpectraLibrary == null)
                return ReportUtilities.Error(SpecLibRepResources.Err_NoSpecLib);

            // A library without a spectra collection yields an error, while an empty collection
            // yields 0.
            if (SpectraLibrary.Spectra == null)
                return ReportUtilities.Error(SpecLibRepResources.Err_NoSpectra);

            // Reports carry numbers as double, so the integer count is widened; for example, 12
            // spectra report as 12.0.
            return new ReportValue(SpectraLibrary.Spectra.Count);
        }
    }
}
