namespace Mivotor.Chromeleon.CommonControls.FormulaManager
{
    using System;

    /// <summary>
    /// Hold the info for a Report Formula.
    /// </summary>
    public class ReportFormulaInfo : FormulaInfo
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="localizedFormula">localized report formula</param>
        /// <param name="location">location of the formula</param>
        public ReportFormulaInfo(
            string localizedFormula,
            IFormulaLocation location) : base(localizedFormula, location)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="localizedFormula">localized report formula</param>
        /// <param name="location">location of the formula</param>
        /// <param name="error">error of the formula</param>
        public ReportFormulaInfo(
            string localizedFormula,
            IFormulaLocation location,
            ReportFormulaError error) : base(localizedFormula, location, error)
        {
        }

        /// <summary>
        /// Update internal information.
        /// </summary>
        /// <param name="formulaInfo">information that is passed in for the update</param>
        public override void Update(IFormulaInfo formulaInfo)
        {
            // Only a ReportFormulaInfo or a subclass of it passes this check, so a
            // SpreadsheetFormulaInfo is rejected even though both share FormulaInfo.
            ReportFormulaInfo reportFormulaInfo = formulaInfo as ReportFormulaInfo;
            if (reportFormulaInfo == null)
            {
                throw new ArgumentException("ReportFormulaInfo was expected but was " + formulaInfo.GetType().ToString());
            }

            // The type check comes before the base update, so a rejected entry throws before this
            // method changes anything.
            base.Update(formulaInfo);
        }
    }
}
