using System;
using Mivotor.Common.LogicUtil.Progress;
using Mivotor.DiffModule.UI.Report;
using Mivotor.DiffModule.UI.Report.GridReporter;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.AdminConsole.UserManager.Report
{
    /// <summary>
    /// Report of the user database grid
    /// </summary>
    internal class UserDatabaseGridReport
    {
        /// <summary>
        /// A new empty instance of the report.
        /// </summary>
        public UserDatabaseGridReport()
        {
        }

        /// <summary>
        /// Creates the report for the user database.
        /// </summary>
        /// <param name="grid">grid to report</param>
        /// <param name="orgUnitId">orgUnit id</param>
        /// <param name="reportType">type of report</param>
        public void CreateReport(GridGroupingControl grid, Guid orgUnitId, ReportType reportType)
        {
            var reporter = new GridReporter();

            // Get additional header fields
            var headerFields = reporter.CreateDefaultHeaderFields();
            // The org unit header field is added only when org units are enabled; otherwise
            // orgUnitId is ignored.
            if (LogonData.AreOrgUnitsEnabled)
            {
                headerFields.Add(Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView.ReportHelper.
                                    CreateOrgUnitHeaderField(orgUnitId));
            }

            // The report is written as XML over all columns, with no progress notifier, details
            // writer or custom cell reader.
            reporter.GenerateReport(grid,
                                    new GridReportSettings(
                                        reportType, headerFields, ReportFormat.Xml, true, DiffOption.AllColumns,
                                        progressNotifier: null,
                                        detailsWriter: null),
                                    getCellDisplayText: null);
        }
    }
}
