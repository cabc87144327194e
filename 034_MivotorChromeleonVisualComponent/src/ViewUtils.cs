namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// Outcome of evaluating a formula.
    /// </summary>
    public enum EvaluationResult
    {
        Success,
        FormulaEvaluationFailed,
        UnknownError
    }
    /// <summary>
    /// Kind of editor a grid cell uses.
    /// </summary>
    public enum CellState
    {
        ComboBox,
        EditableComboBox,
        TextBox,
        Calendar
    }
}
