using System.Collections.Generic;

namespace Mivotor.Chromeleon.CommonControls.FormulaManager
{
    /// <summary>
    /// Contract for an object that owns formulas and lets a formula manager list them, select one
    /// by location and follow changes through events.
    /// </summary>
    public interface IFormulaSupportObject
    {
        /// <summary>
        /// returns the list (IEnumerable) of formulas
        /// </summary>
        IEnumerable<IFormulaInfo> GetFormulas();

        /// <summary>
        /// select the formula
        /// </summary>
        /// <param name="formulaLocation">formula location</param>
        void SelectFormula(IFormulaLocation formulaLocation);

        /// <summary>
        /// get the list of currently selected formulas
        /// </summary>
        IEnumerable<IFormulaInfo> GetSelectedFormulas();

        /// <summary>
        /// The report object whose context the formulas are evaluated in.
        /// </summary>
        Mivotor.Common.ReportFormula.IReportObject CurrentReportContext { get; }

        /// <summary>
        /// Raised when the set of selected formulas changes, so GetSelectedFormulas should be read
        /// again.
        /// </summary>
        event System.EventHandler SelectionChanged;
        event System.EventHandler<FormulasChangedEventArgs> FormulasChanged;
        event System.EventHandler<FormulasDeletedEventArgs> FormulasDeleted;
    }

    /// <summary>
    /// Error attached to a formula; both texts are meant for display to the user.
    /// </summary>
    public interface IFormulaError
    {
        string ErrorCategory { get; }

        string ErrorDetails { get; }
    }

    /// <summary>
    /// Extends a formula owner with finding and repairing formulas that fail validation.
    /// </summary>
    public interface IFormulaCheckObject : IFormulaSupportObject
    {
        /// <summary>
        /// Formulas to be validated (correct)
        /// </summary>
        IEnumerable<IFormulaInfo> GetIncorrectFormulas();

        /// <summary>
        /// Repairs the formula
        /// </summary>
        IFormulaInfo RepairFormula(IFormulaLocation formulaLocation, string formula);

        /// <summary>
        /// When false, callers should not offer to edit or repair formulas.
        /// </summary>
        bool IsFormulaCustomizationAllowed { get; }
    }
}
