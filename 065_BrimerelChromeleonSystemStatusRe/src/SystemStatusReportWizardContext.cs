using System.Collections.Generic;

namespace Brimerel.Chromeleon.SystemStatusReport
{
  /// <summary>
  /// Shared state passed between wizard pages and the report-generation worker, plus the events
  /// that let the worker update the summary page.
  /// </summary>
  public class SystemStatusReportWizardContext : ISsrWizardContext
  {
    /// <summary>
    /// Event handler for updating the summary page of the wizard from a worker thread.
    /// </summary>
    public event SSREventHandler UpdateSummary;

    /// <summary>
    /// Event handler for resetting the Cancel and Save As buttons on the summary page after the cancel button is clicked.
    /// </summary>
    public event System.EventHandler ResetSummaryPageButtons;

    /// <summary>
    /// A dictionary of report names to bool values of whether the report requires admin rights to run.
    /// </summary>
    public Dictionary<string, bool> RequiredReports { get; set; }

    /// <summary>
    /// The full path of the folder where reports should be output.
    /// </summary>
    public string ReportsFolder { get; set; }

    /// <summary>
    /// Text collected during report generation that is displayed in the summary wizard page.
    /// </summary>
    public ReportsSummaryLog LogFile { get; set; }

    /// <summary>
    /// Indicates whether the wizard is interactive.
    /// </summary>
    public bool Interactive { get; set; }

    /// <summary>
    /// The base folder to which to save reports regardless of the folder specified on the main page.
    /// </summary>
    public string BaseReportsFolder { get; set; }

    /// <summary>
    /// The number of days for which to get instrument audit trail and plot data.
    /// </summary>
    public int InstrumentAuditTrailDays { get; set; }

    /// <summary>
    /// Indicates whether errors occurred while trying to validate the values on the wizard pages.
    /// </summary>
    public bool HasErrors { get; set; }

    /// <summary>
    /// Signals that some thread wants to update the Summary log that is displayed on the page that appears after the reports are completed.
    /// </summary>
    /// <param name="args">SSR Event Arguments.</param>
    public void OnUpdateSummary(SSREventArgs args)
    {
      // Copying the delegate to a local first means a handler removed on another thread between
      // the null check and the call cannot cause a null invocation.
      var eventUpdate = UpdateSummary;
      if (eventUpdate != null)
      {
        // Handlers run on the raising thread, which may be a worker thread, so a handler that
        // touches controls has to marshal to the UI thread itself.
        eventUpdate(this, args);
      }
    }

    /// <summary>
    /// Signals that the user has clicked the cancel button during this time and the Cancel and Save As buttons need to be reset.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    public void OnResetSummaryPageButtons(System.EventArgs e)
    {
      // Same local copy as in OnUpdateSummary, so unsubscribing concurrently is not a problem.
      var eventClick = ResetSummaryPageButtons;
      if (eventClick != null)
      {
        eventClick(this, e);
      }
    }

    /// <summary>
    /// Signals that the user wants to continue and so any previous error message can be overwritten.
    /// </summary>
    public void ClearErrors()
    {
    }
  }
}
