namespace Mivotor.Chromeleon.Common.LicenseManagement
{
  using System;
  using System.ComponentModel;
  using log4net;

  /// <summary>
  /// Asynchronously retrieves license features to be used by modules as described below in the remarks section.
  /// </summary>
  /// <remarks>
  /// This is a helper class useful for license management in long running processes like the Chromeleon client.
  /// It performs the license retrieval asynchronously in the background,
  /// so the application can quickly access the last retrieved license features
  /// without the need to wait for license information.
  /// It will automatically re-retrieve license information whenever license has changed.
  /// It is therefore not necessary to poll for license features repeatedly (throughout the lifetime of the object) - as
  /// long as the object itself (or any class encapsulating it) exists, such polling will be done by the system.
  /// This approach ensures that actual license will always be properly reported,
  /// but prevents applications from having to be paused waiting for the retrieval of license features.
  /// </remarks>
  public class LicenseRetriever : IDisposable
  {
    /// <summary>
    /// Instantiates a new LicenseRetriever object.
    /// </summary>
    public LicenseRetriever()
    {
      ILicenseClient licenseService = ServiceLocator.GetService<ILicenseClient>();
      // Each LicenseChanged event starts a new background retrieval for as long as this object
      // stays subscribed.
      licenseService.LicenseChanged += OnLicenseChanged;

      m_LicenseInfoLock = new object();

      // The first retrieval starts at once; until it finishes, GetLicenseFeatures returns null for
      // both outputs.
      StartRetrieval();
    }
    
    /// <summary>
    /// Gets available license type and its features. Does not block and returns information from the last finished retrieval.
    /// </summary>    
    /// <param name="summary"> Returns license type and its feature IDs. </param>
    /// <param name="retrievalError"> Returns error occurred during previous license retrieval (null means no error). </param>
    public void GetLicenseFeatures(out LicenseSummary summary, out Exception retrievalError)
    {      
      // Both values are read under the same lock that guards their update, so a caller never sees
      // a half-applied update.
      lock(m_LicenseInfoLock)
      {
        summary = m_LicenseSummary;
        retrievalError = m_RetrievalError;
      }
    }

    private readonly object m_LicenseInfoLock;
    private LicenseSummary m_LicenseSummary;
    private Exception m_RetrievalError;   // no error shows other classes that a retrieval was done the first time
    private BackgroundWorker m_BackgroundWorker;

    private static readonly ILog sm_Log = LogManager.GetLogger (typeof (LicenseRetriever));

    /// <summary>
    /// Does all necessary cleanup required for the current object.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases unmanaged Resources.
    /// </summary>
    /// <param name="disposing"> Determines wether to release managed resources (true) or not (false). </param>
    protected virtual void Dispose(Boolean disposing)
    {
      if (disposing)
      {
        ILicenseClient licenseService = ServiceLocator.GetService<ILicenseClient>();
        if (m_BackgroundWorker != null)
        {
          if (m_BackgroundWorker.IsBusy)
          {
            // Cancelling only sets CancellationPending; a service call already in progress runs to
            // completion.
            m_BackgroundWorker.CancelAsync();
          }
          m_BackgroundWorker.Dispose();
          m_BackgroundWorker = null;
        }
        // Unsubscribing keeps later license changes from starting new retrievals.
        if (licenseService != null)
          licenseService.LicenseChanged -= OnLicenseChanged;
      }
    }

    private void StartRetrieval()
    {
      m_BackgroundWorker = new BackgroundWorker();
      m_BackgroundWorker.WorkerSupportsCancellation = true;
      m_BackgroundWorker.DoWork += new DoWorkEventHandler(DoLicenseRetrieval);
      RunWorkerCompletedEventHandler doAfterLicenseFeaturesReceived = new RunWorkerCompletedEventHandler(OnLicenseReceived);
      m_BackgroundWorker.RunWorkerCompleted += doAfterLicenseFeaturesReceived;

      m_BackgroundWorker.RunWorkerAsync();  // no need to call worker again - and especially not from within!
    }

    /// <summary>
    /// Retrieves the License.
    /// </summary>
    /// <remarks>
    /// Method is <i>automatically</i> called multiple times during the lifetime of the object
    /// (and therefore should not be called directly). Documented only for reference.
    /// </remarks>
    private void DoLicenseRetrieval(object sender, DoWorkEventArgs eventArgs)
    {
      Exception retrievalError = null;
      LicenseManagementInformation licenseInfo = null;
      BackgroundWorker worker = sender as BackgroundWorker;

      try
      {
        ILicenseClient licenseService = ServiceLocator.GetService<ILicenseClient>();
        // A worker cancelled before this point skips the service call; the finally block then
        // clears the stored error and keeps the previous summary.
        if (!worker.CancellationPending)
        {
          // asynchron can be a little longer => take only summary - safes counting XBU
          licenseInfo = licenseService.GetInformation (LicenseManagementInformationRequest.CreateSummaryOnlyRequest());
        }
      }
      catch (LicenseException ex)
      {
        sm_Log.Warn(ex.Message, ex);
        retrievalError = ex;
      }
      catch (Exception ex)
      {
        sm_Log.Error(ex.Message, ex);
        retrievalError = ex;
      }
      finally
      {
        lock (m_LicenseInfoLock)
        {
          // A missing result or summary keeps the last good summary, so after a failed retrieval
          // callers see it together with the new error.
          if ((licenseInfo != null) && (licenseInfo.Summary != null))
          {
            m_LicenseSummary = licenseInfo.Summary;
          }

          // The error is always overwritten, so a successful retrieval clears an earlier error.
          m_RetrievalError = retrievalError;
        }
      }

      if (worker.CancellationPending)
      {
        eventArgs.Cancel = true;
        return;
      }
    }

    private void OnLicenseReceived(Object sender, RunWorkerCompletedEventArgs eventArgs)
    {
      // Once the worker has finished, Dispose has nothing to cancel.
      m_BackgroundWorker = null;
    }

    private void OnLicenseChanged(object sender, LicenseChangedEventArgs eventArgs)
    {
      StartRetrieval();
    }
  }
}
