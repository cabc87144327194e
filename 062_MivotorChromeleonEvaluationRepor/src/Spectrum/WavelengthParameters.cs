/*
 * Holds the wavelength argument of a spectrum variable and builds its argument, header and unit
 * formulas with the spectrum category id captured by Initialize. Until a wavelength is assigned,
 * the argument is written as that category's scanMin variable and the header is left unextended.
 * If Initialize has not run, the prefix is null and concatenates as empty, giving formulas such as
 * ".scanMin".
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum
{
    class WavelengthParameters : ParameterContainer, IInitializableForVariableCall
    {
        private string m_SpectrumFormula;

        /// <summary>
        /// Stays true until the Wavelength setter first runs, even if the setter assigns the same
        /// value, so the unset 0 is never written as an argument.
        /// </summary>
        public bool IsDefault { get; private set; }

        /// <summary>
        /// the working wavelength value in nm
        /// </summary>
        [Parameter(0)]
        public double Wavelength
        {
            get
            {
                return m_Wavelength;
            }
            set
            {
                IsDefault = false;
                m_Wavelength = value;
            }
        }


        /// <summary>
        /// the constructor for .NET sake
        /// </summary>
        public WavelengthParameters()
        {
            IsDefault = true;
        }

        public override string[] ToArgumentStrings(IParserLocalization localization)
        {
            if (IsDefault)
            {
                return new string[] { GetSpectrumVariableFormula("scanMin") };
            }
            else
            {
                return base.ToArgumentStrings(localization);
            }
        }

        public override string GetHeaderFormula(VariableCall call)
        {
            string header = base.GetHeaderFormula(call);
            if (IsDefault)
            {
                return header;
            }
            return ChoiceHelper.ExtendHeaderFormula(header, ReportUtilities.ToWavelengthString(Wavelength));
        }

        public override string GetUnitFormula(VariableCall call)
        {
            return GetSpectrumVariableFormula("sigUnit");
        }

        public void Initialize(VariableCall call)
        {
            // Reset first, so a call without a category yields ".sigUnit" instead of keeping an
            // earlier call's id.
            m_SpectrumFormula = string.Empty;
            if (call.Category != null)
            {
                m_SpectrumFormula = call.Category.Id;
            }
        }

        private string GetSpectrumVariableFormula(string variable)
        {
            return m_SpectrumFormula + "." + variable;
        }

        #region Private Fields

        private double m_Wavelength;

        #endregion
    }
}
