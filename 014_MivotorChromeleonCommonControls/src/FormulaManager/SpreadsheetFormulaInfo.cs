namespace Mivotor.Chromeleon.CommonControls.FormulaManager
{
    using System;

    /// <summary>
    /// Hold the info for a Spreadsheet Formula.
    /// </summary>
    public class SpreadsheetFormulaInfo : FormulaInfo
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="formula">spreadsheet formula</param>
        /// <param name="location">location of the formula</param>
        public SpreadsheetFormulaInfo(
            string formula,
            IFormulaLocation location) : base(formula, location)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="formula">spreadsheet formula</param>
        /// <param name="location">location of the formula</param>
        /// <param name="error">error of the formula</param>
        public SpreadsheetFormulaInfo(
            string formula,
            IFormulaLocation location,
            SpreadsheetFormulaError error) : base(formula, location, error)
        {
        }

        /// <summary>
        /// Formula which is always using '=' as a first sign
        /// </summary>
        public override string Formula
        {
            // Only a missing leading '=' is added, so "A1+B1" becomes "=A1+B1" while "=A1" stays
            // as it is, and an empty formula becomes "=".
            get { return base.Formula.StartsWith("=") ? base.Formula : "=" + base.Formula; }
        }

        /// <summary>
        /// Update internal information.
        /// </summary>
        /// <param name="formulaInfo">information that is passed in for the update</param>
        public override void Update(IFormulaInfo formulaInfo)
        {
            // Only a SpreadsheetFormulaInfo or a subclass of it passes this check, so a
            // ReportFormulaInfo cannot update a spreadsheet entry.
            SpreadsheetFormulaInfo spreadsheetFormulaInfo = formulaInfo as SpreadsheetFormulaInfo;
            if (spreadsheetFormulaInfo == null)
            {
                throw new ArgumentException("SpreadsheetFormulaInfo was expected but was " + formulaInfo.GetType().ToString());
            }

            base.Update(formulaInfo);
        }
    }
}
