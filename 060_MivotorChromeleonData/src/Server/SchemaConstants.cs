namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Schema column size limits.
    /// </summary>
    internal static class SchemaConstants
    {
        /// <summary>
        /// Upper size limits for short string and binary columns; both limits are 2000.
        /// </summary>
        public const int MaxShortStringColumnSize = 2000;
        public const int MaxShortBinaryColumnSize = 2000;
    }
}
