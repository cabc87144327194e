namespace Mivotor.Chromeleon.SequenceEditorControl.CellTypes
{
    /// <summary>
    /// Result of checking a container position entry; Name is the form written back to the cell
    /// when IsValid is true.
    /// </summary>
    internal struct ValidatedResult
    {
        /// <summary>
        /// validation result
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// container name used for validation
        /// </summary>
        public string Name { get; set; }
    }
}
