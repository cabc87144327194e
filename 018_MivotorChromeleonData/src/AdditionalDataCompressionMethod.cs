namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Identifies a compression method for double array in ADF
    /// </summary>
    public enum AdditionalDataCompressionMethod
    {
        /// <summary>Unknown enumeration value</summary>
        UnknownEnumValue = 0,

        /// <summary>
        /// EzCm6 (from CmWin assembly) LMZA compression
        /// </summary>
        Lzma = 1,
    }
}
