namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Information about available and used size of a data vault database.
    /// </summary>
    public struct DatabaseSizeInfo
    {
        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="isSizeLimitedEdition">Specifies whether a size-limited SQL Server edition is used e.g. SQL Server Express.</param>
        /// <param name="editionDatabaseSizeLimit">The maximum database size of a the used edition in bytes (e.g. 10 GB for SQL Server Express). Zero if no size limit exists.</param>
        /// <param name="usedDatabaseSize">The current used database size in bytes.</param>
        public DatabaseSizeInfo(bool isSizeLimitedEdition, long editionDatabaseSizeLimit, long usedDatabaseSize) : this()
        {
            // No check ties the values together; a limit of zero means no limit, so callers must
            // test for zero before comparing used size against it.
            IsSizeLimitedEdition = isSizeLimitedEdition;
            EditionDatabaseSizeLimit = editionDatabaseSizeLimit;
            // With the struct's default constructor all members are false or zero, which reads as
            // an unlimited edition with nothing used.
            UsedDatabaseSize = usedDatabaseSize;
        }

        /// <summary>
        /// Specifies whether a limited edition is used, e.g. no named edition but a built-in maximum size like SQL Server Express.
        /// </summary>
        public bool IsSizeLimitedEdition { get; private set; }

        /// <summary>
        /// The maximum database size of the used edition in bytes (e.g. 10 GB for SQL Server Express), zero if there is no size limit.
        /// </summary>
        public long EditionDatabaseSizeLimit { get; private set; }

        /// <summary>
        /// The current used database size in bytes.
        /// </summary>
        public long UsedDatabaseSize { get; private set; }
    }
}
