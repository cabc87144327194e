/*
 * Internal kinds of input control that a sequence editor cell can be in.
 */
namespace Mivotor.Chromeleon.SequenceEditorControl.CellTypes
{
    internal enum CellState
    {
        ComboBox,
        EditableComboBox,
        TextBox,
        Calendar
    }
}
