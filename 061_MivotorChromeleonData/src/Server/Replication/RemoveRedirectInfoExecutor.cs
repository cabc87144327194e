/*
 * Removes a sequence's redirect info on the network vault as the scheduler user. It opens database
 * access for the redirected item's vault and checks that active redirect info exists. It then
 * saves a command marking that info deleted, clears the XVault item's replication transactions,
 * commits, checks that the redirect info is now empty, and cleans up temporary replication data.
 * Every failure is logged and rethrown; the database is rolled back only if nothing was committed,
 * and the access object is always disposed.
 */
using System;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Logon = Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using log4net;
using Mivotor.Chromeleon.Data.Replication;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
  internal sealed class RemoveRedirectInfoExecutor : IRemoveRedirectInfoExecutor
  {
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(RemoveRedirectInfoExecutor));
    /// <summary>
    /// Used both for the database access and for a separate facade that resolves the sequence item
    /// id.
    /// </summary>
    private readonly IDataVaultServiceFacadeFactory m_DataVaultServiceFacadeFactory;

    public RemoveRedirectInfoExecutor(IDataVaultServiceFacadeFactory dataVaultServiceFacadeFactory)
    {
      m_DataVaultServiceFacadeFactory = dataVaultServiceFacadeFactory;
    }

    #region IRemoveRedirectInfoExecutor

    /// <summary>
    /// Returns true on success and never returns false: a failed check, a null save result or any
    /// other exception is rethrown to the caller.
    /// </summary>
    public bool Execute(TxpItemId commandData)
    {
      if (commandData == null)
        throw new ArgumentNullException("commandData");

      s_Log.DebugFormat("Removing redirect info for: {0}", commandData.RedirectedItemUrl);
      IDataBaseAccess dataBaseAccess = null;
      bool txCommitted = false;
      var failed = false;

      try
      {
        dataBaseAccess = new DataBaseAccess(commandData.RedirectedItemUrl.GetDataVaultUrl(), m_DataVaultServiceFacadeFactory);
        // Called after the database access exists, so a logon failure still passes through the
        // rollback and dispose in finally.
        EnsureSchedulerLogon();
        INetworkVaultRedirectInfoCheck networkVaultRedirectInfoCheck = new NetworkVaultRedirectInfoCheck(dataBaseAccess);
        if (networkVaultRedirectInfoCheck.CheckActiveRedirectInfoBeforeRemovingRedirection(commandData))
        {
          // Resolves the id through its own facade connection, which is opened and disposed inside
          // GetSequenceItemIdFromDatabase.
          var sequenceItemId = GetSequenceItemIdFromDatabase(m_DataVaultServiceFacadeFactory, commandData.RedirectedItemUrl);
          var saveCommand = CreateRemoveRedirectInfoSaveCommand(sequenceItemId);
          var result = dataBaseAccess.Save(saveCommand);
          if (result == null)
          {
            throw new InvalidOperationException(string.Format(Resources.RemoveRedirectInfoExecutor_Execute_Invalid_save_result_when_removing_redirect_info_for__0__, commandData.RedirectedItemUrl));
          }

          // Cleanup replication metadata before committing the tranaction - avoid overlapping remove & replicate
          var xVaultItemId = commandData.XVaultItemId;
          dataBaseAccess.CleanupReplicationTransactions(xVaultItemId);
          
          dataBaseAccess.CommitSave();
          // From here on a failure no longer triggers a rollback, because the removal is already
          // committed.
          txCommitted = true;
          // E.g. if this check fails, the exception is rethrown, but finally skips Rollback
          // because txCommitted is true and only disposes.
          if (!networkVaultRedirectInfoCheck.CheckEmptyRedirectInfoAfterRemovalRedirection(commandData))
          {
            throw new InvalidOperationException(string.Format(Resources.RemoveRedirectInfoExecutor_Execute_Redirect_info_of___0___is_not_removed_after_database_commit_, commandData.RedirectedItemUrl));
          }
          s_Log.DebugFormat("Removed redirect info for: {0}", commandData.RedirectedItemUrl);

          // Temp data cleanup runs only after the commit and the emptiness check have both
          // succeeded.
          var networkVaultReplicationTempDataCleaner = new NetworkVaultReplicationTempDataCleaner(dataBaseAccess, commandData);
          networkVaultReplicationTempDataCleaner.Cleanup();
          s_Log.DebugFormat("Called cleanup of temp data for '{0}'", commandData.RedirectedItemUrl);
          return true;
        }
        else
        {
          throw new InvalidOperationException(string.Format(Resources.RemoveRedirectInfoExecutor_Execute_Invalid_redirect_info_found_for__0___, commandData.RedirectedItemUrl));
        }
      }
      catch (Exception ex)
      {
        failed = true;
        s_Log.Error("Removing redirect info of sequence '" + commandData.RedirectedItemUrl + "' failed.", ex);
        throw;
      }
      finally
      {
        // Rolls back when an exception was thrown and nothing was committed, then disposes the
        // connection.
        if (failed && !txCommitted && dataBaseAccess != null)
        {
          dataBaseAccess.Rollback();
        }

        if (dataBaseAccess != null)
          dataBaseAccess.Dispose();
      }
    }

    #endregion

    #region private

    /// <summary>
    /// Builds a save command holding only redirect info for the sequence item, marked Deleted and
    /// attributed to the scheduler user.
    /// </summary>
    private SaveCommand CreateRemoveRedirectInfoSaveCommand(Guid sequenceItemId)
    {
      SaveCommand cmd = new SaveCommand();

      RedirectInfo info = CreateIsUploadedByServiceRedirectInfo();
      SaveCommandTransformations.SetRedirectInfo(cmd, sequenceItemId, info, ItemOperation.Deleted, 0);
      SaveCommandTransformations.SetCurrentTransaction(cmd, "", "");
      return cmd;
    }

    /// <summary>
    /// A null facade from the factory becomes a DataVaultServiceFacadeCreationFailedException; the
    /// using block disposes the facade in either case.
    /// </summary>
    private static Guid GetSequenceItemIdFromDatabase(IDataVaultServiceFacadeFactory dataVaultServiceFacadeFactory, Uri sequenceUri)
    {
      Guid sequenceItemId;
      using (IDataVaultServiceFacade dataVaultServiceFacade = dataVaultServiceFacadeFactory.CreateDataVaultServiceFacadeInstance(sequenceUri.GetDataVaultUrl()))
      {
        if (dataVaultServiceFacade != null)
        {
          sequenceItemId = dataVaultServiceFacade.GetId(sequenceUri);
        }
        else
        {
          throw new DataVaultServiceFacadeCreationFailedException(Resources.Failed_to_connect_database_access);
        }
      }
      return sequenceItemId;
    }

    /// <summary>
    /// Only User is set, using the resource display name and the scheduler's user id.
    /// </summary>
    private static RedirectInfo CreateIsUploadedByServiceRedirectInfo()
    {
      RedirectInfo info = new RedirectInfo();
      info.User = new UserData(Resources.Scheduler_Server__Remove_RedirectInfo_, UserManagerConst.USER_ID_SCHEDULER);
      return info;
    }

    /// <summary>
    /// Does nothing when user mode is off or a user is already logged on; a failed scheduler logon
    /// is logged and rethrown.
    /// </summary>
    private static void EnsureSchedulerLogon()
    {
      // avoid logon when logon service is not running
      if (!Logon.LogonData.IsUserModeEnabled)
        return;
      if (!Logon.LogonData.IsLoggedOn)
      {
        try
        {
          s_Log.Debug("Trying to log in as Scheduler");
          Logon.LogonData.DoSchedulerLogon();
          s_Log.Debug("Scheduler is logged in.");
        }
        catch (Exception ex)
        {
          s_Log.Error("ERROR during Scheduler Logon", ex);
          throw;
        }
      }
    }

    #endregion 
  }
}
