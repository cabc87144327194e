namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail
{
    /// <summary>
    /// Specifies the event type for a fraction collection command.
    /// </summary>
    public enum FractionCollectionMode
    {
        /// <summary>
        /// Fractions that span a specified period of time.
        /// </summary>
        CollectByTime = 0,

        /// <summary>
        /// Fractions that span a period of time defined by a peak.
        /// </summary>
        CollectByPeak = 1,
    }
}
