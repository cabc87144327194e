/*
 * Holds one optional retention-time argument for a report variable, with each subclass supplying
 * the formula text used when no time was given. A fresh instance counts as default until
 * RetentionTime is assigned. While it is default, the argument list is just DefaultValue and the
 * header formula is returned unextended.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram.ChromatogramVariableResources")]
    internal abstract class RetentionTimeWithDefaultParametersBase : ParameterContainer
    {
        #region Properties

        /// <summary>
        /// If set the default will be used instead of the specified RetentionTime.
        /// This allows to keep the defaults in the method.
        /// </summary>
        private bool m_IsDefault = true;

        protected abstract string DefaultValue { get; }

        [GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_RETENTION_TIME")]
        [Parameter(0)]
        [ParameterEditor(typeof(RetentionTimeControl))]
        public double RetentionTime
        {
            get { return m_RetentionTime; }
            // Any assignment, even of 0, marks the value as explicit, after which the base class
            // formats RetentionTime as the argument.
            set { m_RetentionTime = value; m_IsDefault = false; }
        }

        private double m_RetentionTime;

        #endregion

        #region RetentionTimeWithDefaultParametersBase Members

        protected RetentionTimeWithDefaultParametersBase()
        {
        }
        
        #endregion

        public override string[] ToArgumentStrings(IParserLocalization localization)
        {
            if (m_IsDefault)
            {
                return new[] { DefaultValue };
            }

            return base.ToArgumentStrings(localization);
        }

        public override string GetHeaderFormula(VariableCall call)
        {
            string result = base.GetHeaderFormula(call);
            if (m_IsDefault)
            {
                return result;
            }
            // Only an explicit time is appended to the header formula, formatted as a
            // retention-time string.
            return ChoiceHelper.ExtendHeaderFormula(result, ReportUtilities.ToRetentionTimeString(RetentionTime));
        }
    }
}
