/*
 * Enumerates six signature-handling choices, from throwing to removing the signature.
 */
namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    public enum SignatureOption
    {
        Throw,

        SkipSequence,

        InvalidateSignature,

        RemoveSignature,

        Ask,

        Cancel
    }
}
