namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// One field of a grid record as an undoable change keeps it: the field's mapping name, its value
    /// after the change and its value before. Written from the callers in 038.
    /// </summary>
    public class RecordDataHelper
    {
        /// <summary>Which of the two snapshots a pass over the selected cells takes.</summary>
        public enum ValueType
        {
            OriginalValue,
            ModifiedValue
        }

        public RecordDataHelper(string fieldName, object value, object originalValue)
        {
            FieldName = fieldName;
            Value = value;
            OriginalValue = originalValue;
        }

        public string FieldName { get; private set; }

        public object Value { get; set; }

        public object OriginalValue { get; set; }
    }
}
