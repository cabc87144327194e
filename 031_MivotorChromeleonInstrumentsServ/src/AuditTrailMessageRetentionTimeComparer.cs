namespace Mivotor.Chromeleon.Instruments.Server
{
    using System;

    /// <summary>
    /// Comparer for <see cref="InstrumentServerInterfaces.AuditTrailMessage"/> based on their retention time.
    /// </summary>
    public class AuditTrailMessageRetentionTimeComparer : System.Collections.Generic.IComparer<InstrumentServerInterfaces.AuditTrailMessage>
    {
        #region Operations

        /// <summary>
        /// Compares two objects and returns a value indicating whether one is less than, equal to, or greater than the other.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>A signed integer that indicates the relative values of x and y, <br/>
        /// as shown in the following table:
        /// <list type="table">
        /// <listheader>
        /// <term>Value</term>
        /// <description>Meaning</description>
        /// </listheader>
        /// <item>
        /// <term>Less than zero</term>
        /// <description>x is less than y.</description>
        /// </item>
        /// <item>
        /// <term>Zero</term>
        /// <description>x equals y.</description>
        /// </item>
        /// <item>
        /// <term>Greater than zero</term>
        /// <description>x is greater than y.</description>
        /// </item>
        /// </list>
        /// </returns>
        public int Compare(InstrumentServerInterfaces.AuditTrailMessage x, InstrumentServerInterfaces.AuditTrailMessage y)
        {
            if (x == null) 
            {
                throw new ArgumentNullException("x");
            }

            if (y == null) 
            {
                throw new ArgumentNullException("y");
            }

            int result;
            // Messages without a retention time sort before all timed messages, and two untimed
            // messages compare equal.
            if (x.RetentionTime != null && y.RetentionTime != null)
            {
                // Timed messages are compared with == and <, so a NaN retention time compares
                // greater than any other time.
                result = x.RetentionTime.Value == y.RetentionTime.Value ? 0 : x.RetentionTime.Value < y.RetentionTime.Value ? -1 : 1;
            } 
            else if (x.RetentionTime == null && y.RetentionTime == null) 
            {
                result = 0;
            }
            else
            {
                result = x.RetentionTime == null ? -1 : 1;
            }

            return result;
        }
        #endregion
    }
}
