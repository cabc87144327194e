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
    /// Kind of editor a grid cell uses: text box, combo box, or hidden.
    /// </summary>
    public enum CellState
    {
        ComboBox,
        EditableComboBox,
        TextBox,
        Calendar,
        Invisible       // the text box is hidden
    }
}
