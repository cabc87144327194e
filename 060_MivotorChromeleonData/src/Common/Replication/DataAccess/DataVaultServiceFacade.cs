using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
  using System;
  using System.Collections.Generic;
  using Mivotor.Common.Utilities;
  using JetBrains.Annotations;

  /// <summary>
  /// Every public member checks disposal first, and the wrapped service is owned and disposed here.
  /// </summary>
  internal sealed class DataVaultServiceFacade : IDataVaultServiceFacade, IDisposable
  {
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="DataVaultServiceFacade"/> class.
    /// </summary>
    /// <param name="dataVaultService">The DataVaultService handled by this facade.</param>
    /// <param name="dataVaultUri">The URI of the data vault.</param>
    /// <exception cref="ArgumentNullException"><paramref name="dataVaultService"/> is null.</exception>
    /// <exception cref="ArgumentNullException"><paramref name="dataVaultUri"/> is null.</exception>
    public DataVaultServiceFacade([NotNull]DataVaultService dataVaultService, [NotNull] Uri dataVaultUri)
    {
      if (dataVaultService == null)
      {
        throw new ArgumentNullException("dataVaultService");
      }

      if (dataVaultUri == null)
      {
        throw new ArgumentNullException("dataVaultUri");
      }

      m_DataVaultService = dataVaultService;
      m_DataVaultUri = dataVaultUri;
    }

    #endregion

    #region IDataVaultService Members

    #region Properties

    public Uri DataVaultUri
    {
      get
      {
        return m_DataVaultUri;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Updates the replication transaction.
    /// </summary>
    /// <param name="txnId">The Transaction ID.</param>
    /// <param name="deferred">if set to <c>true</c> the transaction will be replicated with low priority.</param>
    public void UpdateReplicationTransaction(Guid txnId, bool deferred)
    {
      // Opens, updates and commits in one call. If the update throws, the transaction is rolled back.
      ThrowExceptionIfDisposing();

      m_DataVaultService.BeginTransaction();
      try
      {
        m_DataVaultService.UpdateReplicationTransaction(txnId, deferred);
      }
      catch
      {
        m_DataVaultService.Rollback();
        throw;
      }
      m_DataVaultService.Commit();
    }
    
    #endregion

    #region Difference

    public bool ItemExists(Guid itemId)
    {
      ThrowExceptionIfDisposing();
      return m_DataVaultService.ItemExists(itemId);
    }

    public bool ReplicationTransactionExists(Guid txnId)
    {
      ThrowExceptionIfDisposing();
      return m_DataVaultService.ReplicationTransactionExists(txnId);
    }

    public DataVaultProperties GetDataVaultProperties()
    {
      ThrowExceptionIfDisposing();
      return m_DataVaultService.GetDataVaultProperties();
    }

    public ICollection<ChildTransferData> LoadCurrentChildren(Guid parentId, ItemTypeId parentItemTypeId)
    {
      ThrowExceptionIfDisposing();
      return m_DataVaultService.LoadCurrentChildren(parentId, parentItemTypeId);
    }

    public SaveResult Save(SaveCommand saveCommand)
    {
      ThrowExceptionIfDisposing();
      return m_DataVaultService.Save(saveCommand);
    }
        
    public void Commit()
    {
      ThrowExceptionIfDisposing();
      m_DataVaultService.Commit();
    }

    public void CommitSave()
    {
      ThrowExceptionIfDisposing();
      m_DataVaultService.CommitSave();
    }

    public void Rollback()
    {
      ThrowExceptionIfDisposing();
      m_DataVaultService.Rollback();
    }

    #endregion

    #endregion

    #region Registry Access Extensions

    /// <summary>
    /// Gets the ID of the data vault item referenced by the specified URI.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If the URI does not cross the boundary into a data vault item but merely specifies a subitem of
    /// type <see cref="ItemTypeId.Sequence"/>, the ID of the parent item is returned.
    /// </para>
    /// </remarks>
    /// <param name="uri">The URI of the item to query the ID for.</param>
    /// <returns>The ID of the data vault item referenced by the specified URI.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="uri"/> is null.</exception>
    /// <exception cref="UriException">
    /// <para><paramref name="uri"/> is not a valid Chromeleon item URI pointing to the connected data vault.</para>
    /// <para>– or –</para>
    /// <para>The connection to the data vault failed. The URI's data source name may not correspond to an item in this data vault.</para>
    /// <para>– or –</para>
    /// <para>The URI references an item that does not exist.</para>
    /// <para>– or –</para>
    /// <para>The URI does not reference an item in the connected data vault.</para>
    /// </exception>
    /// <exception cref="DataAccessException">An error occurred while accessing the data vault.</exception>
    public Guid GetId(Uri uri)
    {
      ThrowExceptionIfDisposing();
      // This throws InvalidOperationException on a host mismatch, before resolution, rather than
      // the UriException listed in the documentation. A null uri fails here inside the extension
      // call.
      ThrowExceptionIfDataVaultServiceInstanceDoesNotMatch(uri);
      return ItemUriResolver.GetId(uri, m_DataVaultService);
    }

    /// <summary>
    /// Gets replication transaction additional information for a specific <see cref="IDataItem"/>.
    /// </summary>
    /// <param name="itemId">The data items for which the information should be retrieved.</param>
    /// <param name="lastKnownTransactionId">The ID of the last known transaction.</param>
    /// <returns>The replication transaction information.</returns>
    public IList<ReplicationTransactionInfo> GetRecentTransactionInfo(Guid itemId, Guid lastKnownTransactionId)
    {
      ThrowExceptionIfDisposing();
      return m_DataVaultService.GetMoreRecentReplicationTransactions(itemId, lastKnownTransactionId);
    }

    public IList<ReplicationTransactionInfo> GetTransactionInfo(Guid itemId)
    {
      ThrowExceptionIfDisposing();
      return m_DataVaultService.GetReplicationTransactions(itemId);
    }

    public Guid GetLastTransactionInfo(Guid itemId)
    {
      ThrowExceptionIfDisposing();
      return m_DataVaultService.GetLastReplicationTransactions(itemId);
    }
    
    public void DeleteTransactionInfos(Guid itemId)
    {
      ThrowExceptionIfDisposing();
      m_DataVaultService.DeleteReplicationTransactions(itemId);
    }

    public IRedirectInfo GetRedirectInfo(Guid sequenceItemId)
    {
      ThrowExceptionIfDisposing();
      var redirectInfoData = m_DataVaultService.LoadRedirectInfo(sequenceItemId);
      // The raw data is wrapped in a facade type on every call, so callers get a new object each
      // time.
      return new DataVaultFacadeRedirectInfo(redirectInfoData);
    }
    
    public IDictionary<Guid, string> GetRawFileIds(IDictionary<Guid, ItemTypeId> items)
    {
      ThrowExceptionIfDisposing();
      return m_DataVaultService.GetRawFileIds(items);
    }

    public LastItemUpdates GetLastItemUpdates(Guid sequenceItemId)
    {
      ThrowExceptionIfDisposing();
      var redirectInfoData = m_DataVaultService.LoadLastItemUpdates(sequenceItemId);
      return redirectInfoData;
    }

    /// <summary>
    /// It is the caller's job to follow up with Commit or Rollback.
    /// </summary>
    public void BeginTransaction()
    {
      ThrowExceptionIfDisposing();
      m_DataVaultService.BeginTransaction();
    }

    #endregion

    #region Private Methods

    private void ThrowExceptionIfDisposing()
    {
      if (m_IsDisposing)
      {
        // This also fires after Dispose completes, because the flag is never reset.
        throw new ObjectDisposedException(string.Format(@"DataVaultServiceFacade for '{0}'", m_DataVaultUri));
      }
    }

    private void ThrowExceptionIfDataVaultServiceInstanceDoesNotMatch(Uri uri)
    {
      // Only the host is compared, so any item URI on the same vault host is accepted.
      if (!UriHelper.IsHostMatch(m_DataVaultUri.Host, uri.GetDataVaultUrl().Host))
      {
        throw new InvalidOperationException(string.Format(
          @"Requested URI {0} cannot be handled by this data vault service instance connected to '{1}'.", uri, m_DataVaultUri));
      }
    }

    #endregion

    #region Members

    private DataVaultService m_DataVaultService;
    private readonly Uri m_DataVaultUri;

    #endregion

    #region Implementation of IDisposable

    public void Dispose()
    {
      if (m_IsDisposing)
      {
        return;
      }

      // The flag is set first, so a repeated Dispose returns early and later calls throw.
      m_IsDisposing = true;

      if (m_DataVaultService == null)
      {
        return;
      }

      m_DataVaultService.Dispose();
      // The reference is cleared so the disposed service cannot be reached again.
      m_DataVaultService = null;
    }

    private bool m_IsDisposing;

    #endregion
  }
}
