namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    /// Choices for handling a sequence whose signature is affected.
    /// </summary>
    public enum SignatureOption
    {
        Throw,

        SkipSequence,

        InvalidateSignature,

        // 020: keep the copied content with its (now invalid) signature.
        KeepSignedContent = InvalidateSignature,

        RemoveSignature,

        Ask,

        Cancel
    }
}
