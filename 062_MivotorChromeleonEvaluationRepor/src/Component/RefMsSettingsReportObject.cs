/*
 * Answers report-formula requests for one component's reference mass spectrum settings. GetValue
 * first rejects a null component with an error value. It then maps the identifier to its
 * registered spelling through the category, and dispatches to a private creator. Each creator
 * reads ReferenceMassSpectrumSettings or its SpectraMatchConditions and wraps the value in a
 * ReportValue. The reference spectrum id yields a nested mass spectrum report object, or an error
 * when no spectrum is stored. Identifiers with no matching case produce an unknown-variable error.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ExtractionParameters;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Component
{
    /// <summary>
    /// IReportObject for the RefMsSettingsReportCategory
    /// </summary>
    public class RefMsSettingsReportObject : ReportObjectBase
    {
        /// <summary>
        /// The component given at construction; it may be null, which GetDefaultValue and GetValue
        /// report as an error value instead of throwing.
        /// </summary>
        private IComponent m_Component;

        /// <summary>
        /// Initializes a new instance of the <see cref="RefMsSettingsReportObject"/> class.
        /// </summary>
        /// <param name="component">Component for which the report variables are created.</param>
        public RefMsSettingsReportObject(IComponent component)
        {
            m_Component = component;
        }

        private IComponent Component
        {
            get { return m_Component; }
        }

        /// <summary>
        /// The creators read the settings through this property on every call, so each value
        /// reflects the component's settings at the time of the request.
        /// </summary>
        private IReferenceSpectrumSettings ReferenceMassSpectrumSettings
        {
            get
            {
                return Component.ReferenceMassSpectrumSettings;
            }
        }

        #region IReportObject Members

        /// <summary>
        /// Gets the description of this object.
        /// </summary>
        public override IReportObjectDescription Description
        {
            // All instances share the category singleton, so the list of variables is defined only
            // once.
            get { return RefMsSettingsReportCategory.NeutralInstance; }
        }

        /// <summary>
        /// Gets the default value of this object (the value that is used when a value is requested without specifying an identifier).
        /// </summary>
        public override ReportValue GetDefaultValue()
        {
            // A missing component returns the no-component error before the base default is
            // consulted.
            if (Component == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NO_COMPONENT);
            }

            return base.GetDefaultValue();
        }

        /// <summary>
        /// Gets the value of this object for the specified identifier and with the specified arguments.
        /// </summary>
        /// <param name="identifier">The identifier for which the information is to be retrieved.</param>
        /// <param name="arguments">Ignored.</param>
        ///
        /// <returns>
        /// A ReportValue that represents the specified information, or an error (ReportFormulaValueException).
        /// </returns>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            if (Component == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NO_COMPONENT);
            }

            // The cast is needed because GetIdCaseInsensitively belongs to the category type; it
            // maps a request such as "MOLWEIGHT" to "molWeight", so the case labels only need the
            // registered spelling.
            var cat = (RefMsSettingsReportCategory)RefMsSettingsReportCategory.NeutralInstance;
            switch (cat.GetIdCaseInsensitively(identifier))
            {
                case "filter":
                    return CreateFilterReportValue();
                case "searchType":
                    return CreateSearchType();
                case "searchWithMolWeight":
                    return CreateSearchWithMolWeight();
                case "molWeight":
                    return CreateMolWeight();
                case "reverseSearch":
                    return CreateReverseSearch();
                case "matchThreshold":
                    return CreateMatchThreshold();
                case "reverseMatchThreshold":
                    return CreateReverseMatchThreshold();
                // ret stays null when no reference spectrum is stored, and the ?? on the return
                // turns that into the no-mass-spectrum error.
                case RefMsSettingsReportCategory.ReferenceMassSpecId:
                    ReportValue ret = null;
                    if (Component.ReferenceMassSpectrumSettings.ReferenceMassSpectrum != null)
                    {
                        // The stored data points are converted into an evaluated spectrum and
                        // wrapped in a MassSpectrumReportObject, so the nested category's
                        // variables can be queried from this value.
                        var evaluatedSpectrum = EvaluatedMassSpectrum.CreateFromDataPoints(Component.ReferenceMassSpectrumSettings.ReferenceMassSpectrum,
                            true);
                        ret = new ReportValue(new MassSpectrumReportObject(evaluatedSpectrum, null));
                    }
                    return ret ?? ReportUtilities.Error(MassSpectrumResources.ERR_NO_MASS_SPECCTRUM);

                default:
                    // Identifiers that are not registered, or are registered but have no case
                    // above, end here.
                    return UnknownVariableError(ExtractionParametersResources.Name_MsExtractionParamsReportCategory, identifier);
            }
        }

        private ReportValue CreateFilterReportValue()
        {
            return new ReportValue(ReferenceMassSpectrumSettings.AutoFilter);
        }

        private ReportValue CreateSearchType()
        {
            // The enum descriptions of the search type and the search mode are joined with " - ",
            // so descriptions X and Y yield the text "X - Y".
            var searchType = Mivotor.Common.Utilities.EnumHelper.GetEnumDescription(ReferenceMassSpectrumSettings.SpectraMatchConditions.SearchType);
            var searchMode = Mivotor.Common.Utilities.EnumHelper.GetEnumDescription(ReferenceMassSpectrumSettings.SpectraMatchConditions.SearchMode);
            return new ReportValue(searchType + " - " + searchMode);
        }

        private ReportValue CreateSearchWithMolWeight()
        {
            return new ReportValue(ReferenceMassSpectrumSettings.SpectraMatchConditions.SearchWithMolWeight);
        }

        private ReportValue CreateMolWeight()
        {
            // Numeric settings pass through ReportUtilities.ToReportValue, while the string and
            // boolean settings use the ReportValue constructor directly.
            return ReportUtilities.ToReportValue(ReferenceMassSpectrumSettings.SpectraMatchConditions.MolWeight);
        }

        private ReportValue CreateReverseSearch()
        {
            return new ReportValue(ReferenceMassSpectrumSettings.SpectraMatchConditions.ReverseSearch);
        }

        private ReportValue CreateMatchThreshold()
        {
            return ReportUtilities.ToReportValue(ReferenceMassSpectrumSettings.SpectraMatchConditions.MatchThreshold);
        }

        private ReportValue CreateReverseMatchThreshold()
        {
            return ReportUtilities.ToReportValue(ReferenceMassSpectrumSettings.SpectraMatchConditions.ReverseMatchThreshold);
        }

        #endregion
    }
}
