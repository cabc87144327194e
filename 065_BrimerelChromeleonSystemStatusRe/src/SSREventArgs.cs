using System;

namespace Brimerel.Chromeleon.SystemStatusReport
{
    /// <summary>
    /// Carries one summary update from the report generation: the report it concerns, its state and a
    /// line of text for the summary.
    /// </summary>
    public class SSREventArgs : EventArgs
    {
        public SSREventArgs(string reportName, EventStatus status, string message)
        {
            ReportName = reportName;
            Status = status;
            Message = message;
        }

        public string ReportName { get; private set; }

        public EventStatus Status { get; private set; }

        public string Message { get; private set; }
    }
}
