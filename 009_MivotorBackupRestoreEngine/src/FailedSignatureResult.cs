namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// The answer to a version 6 sequence whose electronic signature does not verify.
    /// </summary>
    public enum FailedSignatureResult
    {
        /// <summary>The sequence is imported without its signature.</summary>
        RemoveSignature,
        /// <summary>The sequence is left out.</summary>
        SkipSequence,
        /// <summary>The import stops.</summary>
        CancelImport,
    }
}
