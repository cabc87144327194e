using System;
using System.Globalization;

namespace Mivotor.DiffModule.UI.Report
{
    /// <summary>A field of a report's header: its key, the name shown and the value.</summary>
    public class ReportHeaderField
    {
        public ReportHeaderField(string id, string name, string value)
        {
            Id = id;
            Name = name;
            Value = value;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public string Value { get; private set; }

        /// <summary>The field of the time range a report covers.</summary>
        public static ReportHeaderField CreateTimeRangeHeaderField(DateTime from, DateTime to)
        {
            return new ReportHeaderField("time_range", "Time Range",
                string.Format(CultureInfo.CurrentCulture, "{0} - {1}", from, to));
        }
    }
}
