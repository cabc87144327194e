namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Specifies appearance of a sequence edtior view.
    /// </summary>
    public enum SequenceEditorViewType
    {
        /// <summary>Default appearance (full instrument).</summary>
        Normal,
        /// <summary>Appearance for legacy ASE systems.</summary>
        ASE,
        /// <summary>Unknown value.</summary>
        UnknownEnumValue
    }
}
