namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    /// Defines the possible return values of the SingatureVarificattionFunc
    /// </summary>
    public enum Chromeleon6SignatureVerificationResult
    {
        /// <summary>
        /// A verification of all signatures of the Sequence is not intended
        /// </summary>
        VerificationNotRequired,

        /// <summary>
        /// The Signature of the Sequence is invalid
        /// </summary>
        VerificationFailed,

        /// <summary>
        /// The Signature of the Sequence is valid
        /// </summary>
        Verified
    }
}
