namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    ///  List of all the supported hash algorithms.
    /// </summary>
    public enum ItemHashAlgorithm
    {
        /// <summary>
        /// Values are explicit because they are serialized. Never renumber an existing value, or
        /// stored items will map to the wrong algorithm.
        /// </summary>
        SHA256 = 1,
        MD5 = 2,
        UnknownEnumValue = 999, // A value that should never be serialized by Chromeleon.  Used to verify that proto-buf objects are being made with the correct concrete types.
    }

}
