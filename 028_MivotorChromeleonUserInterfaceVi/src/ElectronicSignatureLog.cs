/*
 * Signature log whose GetNumberOfErrors counts Error entries, which the helper reports as the
 * verification failure count.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    public class ElectronicSignatureLog : ReportLog
    {
        public int GetNumberOfErrors()
        {
            return LogItems.Count(li => (li.LogItemType == LogItemType.Error));
        }
    }
}
