/*
 * Replicates a data-vault item's transaction packages to a remote server. For each package that is
 * not trigger-only, raw file bytes or spectra are read in chunks from the local raw file client
 * and pushed to the remote client as temp data. The packages are then executed remotely through
 * the load-balanced transaction package client. Afterwards, local raw files marked for deletion
 * are deleted, but only for packages the result reports as committed. Clients are built lazily
 * from the replication factory. A per-instance dictionary records each file's transmit progress,
 * so a repeated upload on the same instance skips finished files and resumes unfinished ones.
 */
using System;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using RawFileService = Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using Mivotor.Chromeleon.Data.Common.Replication.Client;
using Mivotor.Chromeleon.Data.Server;
using log4net;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
  internal class RemoteSequenceEngineClientWcfExecutor : IRemoteSequenceClientWcfExecutor
  {
    /// <summary>
    /// Key into m_ReplicationProtocol. Two keys are equal only when both the package id and the raw
    /// file id match, using ordinal string comparison in which null equals null. The hash is built
    /// from the same two fields, so equal keys hash alike.
    /// </summary>
    private class ReplicationIdentifier
    {
      private Guid TransactionPackageId { get; set; }
      private string RawFileId { get; set; }

      public ReplicationIdentifier(Guid transactionPackageId, string rawFileId)
      {
        TransactionPackageId = transactionPackageId;
        RawFileId = rawFileId;
      }

      protected bool Equals(ReplicationIdentifier other)
      {
        return string.Equals(RawFileId, other.RawFileId) && TransactionPackageId.Equals(other.TransactionPackageId);
      }

      public override bool Equals(object obj)
      {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        // The exact runtime type is compared, so an instance of a derived type never equals a base
        // instance.
        if (obj.GetType() != GetType()) return false;
        return Equals((ReplicationIdentifier) obj);
      }
      public override int GetHashCode()
      {
        unchecked
        {
          // Unchecked makes the multiplication by 397 wrap instead of throwing in a checked build.
          // A null raw file id contributes 0.
          return ((RawFileId != null ? RawFileId.GetHashCode() : 0) * 397) ^ TransactionPackageId.GetHashCode();
        }
      }
    }

    /// <summary>
    /// TransmitPosition counts bytes for file data but spectra for spectral data. Completed is set
    /// only after the whole range has been handled.
    /// </summary>
    private class ReplicationStatus
    {
      public long TransmitPosition { get; set; }
      public bool Completed { get; set; }
    }

    private static readonly ILog s_Log = LogManager.GetLogger(typeof(RemoteSequenceEngineClientWcfExecutor));
    private static readonly ILog s_StressTestLog = LogManager.GetLogger("ReplicationStressTest");

    private readonly System.Lazy<IDataVaultLoadBalancer> m_LazyLoadBalancer;

    private readonly System.Lazy<ILoadBalancedTxpExecutionClient> m_LazyTxpServiceClient;

    private readonly System.Lazy<RawFileService.IRawFileClient> m_LazyLocalRawFileClient;

    private readonly System.Lazy<RawFileService.IRawFileClient> m_LazyRemoteRawFileClient;

    /// <summary>
    /// Progress per package and raw file, kept for the lifetime of this executor. Because positions
    /// advance chunk by chunk, an exception part-way through leaves the position at the last chunk
    /// that succeeded.
    /// </summary>
    private readonly Dictionary<ReplicationIdentifier, ReplicationStatus> m_ReplicationProtocol = new Dictionary<ReplicationIdentifier, ReplicationStatus>();

    /// <summary>
    /// Uses 1048576 (1 MiB) as the maximum chunk size.
    /// </summary>
    public RemoteSequenceEngineClientWcfExecutor(TxpItemId txpItemId, IReplicationFactory replicationFactory) : this(txpItemId, replicationFactory, 1048576)
    {
    } 

    internal RemoteSequenceEngineClientWcfExecutor(TxpItemId txpItemId, IReplicationFactory replicationFactory, int maxChunkSize)
    {
      if (txpItemId == null)
      {
        throw new ArgumentNullException("txpItemId");
      }
      if (replicationFactory == null)
      {
        throw new ArgumentNullException("replicationFactory");
      }
      TxpItemId = txpItemId;
      MaxChunkSize = maxChunkSize;
      // The local client addresses the XVault URL, while the load balancer and both remote clients
      // use the redirected URL. Default Lazy caches a factory exception, so a failed creation
      // fails on every later access. PublicationOnly on the remote raw file client does not cache
      // exceptions: a failed creation is retried on the next access, and under a race the factory
      // may run more than once with one result kept.
      m_LazyLocalRawFileClient = new System.Lazy<RawFileService.IRawFileClient>(() => replicationFactory.GetLocalRawFileClient(txpItemId.XVaultItemUrl.GetDataVaultUrl()));
      m_LazyLoadBalancer = new System.Lazy<IDataVaultLoadBalancer>(() => replicationFactory.GetDataVaultLoadBalancer(txpItemId.RedirectedItemUrl.GetDataVaultUrl()));
      m_LazyRemoteRawFileClient = new System.Lazy<RawFileService.IRawFileClient>(() => replicationFactory.GetRemoteRawFileClient(LoadBalancer, txpItemId.RedirectedItemUrl.GetDataVaultUrl()), System.Threading.LazyThreadSafetyMode.PublicationOnly);
      m_LazyTxpServiceClient = new System.Lazy<ILoadBalancedTxpExecutionClient>(() => replicationFactory.CreateLoadBalancedTxpExecutionClient(LoadBalancer));
    }
    
    private int MaxChunkSize { get; set; }
    
    private IDataVaultLoadBalancer LoadBalancer
    {
      get
      {
        return m_LazyLoadBalancer.Value;
      }
    }

    private RawFileService.IRawFileClient LocalRawFileClient
    {
      get
      {
        return m_LazyLocalRawFileClient.Value;
      }
    }
    
    private RawFileService.IRawFileClient RemoteRawFileClient
    {
      get 
      { 
        return m_LazyRemoteRawFileClient.Value;
      }
    }
    
    private ILoadBalancedTxpExecutionClient TxpServiceClient
    {
			get { return m_LazyTxpServiceClient.Value; }
    }

    public TxpItemId TxpItemId { get; private set; }

    public Guid GetLastUploadedTxp()
    {
      return TxpServiceClient.GetLastUploadedTxp(TxpItemId);
    }

    public System.Collections.Generic.IList<Guid> GetUploadedTxp()
    {
      return TxpServiceClient.GetUploadedTxp(TxpItemId);
    }
    
    /// <summary>
    /// Builds an identification with no hash from the item type's extended file type, then deletes
    /// the file locally. A missing file is logged as a warning instead of being thrown.
    /// </summary>
    internal void DeleteLocalRawFile(string rawFileId, ItemTypeId typeId, Guid copiedId)
    {
      if (string.IsNullOrEmpty(rawFileId))
      {
        s_Log.Warn("Empty raw file id - so nothing to delete");
        return;
      }
      if (s_Log.IsDebugEnabled)
      {
        s_Log.DebugFormat("Deleting raw file: '{0}' for: '{1}'", rawFileId , TxpItemId.XVaultItemId);
      }
      // Passed by ref. If the client sets it to a non-empty id, the deletion is committed under
      // that transaction; otherwise no commit is made.
      var committedTxId = Guid.Empty;
      var fileTypeEx = typeId.GetFileIdentificationTypeEx();
      var fileIdentification = new FileIdentification(TxpItemId.XVaultItemUrl.GetDataVaultUrl().ItemName(), rawFileId, null, fileTypeEx);
      //As GetFileIdentificationTypeEx takes care of types we can use a raw file client directly to delete raw data.
      //note that this is the place where we need to delete partial raw data in the xVault. 
      try
      {
        LocalRawFileClient.DeleteFile(fileIdentification, ref committedTxId, copiedId);
        if (committedTxId != Guid.Empty)
        {
          LocalRawFileClient.Commit(TxpItemId.XVaultItemUrl.GetDataVaultUrl().ItemName(), committedTxId, true);
        }
        if (s_Log.IsDebugEnabled)
        {
          s_Log.DebugFormat("Raw file deleted: '{0}' for '{1}'", rawFileId, TxpItemId.XVaultItemId);
        }
      } catch (FileNotFoundException fnf)
      {
        s_Log.Warn(string.Format("Nothing to delete for: '{0}', the file: '{1}' does not exist (perhaps already deleted?)", TxpItemId.XVaultItemId, rawFileId), fnf);
      }
    }

    /// <summary>
    /// Copies SavedRange bytes from the local file to the remote temp store chunk by chunk. A later
    /// call for the same package and file does nothing once Completed is set.
    /// </summary>
    internal void UploadFileData(RawDataItemTransferData transferItem, Guid transactionPackageId)
    {
      if (transferItem == null)
      {
        throw new ArgumentNullException("transferItem");
      }

      var replicationIdentifier = new ReplicationIdentifier(transactionPackageId, transferItem.RawFileId);
      ReplicationStatus currentStatus;

      if(!this.m_ReplicationProtocol.TryGetValue(replicationIdentifier, out currentStatus))
      {
        currentStatus = new ReplicationStatus{TransmitPosition = 0};
        this.m_ReplicationProtocol[replicationIdentifier] = currentStatus;
      }
      
      if(currentStatus.Completed)
      {
        s_Log.DebugFormat("The data for raw file: '{0}' in '{1}' for '{2}', was already transmitted", transferItem.RawFileId, transactionPackageId, TxpItemId.XVaultItemId);
      }
      else
      {
        var fileTypeEx = transferItem.GetFileIdentificationTypeEx();
        var fileIdentification = new FileIdentification(TxpItemId.XVaultItemUrl.GetDataVaultUrl().ItemName(), transferItem.RawFileId, transferItem.RawFileHash, fileTypeEx);

        // An empty range still makes one remote call, sending an empty array at position 0, before
        // the item is marked completed.
        if (transferItem.SavedRange.Length == 0)
        {
          Action addTempFileData = () => RemoteRawFileClient.AddTempFileData(TxpItemId.RedirectedItemUrl.GetDataVaultUrl().ItemName(), TxpItemId.XVaultItemId, transactionPackageId, transferItem.ItemId, 0, new byte[] {});
          ReplicationHelper.PerformRemoteRawFileClientCall(addTempFileData, RemoteRawFileClient);
        }
        else
        {
          var rangeStartOffset = transferItem.SavedRange.Offset + currentStatus.TransmitPosition; // VersionTransferData instances could've been added a partial raw data (e.g. failed acquisition), hence TransmitPosition. 
          // Chunk lengths cover only what is left after TransmitPosition. For example, with Offset
          // 100 and TransmitPosition 1048576 from an earlier failed attempt, reading resumes at
          // local offset 1048676 and remote position 1048576.
          var chunkSizes = ReplicationHelper.GetFileDataChunkLengths(MaxChunkSize, transferItem.SavedRange.Length, currentStatus.TransmitPosition);

          foreach (var chunkSize in chunkSizes)
          {
            long lastChunkSize = chunkSize;

            // Exactly chunkSize bytes must come back. A null array or a short read throws
            // InvalidOperationException, which leaves Completed false and TransmitPosition at the
            // last chunk that succeeded.
            var localData = LocalRawFileClient.GetFileData(fileIdentification, rangeStartOffset, lastChunkSize, Guid.Empty, true);
            if (localData == null)
            {
              if (s_Log.IsDebugEnabled)
              {
                s_Log.DebugFormat("Could not retrieve byte array of '{0}' for '{1}' in '{2}' using local raw file client.", fileIdentification, transactionPackageId, TxpItemId.XVaultItemId);
              }
              throw new InvalidOperationException(Resources.PossibleCorruptRawFile);
            }
            if (localData.Length != lastChunkSize)
            {
              if (s_Log.IsDebugEnabled)
              {
                s_Log.DebugFormat("Retrieved length of byte array of '{0}' for '{1}' in '{2}' using local raw file client differs.", fileIdentification, transactionPackageId, TxpItemId.XVaultItemId);
              }
              throw new InvalidOperationException(Resources.PossibleCorruptRawFile);
            }

            // The remote write position is relative to the range start, while the local read
            // offset is absolute. Both advance only after the remote call returns, so a chunk
            // whose call failed is sent again on retry.
            ReplicationHelper.PerformRemoteRawFileClientCall(() => RemoteRawFileClient.AddTempFileData(TxpItemId.RedirectedItemUrl.GetDataVaultUrl().ItemName(), TxpItemId.XVaultItemId, transactionPackageId, transferItem.ItemId, currentStatus.TransmitPosition, localData), RemoteRawFileClient);
            rangeStartOffset += lastChunkSize;
            currentStatus.TransmitPosition += lastChunkSize;
          }
        }
        currentStatus.Completed = true;
      }
    }

    /// <summary>
    /// Spectral counterpart of UploadFileData. SavedRange holds spectrum indices, and
    /// TransmitPosition counts spectra already sent. For example, with Offset 10, Length 5 and
    /// TransmitPosition 2, spectra 12 to 14 are requested.
    /// </summary>
    internal void UploadSpectraData(RawDataItemTransferData transferItem, Guid transactionPackageId)
    {
      if (transferItem == null)
      {
        throw new ArgumentNullException("transferItem");
      }

      ReplicationStatus currentStatus;
      var spectralBytesCopied = 0L;

      var replicationIdentifier = new ReplicationIdentifier(transactionPackageId, transferItem.RawFileId);

      if (!this.m_ReplicationProtocol.TryGetValue(replicationIdentifier, out currentStatus))
      {
        currentStatus = new ReplicationStatus { TransmitPosition = 0 };
        this.m_ReplicationProtocol[replicationIdentifier] = currentStatus;
      }

      if (currentStatus.Completed)
      {
        s_Log.DebugFormat("The data for this spectra file package: '{0}' in '{1}' for '{2}', was already transmitted", transferItem.RawFileId,  transactionPackageId, TxpItemId.XVaultItemId);
      }
      else
      {
        var fileTypeEx = transferItem.GetFileIdentificationTypeEx();
        var fileIdentification = new FileIdentification(TxpItemId.XVaultItemUrl.GetDataVaultUrl().ItemName(), transferItem.RawFileId, transferItem.RawFileHash, fileTypeEx);
        
        if (transferItem.SavedRange.Length == 0)
        {
          // FlushSpectra only logs a warning for an empty array, so unlike the file-data path no
          // remote call is made before the item is marked completed.
          FlushSpectra(new FileSpectrumData[0], transferItem.ItemId, transactionPackageId, currentStatus);
        }
        else
        {
          var firstSpectrumIndex = (int)(transferItem.SavedRange.Offset + currentStatus.TransmitPosition); // VersionTransferData instances could've been added partial spectral data (e.g. failed acquisition), hence TransmitPosition. 
          var lastSpectrumIndex = (int)(transferItem.SavedRange.Offset + (transferItem.SavedRange.Length - 1)); // SavedRange.Length is a length rather than an index. Hence a -1.
          var spectraSizes = this.LocalRawFileClient.GetSpectraSizes(fileIdentification, firstSpectrumIndex, lastSpectrumIndex, Guid.Empty);
          // note that GetSpectraSizes returns null if something is wrong with spectral operation identified by spectralOperationId.
          if (spectraSizes != null)
          {
            // Each chunk value is a number of spectra. A chunk of n spectra covers indices
            // rangeStartIndex to rangeStartIndex + n - 1, and the next chunk starts right after
            // it.
            var chunks = ReplicationHelper.GetSpectraChunks(this.MaxChunkSize, spectraSizes, 0);

            var rangeStartIndex = firstSpectrumIndex;
            foreach (var chunkLength in chunks)
            {
              var rangeEndIndex = rangeStartIndex + chunkLength - 1;
              var spectraToSend = this.LocalRawFileClient.GetSpectraByIndexRange(fileIdentification, rangeStartIndex, rangeEndIndex, Guid.Empty, true);
              FlushSpectra(spectraToSend, transferItem.ItemId, transactionPackageId, currentStatus);
              rangeStartIndex = rangeEndIndex + 1;
              // Used only for the debug log below.
              spectralBytesCopied += spectraToSend.Sum(sd => sd.Data.LongLength);
            }
          }
        }

        if (s_Log.IsDebugEnabled)
        {
          s_Log.DebugFormat("Uploaded spectrum data: '{0}', size: '{1}' in '{2}' for '{3}'", transferItem.RawFileId, spectralBytesCopied, transactionPackageId, TxpItemId.XVaultItemId);
        }
        // Also reached when spectraSizes is null, in which case nothing was sent.
        currentStatus.Completed = true;
      }
    }

    /// <summary>
    /// Sends one batch to the remote temp store at start index TransmitPosition, cast to int. The
    /// position then advances by the number of spectra, but only after the call returns.
    /// </summary>
    private void FlushSpectra(FileSpectrumData[] spectraToSend, Guid rawFileId, Guid transactionPackageId, ReplicationStatus status)
    {
      if (spectraToSend.Length == 0)
      {
        s_Log.WarnFormat("No spectra data to send for '{0}' in '{1}' for '{2}'", rawFileId, transactionPackageId, TxpItemId.XVaultItemId);
        return;
      }

      ReplicationHelper.PerformRemoteRawFileClientCall(
        () => RemoteRawFileClient.AddTempSpectra(TxpItemId.RedirectedItemUrl.GetDataVaultUrl().ItemName(), TxpItemId.XVaultItemId, transactionPackageId, rawFileId, (int) status.TransmitPosition, spectraToSend.ToArray()), RemoteRawFileClient);
      status.TransmitPosition += spectraToSend.Length;
    }
    
    /// <summary>
    /// Instances of SpectralFieldTransferData go through the spectrum path; every other transfer
    /// item is treated as a byte file.
    /// </summary>
    internal void UploadRawFile(RawDataItemTransferData transferItem, Guid transactionPackageId)
    {
      if (transferItem is SpectralFieldTransferData)
      {
        UploadSpectraData(transferItem, transactionPackageId);
      }
      else
      {
        UploadFileData(transferItem, transactionPackageId);
      }
    }

    private void DeleteRawData(ReplicationPackage package)
    {
      if (package.SaveResult != null)
      {
        foreach (var rawFileIdentity in package.SaveResult.RawFilesToDelete)
        {
          DeleteLocalRawFile(rawFileIdentity.FileId, rawFileIdentity.ItemType, rawFileIdentity.CopiedId);
        }
      }
    }

    private bool ContainsRawDataToDelete(ReplicationPackage package)
    {
      // True only when a save result exists and lists at least one file.
      return package.SaveResult != null && package.SaveResult.RawFilesToDelete.Count > 0;
    }

    /// <summary>
    /// Uploads the raw data of every raw file info marked for insert or update. Items whose range
    /// is unspecified or has a length of zero or less are skipped with a warning, so the
    /// zero-length branches of the upload methods are not reached from here.
    /// </summary>
    private void InsertOrUpdateRawData(TransactionPackage package)
    {
      // get all raw data that should be inserted or updated
      var rawFilesInfo = SaveCommandTransformations.GetRawFileInfos(package.SaveCommand).ToList();
      var toUpdateOrInsert = rawFilesInfo.Where(rfi => rfi.Options.Insert || rfi.Options.Update);
      
      foreach (var rawFileInfo in toUpdateOrInsert)
      {
        var dataToTransfer = rawFileInfo.TransferData;
        if(dataToTransfer.SavedRange.Equals(RawDataRange.Unspecified) || dataToTransfer.SavedRange.Length <= 0)
        {
          s_Log.WarnFormat("Based on the saved range: '{0}'; No raw data to apply for: '{1}' in '{2}' for '{3}'", dataToTransfer.SavedRange, dataToTransfer.RawFileId, package.TransactionId, TxpItemId.XVaultItemId);
          continue;
        }
        if(s_StressTestLog.IsDebugEnabled)
        {
          s_StressTestLog.DebugFormat("Uploading raw file: '{0}' in '{1}' for '{2}'", dataToTransfer.RawFileId, package.TransactionId, TxpItemId.XVaultItemId);
        }
        UploadRawFile(dataToTransfer, package.TransactionId);
        if (s_StressTestLog.IsDebugEnabled)
        {
          s_StressTestLog.DebugFormat("Uploaded raw file: '{0}', of type: '{1}', size: '{2}' in '{3}' for '{4}'", dataToTransfer.RawFileId, dataToTransfer.GetType().Name, dataToTransfer.SavedRange.Length, package.TransactionId, TxpItemId.XVaultItemId);
        }
      }
    }

    /// <summary>
    /// Steps run in a fixed order: upload all raw data, replicate, then delete. Deleting after
    /// replication keeps local files for packages that did not commit. Any exception is logged and
    /// returned as an unsuccessful result. If replication already produced a result, for example
    /// when a deletion fails, that result is kept, with its error message set and Successful set to
    /// false.
    /// </summary>
    public ReplicateResult UploadRawDataAndExecute(IList<ReplicationPackage> replicationPackages)
    {
      ReplicateResult result = null;
      try
      {
        var packagesContainingRawDataToDelete = new List<ReplicationPackage>();
        for(var i = 0; i < replicationPackages.Count ; i++)
        {
          var package = replicationPackages[i];
          if(ContainsRawDataToDelete(package))
          {
            packagesContainingRawDataToDelete.Add(package);        
          }
          if (!package.TriggerOnly)
          {
            InsertOrUpdateRawData(package.TransactionPackage);
          }
        }
        // Pending raw data should be flushed to the server prior to executing the replicate.
        result = TxpServiceClient.ReplicateTransactionPackages(TxpItemId, replicationPackages);
        // The set serves only to skip the deletion loop when no package was committed.
        var uniqueTransactionIds = new HashSet<Guid>(result.CommittedPackages);
        if (uniqueTransactionIds.Count > 0)
        {
          foreach (var package in packagesContainingRawDataToDelete)
          {
            if (result.CommittedPackages.Contains(package.TransactionId))
            {
              DeleteRawData(package);
            }
          }
        }
      }
      catch (Exception x)
      {
        s_Log.Error(x);
        if (result == null)
        {
          result = new ReplicateResult();
        }
        result.ErrorMessage = x.Message;
        result.Successful = false;
      }
      return result;
    }
  }
}
