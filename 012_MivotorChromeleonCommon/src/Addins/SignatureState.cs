namespace Mivotor.Chromeleon.Common.Addins
{
    /// <summary>
    /// The outcome of checking an add-in's signature.
    /// </summary>
    public enum SignatureState
    {
        UnSigned,
        Valid,
        ExternalCertificate,
        InvalidCertificate
    }
}
