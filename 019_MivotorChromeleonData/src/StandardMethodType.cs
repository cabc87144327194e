namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Supported standard method types
    /// </summary>
    public enum StandardMethodType
    {
        /// <summary>
        /// Zero is the default for an unset field, so an uninitialised value reads as unknown.
        /// </summary>
        UnknownEnumValue = 0,
        External = 1,
        Internal = 2,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        ExternalStandard = External,
        InternalStandard = Internal
    }
}
