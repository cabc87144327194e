namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Constants used for item audit trail details.
    /// </summary>
    public class ItemAuditTrailConstants
    {
        /// <summary>
        /// Version number written with audit trail details so readers can tell the format.
        /// </summary>
        public const byte DetailsVersionNumber = 1;

        public const string AuditTrailDetailsTag = "DATD";
    }
}
