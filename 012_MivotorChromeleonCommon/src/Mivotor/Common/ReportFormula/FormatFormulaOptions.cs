using System;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// Options for formatting report formulas inside text, e.g. file names of exported data.
    /// </summary>
    [Flags]
    public enum FormatFormulaOptions
    {
        None = 0,

        /// <summary>
        /// Formulas that cannot be evaluated are left out instead of raising an error.
        /// </summary>
        UseSafeBehaviour = 1
    }
}
