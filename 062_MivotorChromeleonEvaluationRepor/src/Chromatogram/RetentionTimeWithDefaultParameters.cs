/*
 * Supplies the retention-time argument of a chromatogram formula call and tells an untouched
 * default apart from an explicitly set value. Until something assigns RetentionTime, the call is
 * written with the chm.start_time expression and the header stays the base header. After the
 * setter runs, the base container writes the number and the header is extended with that time.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    using Mivotor.Common.Globalization;
    using Mivotor.Common.ReportFormula;
    using Mivotor.Common.ReportFormula.Categories;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram.ChromatogramVariableResources")]
    internal class RetentionTimeWithDefaultParameters : ParameterContainer
    {
        /// <summary>
        /// Cleared only by the RetentionTime setter and never set back to true here. Assigning even
        /// 0 therefore drops the start-time default for good.
        /// </summary>
        private bool m_IsDefault = true;
        private double m_RetentionTime;

        public RetentionTimeWithDefaultParameters()
        {
        }

        [Parameter(0)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_RETENTION_TIME")]
        [ParameterEditor(typeof(RetentionTimeControl))]
        public double RetentionTime
        {
            get
            {
                return m_RetentionTime;
            }
            set
            {
                m_RetentionTime = value;
                m_IsDefault = false;
            }
        }

        public override string[] ToArgumentStrings(IParserLocalization localization)
        {
            if (m_IsDefault)
            {
                return new string[] { "chm.start_time" };
            }
            else
            {
                return base.ToArgumentStrings(localization);
            }
        }

        public override string GetHeaderFormula(VariableCall call)
        {
            string retVal = base.GetHeaderFormula(call);
            if (m_IsDefault)
            {
                return retVal;
            }
            // Adds the formatted time to the base header, so calls at different retention times
            // get different column titles.
            return ChoiceHelper.ExtendHeaderFormula(retVal, ReportUtilities.ToRetentionTimeString(RetentionTime));
        }
    }
}
