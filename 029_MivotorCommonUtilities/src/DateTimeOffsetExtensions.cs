using System;
using System.Globalization;

namespace Mivotor.Common.Utilities
{
    public static class DateTimeOffsetExtensions
    {
        /// <summary>
        /// The tool tip of a time shown as it was taken: the same moment in this computer's time
        /// zone, with the zone's name.
        /// </summary>
        public static string GetLocalTimeTooltip(this DateTimeOffset value)
        {
            return string.Format(CultureInfo.CurrentCulture, "{0} ({1})", value.ToLocalTime().DateTime.ToString(CultureInfo.CurrentCulture), TimeZoneInfo.Local.DisplayName);
        }
    }
}
