using System;
using System.Linq;

using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Properties;
using log4net;

using System.ComponentModel;
using System.Transactions;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.TxpCreation
{
  /// <summary>
  /// Cleans up the XVault sequence by recusively deleting it and it's parent
  /// folder if they are not needed anymore.
  /// </summary>
  internal sealed class CleanupXVaultWorkflow : BackgroundWorker
  {
  #region Fields

    /// <summary>
    /// Reference to the logger
    /// </summary>
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(CleanupXVaultWorkflow));
    private static readonly bool s_IsDebugLoggingEnabled = s_Log.IsDebugEnabled;

    /// <summary>
    /// Url to the sequence to be cleaned up
    /// </summary>
    private readonly Uri m_XVaultUri;

    private readonly bool m_IsFailedDownload;

    private readonly WanPerformanceLogger m_WanPerformanceLogger;

  #endregion

  #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="T:CleanupXVaultWorkflow" /> class.
    /// </summary>
    /// <param name="xVaultUri">The x vault URI.</param>
    /// <param name="isFailedDownload">if set to <c>true</c> the sequence we want to clean up was'nt downloaded.</param>
    public CleanupXVaultWorkflow(Uri xVaultUri, bool isFailedDownload)
    {
      m_XVaultUri = xVaultUri;
      m_IsFailedDownload = isFailedDownload;
      DoWork += OnDoWork;
      if (s_IsDebugLoggingEnabled)
        m_WanPerformanceLogger = new WanPerformanceLogger(s_Log);
    }

  #endregion

  #region Methods

    /// <summary>
    /// Called when the CleanupXVault workflow thread is started.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
    private void OnDoWork(object sender, DoWorkEventArgs e)
    {
      Uri url = m_XVaultUri;
      bool isFailedDownload = m_IsFailedDownload;

      if (s_IsDebugLoggingEnabled)
        m_WanPerformanceLogger.InitialisePerformanceLogging(url, "XVault cleanup workflow");

      try
      {
        // setup a new cache exclusively while this job is running
        //thread specific CacheData, that does not get shared with other Workflow-Threads
        Uri parentFolderUri = url.ParentUri();
        Common.UserManagement.Logon.LogonData.DoSchedulerLogon();
        using (ItemCache threadItemCache = new ItemCache())
        {
          // Every ItemCache static call below resolves through this per-thread cache, so it has to
          // be set before the first lookup.
          ItemCache.Current = threadItemCache;
          try
          {
            // check parent folder first, because mostly this exists no more on the second run
            if (!IsParentFolderExistend(parentFolderUri))
          {
              s_Log.Debug("XVault sequence cleanup of '" + url +
                           "' already done."); // previous run deleted the empty folder
              return;
          }
            // mostlly the seq is already deleted here through duplicated call        
            if (CleanupEmptyParentFolder(parentFolderUri))
          {
              // True only when this call deleted a parent folder with no children, so a second
              // call after the sequence was removed only has to drop the leftover folder.
              s_Log.Debug("XVault folder cleanup of '" + parentFolderUri +
                           "' already done."); // empty folder is deleted here
              return;
          }
          // Not already deleted
            s_Log.Debug("XVault sequence cleanup of '" + url +
                         "' is required."); // we need to perform the cleanup
            // Runs in its own transaction with no time limit; any exception thrown here, including
            // the not-redirected case, lands in the outer catch and is only logged.
            RunCleanupSequenceTransaction(url, isFailedDownload);

            // see if the cleanup has been performed synchronously
            LogSequenceExistence(url);

          }
          finally
          {
            // Reset current cache instance on thread.
            ItemCache.Current = null;
          }
        }
      }
      catch (Exception ex)
      {
        s_Log.Error("Error during XVault sequence cleanup of '" + url + "'", ex);
      }
      finally
      {
        if (s_IsDebugLoggingEnabled)
          m_WanPerformanceLogger.FinalizePerformanceLogging("XSC - Total cleanup XVault duration");
      }
    }

    /// <summary>
    /// Delete if empty.
    /// </summary>
    /// <param name="parentFolderUri">parentFolderURL</param>
    /// <returns>were we the one deleteing it: true - we were the one deleting; false - the seq has already been deleted</returns>
    private bool CleanupEmptyParentFolder(Uri parentFolderUri)
    {
      bool success = false;
      try
      {
        using (CacheTransactionScope transaction = new CacheTransactionScope(TransactionScopeOption.RequiresNew))
        {
          SubFolder parentFolder = (SubFolder) ItemCache.GetItem(parentFolderUri);
          if (s_IsDebugLoggingEnabled)
            m_WanPerformanceLogger.LogPerformance("XSC - Subfolder retrieved from ItemCache");

          // A null item means the folder was deleted between the existence check and this lookup,
          // so nothing is done and false is returned.
          if (null != parentFolder) // if null folder was deleted du to previous run of the loop
          {
            // Null children counts as empty; a folder with any child is kept, so a folder still
            // holding the sequence is never removed here.
            if (null == parentFolder.Children || 0 == parentFolder.Children.Count)
            {
              parentFolder.Delete();
              success = true;
            }
          }

          // Completes even when nothing was deleted, so the read-only pass does not roll back.
          transaction.Complete();
        }
      }
      catch (Exception ex)
      {
        // Errors are swallowed and reported as false, which lets the caller continue into the
        // sequence cleanup instead of stopping.
        s_Log.Error("XVault subfolder cleanup of '" + parentFolderUri + "' failed.", ex);
      }
      return success;
    }

    /// <summary>
    /// Logs whether or not the sequence is still existing after the (asynchronous) cleanup has run.
    /// </summary>
    /// <param name="url">URL of the to be deleted sequence.</param>
    private static void LogSequenceExistence(Uri url)
    {
      try
      {
        // Reloading first makes TryExists see the state after the delete rather than a cached
        // copy; absence is logged, presence is silent.
        ItemCache.Reload(url, ItemReloadOptions.MetadataReload);
        if (!ItemCache.TryExists(url))
        {
          s_Log.Info("XVault sequence cleanup of '" + url + "' done.");
        }
      }
      catch
      {
      }
    }

    private void RunCleanupSequenceTransaction(Uri url, bool isFailedDownload)
    {
      using (
        CacheTransactionScope transaction = new CacheTransactionScope(TransactionScopeOption.RequiresNew,
                                                                      TimeSpan.MaxValue, CacheTransactionScopeLockingOption.Immediate))
      {
        Sequence seq = (Sequence) ItemCache.GetItem(url);
        if (s_IsDebugLoggingEnabled)
          m_WanPerformanceLogger.LogPerformance("XSC - Sequence retrieved from ItemCache");

        if (null != seq)
        {
          // Only a sequence with an original URL and both item ids set counts as one half of a
          // redirected pair.
          if (seq.RedirectInfo.OriginalUrl != null && seq.RedirectInfo.RedirectedItemId != System.Guid.Empty && seq.RedirectInfo.OriginalItemId != System.Guid.Empty)
          {
            // Cleanup redirect info before deleting the sequence,
            // in case the XVault has deactivated the redirect check upon removal
            // this is an optimization so we can use the sequence as a flag
            // to indicate that we can start deleting it.
            seq.RedirectInfo.OriginalUrl = null;
            seq.RedirectInfo.RedirectUrl = null;
            // The redirect fields are cleared in the same transaction as the delete, so they
            // commit or roll back together.
            seq.RedirectInfo.OriginalItemId = Guid.Empty;
            seq.RedirectInfo.RedirectedItemId = Guid.Empty;
              

            Cleanup(seq);
          }
          else
          {
            // Without redirect info, deletion is allowed only for a failed download; otherwise the
            // exception leaves the transaction uncompleted so nothing is committed.
            if (isFailedDownload)
            {
              Cleanup(seq);
            }
            else
            {
              throw new InvalidOperationException(string.Format(Resources.CleanupXVaultWorkflow_OnDoWork_The_given_sequence_URI___0___is_not_part_of_a_redirected_pair_of_sequences_, url));
            }

          }

          // Reached only when the sequence exists; a null sequence leaves the scope uncompleted,
          // which has no changes to roll back.
          transaction.Complete();
        }
      }
    }

    private static void Cleanup(IDataItem seq)
    {
        IParentItem parentFolder = seq.Parent;

        // When the sequence is the folder's only child, deleting the folder removes both in one
        // step instead of leaving an empty folder behind.
        if (parentFolder.Children.Count == 1)
        {
            parentFolder.Delete();
        } 
        else
        {
            seq.Delete();
        }
    }

    /// <summary>
    /// Determines whether the parent folder is existend.
    /// </summary>
    /// <param name="parentFolderUri">The parent folder URI.</param>
    /// <returns></returns>
    private static bool IsParentFolderExistend(Uri parentFolderUri)
    {
      bool exists = false;
      try
      {
        // Exceptions from the lookup are swallowed and reported as not existing, which makes the
        // caller treat the cleanup as already done.
        if (!ItemCache.TryExists(parentFolderUri))
        {
          s_Log.Warn("XVault sequence cleanup folder '" + parentFolderUri + "' not found.");
        }
        else
        {
          exists = true;
        }
      }
      catch
      {
      }
      return exists;
    }

    public Uri XVaultUri
    {
        get
        {
            return m_XVaultUri;
        }
    }

    #endregion
  }
}
