namespace Mivotor.Chromeleon.UserManager.UserInterface.ElectronicSignature.SignatureCommitDialog
{
    /// <summary>
    /// The signature state a user asks for in the <see cref="SignatureCommitDialog"/> (written from the callers in 028).
    /// </summary>
    public enum DesiredSignatureState
    {
        Unsigned,
        Submitted,
        Reviewed,
        Approved
    }
}
