/*
 * Identifies a daily audit trail file by one UTC calendar day. It can be built from any DateTime
 * or from a file path whose name, without its extension, parses as a date. Both constructors
 * reduce the value to UTC midnight, so equality, hashing and ToString all depend on that day
 * alone. ToString gives the yyyy-MM-dd file name, and MatchesFilter tells whether the file's day
 * overlaps an AuditTrailFilter window.
 */
using System;
using System.Globalization;
using System.IO;

namespace Mivotor.Chromeleon.Common.Scheduler.AuditTrail
{
    /// <summary>
    /// This struct identifies the audit trail files by a unique name, the name is just the start date in UTC
    /// <see cref="s_FileNameFormat"/> for the name format of the log files.
    /// </summary>
    internal struct AuditTrailFileId
    {
        private static readonly string s_FileNameFormat = "yyyy-MM-dd";
        private readonly DateTime m_UtcDate;

        public AuditTrailFileId(DateTime dateTime)
        {
            // ToUniversalDate converts a Local or Unspecified value to UTC before dropping the
            // time of day. For example, a local 01:00 in a zone ahead of UTC falls on the previous
            // UTC day.
            m_UtcDate = ToUniversalDate(dateTime);
        }

        public AuditTrailFileId(string fullPath)
        {
            string fileName = Path.GetFileNameWithoutExtension(fullPath);

            DateTime dateTime;
            // AssumeUniversal together with AdjustToUniversal reads a bare yyyy-MM-dd name as UTC
            // midnight rather than local time, so ToUniversalDate keeps the same day. A name that
            // does not parse raises ArgumentException with the full path in the message.
            if (!DateTime.TryParse(fileName, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out dateTime))
            {
                var message = $"invalid path: '{fullPath}'";
                throw new ArgumentException(message);
            }

            m_UtcDate = ToUniversalDate(dateTime);
        }

        /// <summary>
        /// The date component of a UTC date time in the format yyyy-MM-dd
        /// </summary>
        public DateTime Date
        {
            get
            {
                return m_UtcDate;
            }
        }

        public bool Equals(AuditTrailFileId other)
        {
            return Date.Equals(other.Date);
        }

        public static bool operator ==(AuditTrailFileId first, AuditTrailFileId second)
        {
            return first.Equals(second);
        }

        public static bool operator !=(AuditTrailFileId first, AuditTrailFileId second)
        {
            return !(first == second);
        }

        public override bool Equals(object obj)
        {
            return (obj is AuditTrailFileId) && (this == (AuditTrailFileId)obj);
        }

        public override int GetHashCode()
        {
            return Date.GetHashCode();
        }

        public override string ToString()
        {
            return Date.ToString(s_FileNameFormat, DateTimeFormatInfo.InvariantInfo);
        }

        public bool MatchesFilter(AuditTrailFilter filter)
        {
            // Compares whole days: both filter bounds are converted to UTC and cut to midnight. A
            // file therefore matches when its day lies in the inclusive day range, even if the
            // filter starts or ends mid-day. The default MinValue to MaxValue filter matches every
            // file.
            return (filter.From.UtcDateTime.Date <= Date) && (Date <= filter.To.UtcDateTime.Date);
        }

        private static DateTime ToUniversalDate(DateTime value)
        {
            return value.ToUniversalTime().Date;
        }
    }
}
