namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Values are exchanged with the server; FileEmpty reports that there was no data to transform.
    /// </summary>
    public enum FormatNegotiationResult
    {
        OriginalRequested = 0,
        Transformed = 1,
        Original = 2,
        NoTransformationAvailable = 3,
        FileEmpty = 4,
        UnknownEnumValue = 5,
        // Names the signal mapper uses.
        OriginalFormat = Original,
        FormatNotSupported = NoTransformationAvailable,
        NonePossible = FileEmpty,
    }

    /// <summary>
    /// Zero is reserved for unrecognised values, so a default-initialised mode is neither All nor
    /// SingleIndex.
    /// </summary>
    public enum GetInstrumentMethodMode
    {
        UnknownEnumValue = 0,
        All = 1,
        SingleIndex = 2,
    }

    /// <summary>
    /// Irrelevant marks requests where the content type has no effect on the result.
    /// </summary>
    public enum RawFileContentType
    {
        Binary = 0,
        AuditTrail = 1,
        Irrelevant = 2,
        UnknownEnumValue = 3,
        // Names the item mappers use: plain file data, or an audit trail file read with its header.
        Data = Binary,
        Default = Binary,
        DataWithExtension = AuditTrail,
    }
}
