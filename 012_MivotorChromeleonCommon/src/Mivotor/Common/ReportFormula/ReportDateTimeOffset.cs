using System;
using System.Globalization;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// A time of a report value: the time with its offset from UTC, and whether that offset is
    /// known (times of old data were stored without their zone).
    /// </summary>
    public struct ReportDateTimeOffset : IComparable<ReportDateTimeOffset>, IComparable
    {
        private readonly DateTimeOffset m_DateTimeOffset;
        private readonly bool m_IsUnknownTimeOffset;

        public ReportDateTimeOffset(DateTimeOffset dateTimeOffset, bool isUnknownTimeOffset)
        {
            m_DateTimeOffset = dateTimeOffset;
            m_IsUnknownTimeOffset = isUnknownTimeOffset;
        }

        /// <summary>A time in the zone its kind says; an unspecified kind counts as local.</summary>
        public ReportDateTimeOffset(DateTime dateTime)
            : this(dateTime.Kind == DateTimeKind.Utc ? new DateTimeOffset(dateTime) : new DateTimeOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Local)), false)
        {
        }

        public DateTimeOffset DateTimeOffset
        {
            get { return m_DateTimeOffset; }
        }

        public bool IsUnknownTimeOffset
        {
            get { return m_IsUnknownTimeOffset; }
        }

        public DateTime LocalDateTime
        {
            get { return m_DateTimeOffset.LocalDateTime; }
        }

        public DateTime UtcDateTime
        {
            get { return m_DateTimeOffset.UtcDateTime; }
        }

        /// <summary>Orders by the instant in time.</summary>
        public int CompareTo(ReportDateTimeOffset other)
        {
            return m_DateTimeOffset.CompareTo(other.m_DateTimeOffset);
        }

        int IComparable.CompareTo(object obj)
        {
            return CompareTo((ReportDateTimeOffset)obj);
        }

        /// <summary>The time in the current culture; with its offset when the offset is known.</summary>
        public override string ToString()
        {
            if (m_IsUnknownTimeOffset)
                return m_DateTimeOffset.DateTime.ToString(CultureInfo.CurrentCulture);
            return m_DateTimeOffset.ToString(CultureInfo.CurrentCulture);
        }
    }
}
