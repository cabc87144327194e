/*
 * Holds the details writer and the extra header fields for an audit trail report, both set only in
 * the constructor.
 */
using System.Collections.Generic;
using Mivotor.DiffModule.UI.Report;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView
{
    /// <summary>
    /// Reporting arguments for the Audit Trail Report.
    /// </summary>
    internal class ReportingArguments
    {
        public DetailsWriter DetailsWriter { get; private set; }
        /// <summary>
        /// Whatever sequence the caller passes is stored as given and may be null.
        /// </summary>
        public IEnumerable<ReportHeaderField> AdditionalReportHeaderFields
        {
            get;
            private set;
        }

        public ReportingArguments(DetailsWriter detailsWriter, IEnumerable<ReportHeaderField> additionalHeaderFields)
        {
            DetailsWriter = detailsWriter;
            AdditionalReportHeaderFields = additionalHeaderFields;
        }
    }
}
