/*
 * Runs a background worker for one item that replicates transaction packages from the X vault
 * database or, in upload mode, uploads the full set, and it reports state, pending count and
 * errors. Replicate and Upload take m_EngineSync and call StartProcessing, which sets the mode and
 * starts a LongRunning task only after the redirect info checks out. DoWork loops: it skips a pass
 * while the data vault schedule reports downtime, otherwise runs DoUpload or DoReplicate, then
 * waits on the stop event. TemporaryEngineException keeps the loop going; any other exception
 * records LastError, marks the uploader invalid and ends the worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using Mivotor.Chromeleon.Data.Common.Replication.Server;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
	/// <summary>
	/// Mode flags, counters and both error slots are shared between callers and the worker task;
	/// the setters and the public entry points serialize on m_EngineSync.
	/// </summary>
	internal class SequenceEngineBasic : ISequenceEngine, IDisposable
	{
		/// <summary>
		/// Each failure method logs its own message, fills ErrorMessage and returns the same
		/// instance, so CheckRedirectInfo can return the call directly.
		/// </summary>
		private class CheckRedirectInfoResult
		{
			private readonly SequenceEngineLogger m_Logger;

			public CheckRedirectInfoResult(SequenceEngineLogger logger)
			{
				m_Logger = logger;
			}

			public bool Successful { get; private set; }

			public string ErrorMessage { get; private set; }

			public CheckRedirectInfoResult Success()
			{
				Successful = true;
				ErrorMessage = string.Empty;

				return this;
			}

			public CheckRedirectInfoResult NoRedirectInfo(TxpItemId itemId)
			{
				m_Logger.LogGeneralRedirectInfoMissing();
				return SetError(Resources.RedirectInfoRetrievalFailed, itemId);
			}

			public CheckRedirectInfoResult WrongRedirectInfo(TxpItemId itemId, IRedirectInfo redirectInfo)
			{
				m_Logger.LogGeneralRedirectInfoWrong(redirectInfo);
				// Unlike NoRedirectInfo, the message is formatted with the X vault item URL rather
				// than the whole item id.
				return SetError(Resources.WrongRedirectInfo, itemId.XVaultItemUrl);
			}

			public CheckRedirectInfoResult MissingItem(TxpItemId itemId)
			{
				m_Logger.LogGeneralNoSequence();
				return SetError(string.Format(Resources.XVaultItemMissing, itemId.XVaultItemUrl));
			}

			public CheckRedirectInfoResult GeneralError(Exception ex)
			{
				m_Logger.LogGeneralRedirectInfoError(ex);
				// No message is passed, so SetError falls back to Resources.UnknownError; the
				// exception itself only reaches the log.
				return SetError();
			}

			private CheckRedirectInfoResult SetError(string format, params object[] args)
			{
				return SetError(string.Format(format, args));
			}

			/// <summary>
			/// A null or empty message becomes Resources.UnknownError, so a failed result never
			/// carries an empty ErrorMessage.
			/// </summary>
			private CheckRedirectInfoResult SetError(string errorMessage = null)
			{
				Successful = false;
				ErrorMessage = string.IsNullOrEmpty(errorMessage)
					               ? Resources.UnknownError
					               : errorMessage;

				return this;
			}
		}

		/// <summary>
		/// DoWork treats this type as fatal: it stops the worker, and the engine then reports
		/// Faulted.
		/// </summary>
		internal class EngineException : Exception
		{
			public EngineException(EngineErrorInfo errorInfo)
				: base(errorInfo.ErrorText)
			{
				if (errorInfo == null)
					throw new ArgumentNullException("errorInfo");

				ErrorInfo = errorInfo;
			}

			public EngineErrorInfo ErrorInfo { get; private set; }

			public static EngineException UploadPackageFatalFailed(ReplicateResult replicationResult)
			{
				return new EngineException(
					new EngineErrorInfo(
						EngineError.UploadPackageFailed,
						ReplicationFrameworkErrorType.FatalError,
						replicationResult.ErrorMessage));
			}
		}

		/// <summary>
		/// DoWork catches this subtype before EngineException, stores it only in the temporary
		/// error tracker and retries after the tracker's wait interval.
		/// </summary>
		internal class TemporaryEngineException : EngineException
		{
			public TemporaryEngineException(EngineErrorInfo errorInfo)
				: base(errorInfo)
			{ }

			public static TemporaryEngineException RetrieveRemoteTransactionInformationFailed()
			{
				return new TemporaryEngineException(
					new EngineErrorInfo(
						EngineError.RetrieveRemoteTransactionInformationFailed,
						ReplicationFrameworkErrorType.TemporaryError));
			}

			public static TemporaryEngineException UploadPackageFailed(ReplicateResult replicationResult)
			{
				return new TemporaryEngineException(
					new EngineErrorInfo(
						EngineError.UploadPackageFailed,
						ReplicationFrameworkErrorType.TemporaryError,
						replicationResult.ErrorMessage));

			}

			public static TemporaryEngineException UploadPackageFailedUnknown(Exception ex)
			{
				return new TemporaryEngineException(
					new EngineErrorInfo(
						EngineError.UploadPackageFailed,
						ReplicationFrameworkErrorType.TemporaryError,
						innerEx: ex));
			}

			public static TemporaryEngineException XVaultDatabaseAccessFailed(Exception ex)
			{
				return new TemporaryEngineException(
					new EngineErrorInfo(
						EngineError.AccessRemoteDatabaseFailed,
						ReplicationFrameworkErrorType.TemporaryError,
						innerEx: ex));
			}
		}

		/// <summary>
		/// Until this interval has elapsed, no schedule is loaded and
		/// CheckForDataVaultUnavailability reports the vault as online.
		/// </summary>
		private static readonly TimeSpan s_UnavailabilityCheckInterval = TimeSpan.FromMinutes(1);

		/// <summary>
		/// Passed to ReplicationHelper.RetryOperation for each database call in CheckRedirectInfo:
		/// 3 attempts with a 500 ms wait.
		/// </summary>
		private const int LocalDataBaseAccessRetry = 3;
		private const int LocalDataBaseAccessRetryWaitMilliseconds = 500;

		private Task m_Worker;

		private readonly object m_EngineSync = new object();

		private readonly ManualResetEvent m_StopEvent = new ManualResetEvent(false);
		private readonly CleanUpWorker m_CleanUpWorker;
		private readonly SequenceEngineXVaultDataAccess m_XVaultDatabaseAccess;
		private readonly IDiscoveryAccessProvider m_DiscoveryAccessProvider;
		private readonly SequenceEngineTemporaryErrorTracker m_sequenceEngineTemporaryErrorTracker;
		private readonly SequenceEnginePackageUploader m_SequenceEnginePackageUploader;
		/// <summary>
		/// Reported by GetInformation; each pass first sets it from the counted transactions, and
		/// then the uploader's returned count replaces it.
		/// </summary>
		private int m_PendingPackagesCount;

		/// <summary>
		/// Selects DoUpload over DoReplicate on the next pass; StartProcessing may change it while
		/// a worker is running.
		/// </summary>
		private bool m_Uploading;
		/// <summary>
		/// Set once every non-deferred transaction is uploaded; it ends the loop and makes
		/// StartProcessing refuse further uploads.
		/// </summary>
		private bool m_Uploaded;

		private readonly TxpItemId m_ItemId;

		private EngineErrorInfo m_EngineErrorInfo;

		/// <summary>
		/// Starts true so the first pass loads the schedule at once; StartWorker sets it again for
		/// each new worker.
		/// </summary>
		private bool m_ForceUnavailabilityCheck = true;
		private int m_LastUnavailabilityCheck;

		private bool m_Disposed;
		private readonly SequenceEngineLogger m_Logger;

		internal SequenceEngineBasic(
			ITxpStoreManager txpStoreManager,
			IReplicationFactory factory,
			TxpItemId itemId,
			IReplicationLogger replicationLogger,
			bool startEngine = true)
		{
			if (null == txpStoreManager)
				throw new ArgumentNullException("txpStoreManager");

			if (null == factory)
				throw new ArgumentNullException("factory");

			if (null == itemId)
				throw new ArgumentNullException("itemId");

			if (null == replicationLogger)
				throw new ArgumentNullException("replicationLogger");

			m_ItemId = itemId;
			m_CleanUpWorker = new CleanUpWorker(txpStoreManager, m_ItemId);
			m_Logger = new SequenceEngineLogger(replicationLogger, m_ItemId);
			m_XVaultDatabaseAccess = new SequenceEngineXVaultDataAccess(factory.CreateDataBaseAccess(m_ItemId.XVaultItemUrl.GetDataVaultUrl()));
			m_DiscoveryAccessProvider = ServiceLocator.GetService<IDiscoveryAccessProvider>();
			m_SequenceEnginePackageUploader = new SequenceEnginePackageUploader(m_ItemId, m_XVaultDatabaseAccess, txpStoreManager, m_Logger, factory);
			m_sequenceEngineTemporaryErrorTracker = new SequenceEngineTemporaryErrorTracker(m_Logger);

			// Log *after* all the object (esp. the above m_sequenceEngineTemporaryErrorTracker) are created
			m_Logger.LogReplicationInitializeEngine(startEngine);

			// With startEngine false no worker exists until a caller invokes Replicate or Upload.
			if (startEngine)
				Replicate();
		}

		/// <summary>
		/// A null worker means the engine was never started.
		/// </summary>
		private bool IsWorkerStopped { get { return null == m_Worker || m_Worker.IsCompleted; } }

		private EngineErrorInfo LastError
		{
			get { return m_EngineErrorInfo; }
			set
			{
				lock (m_EngineSync)
				{
					// Logging happens only when a new error differs from the stored one, so a
					// failure that repeats is logged once; assigning null clears the error
					// silently.
					if (
						value != null /*an error is being recorded*/
						&& !value.IsSame(m_EngineErrorInfo) /*previous error hasn't the same content*/
						)
					{
						m_Logger.LogReplicationEngineFatalError(value);
					}

					m_EngineErrorInfo = value;
				}
			}
		}

		private EngineErrorInfo TemporaryLastError
		{
			get
			{
				return m_sequenceEngineTemporaryErrorTracker.LastError;
			}
			set
			{
				lock (m_EngineSync)
				{
					// Only the write is locked; the getter reads the tracker directly.
					m_sequenceEngineTemporaryErrorTracker.LastError = value;
				}
			}
		}

		/// <summary>
		/// The checks run in order. After a completed upload the worker ends, so testing m_Uploaded
		/// later would report Stopped instead of UploadCompleted.
		/// </summary>
		private EngineState State
		{
			get
			{
				if (LastError != null)
					return EngineState.Faulted;

				if (m_Uploaded) //have to be *before* checking for IsWorkerStopped
					return EngineState.UploadCompleted;

				if (IsWorkerStopped)
					return EngineState.Stopped;

				if (m_Uploading)
					return EngineState.Uploading;

				return EngineState.Replicating;
			}
		}

		private void DoWork()
		{
			while (true)
			{
				try
				{
					// Every pass clears the fatal error, so an upload started while Faulted gets a
					// new worker that begins clean.
					LastError = null;
					m_Uploaded = false;
					m_Logger.LogGeneralDoWork();

					// Check for unavailability first
					if (CheckForDataVaultUnavailability())
					{
						// During scheduled downtime neither action runs and the tracker is not
						// reset; the loop just waits.
						if (m_Uploading)
							DoUpload();
						else
							DoReplicate();

						// Reached only after a full pass without exceptions, so the temporary
						// error state and wait interval start over.
						m_sequenceEngineTemporaryErrorTracker.Reset();
					}
				}
				catch (TemporaryEngineException ex)
				{
					TemporaryLastError = ex.ErrorInfo;
				}
				catch (EngineException ex)
				{
					m_Logger.LogGeneralActionFatalError(ex, m_Uploading);
					LastError = ex.ErrorInfo;
					m_SequenceEnginePackageUploader.MarkAsInvalid();
					break;
				}
				catch (Exception ex)
				{
					m_Logger.LogGeneralActionFatalError(ex, m_Uploading);
					LastError = new EngineErrorInfo(EngineError.GeneralError, innerEx: ex);
					m_SequenceEnginePackageUploader.MarkAsInvalid();
					break;
				}

				// Exits right away after a completed upload or when a stop was requested during
				// the pass.
				if (m_Uploaded || m_StopEvent.WaitOne(0))
					break;

				// Waits the tracker's interval in seconds; setting m_StopEvent wakes it early and
				// ends the loop.
				int stopCommand = WaitHandle.WaitAny(
					new[] { m_StopEvent },
					TimeSpan.FromSeconds(m_sequenceEngineTemporaryErrorTracker.GetWaitInterval()));

				if (stopCommand != WaitHandle.WaitTimeout)
					break;
			}
		}

		internal void DoUpload()
		{
			// Already uploaded ids, in order, are compared by position with the non-deferred
			// transactions below.
			var uploadedTxp = m_SequenceEnginePackageUploader.GetUploadedTxp();

			// Retrieve complete list of txp to upload
			var completeTransactionInfo = m_XVaultDatabaseAccess.GetTransactionInfo(m_ItemId.XVaultItemId);

			// Filter all items which aren't deferred and keep their index in the complete list
			var transactionInfo = completeTransactionInfo
				.Select((Info, Index) => new { Index, Info })
				.Where(info => !info.Info.Deferred)
				.Select(info => new { info.Index, Id = info.Info.TransactionId })
				.ToList();

			// Cleanup receives the full list including deferred entries, together with what is
			// already uploaded.
			m_CleanUpWorker.RequestCleanUp(completeTransactionInfo, uploadedTxp);

			// Dirty hack to adjust number of pending packages. This is needed due to deferred packages not uploaded to Net Vault.
			m_PendingPackagesCount = transactionInfo.Count - uploadedTxp.Count;

			// Add deferred as needed to transactions before upload
			var txpToUpload = new List<ReplicationTransactionInfo>();

			// Example: full list [A, d1, d2, B, C] with d deferred, uploaded [A]. Index 0 checks
			// A; index 1 (B at 3) scans back over d2, d1 and stops at A, giving d1, d2, B; index 2
			// adds C. Upload list is [d1, d2, B, C], pending 3 - 1 = 2.
			for (int currentIndex = 0; currentIndex < transactionInfo.Count; currentIndex++)
			{
				if (currentIndex >= uploadedTxp.Count)
				{
					var currentTransactionInfo = transactionInfo[currentIndex];

					// Check previous packages and include any deferred packages in sorted order
					var deferredTransactionInfo = new List<ReplicationTransactionInfo>();
					// Scans backwards from the package just before this one; inserting at position
					// 0 restores the original order of the deferred run.
					for (int scanIdx = currentTransactionInfo.Index-1; scanIdx >= 0; scanIdx--)
					{
						var info = completeTransactionInfo[scanIdx];

						// last packet has been reached
						if (!info.Deferred)
						{
							break;
						}
						
						// add deferred, ordered from least to most recent
						deferredTransactionInfo.Insert(0, info);
					}
					
					txpToUpload.AddRange(deferredTransactionInfo);
					txpToUpload.Add(completeTransactionInfo[currentTransactionInfo.Index]);
				}

				else
				{
					// The uploaded prefix must match exactly; any difference is a fatal mismatch,
					// not a retry.
					if (transactionInfo[currentIndex].Id != uploadedTxp[currentIndex])
					{
						m_Logger.LogGeneralTransactionInfoMismatch(transactionInfo[currentIndex].Id, m_ItemId);
						throw new EngineException(new EngineErrorInfo(EngineError.TransactionInfoMismatch));
					}
				}
			}
			// The upload pass passes uploadDirty true, while DoReplicate passes false.
			var result = m_SequenceEnginePackageUploader.ReplicatePackages(txpToUpload, uploadDirty: true, pendingPackagesCount: m_PendingPackagesCount);
			ApplyReplicateResult(result);

			var uploadedNow = uploadedTxp.Concat(result.ReplicatePackages);
			// Completion requires the earlier ids plus result.ReplicatePackages to equal the
			// non-deferred ids element by element; otherwise the next pass tries again.
			if (transactionInfo.Select(ii => ii.Id).SequenceEqual(uploadedNow))
			{
				// The second count is the number of deferred transactions, which are not part of
				// the compared id list.
				m_Logger.LogGeneralUploadComplete(completeTransactionInfo.Count, completeTransactionInfo.Count - transactionInfo.Count);
				m_Uploaded = true;
			}
		}

		internal void DoReplicate()
		{
			var transactionInfo = new List<ReplicationTransactionInfo>();
			var lastUploadedTxp = m_SequenceEnginePackageUploader.GetLastUploadedTxp();
			// Guid.Empty means nothing has been uploaded yet, so the whole transaction list is
			// loaded; otherwise only the recent list keyed by the last uploaded id.
			if (lastUploadedTxp == Guid.Empty)
			{
				transactionInfo.AddRange(m_XVaultDatabaseAccess.GetTransactionInfo(m_ItemId.XVaultItemId));
			}
			else
			{
				transactionInfo.AddRange(m_XVaultDatabaseAccess.GetRecentTransactionInfo(m_ItemId.XVaultItemId, lastUploadedTxp));
			}

			// Dirty hack to adjust number of pending packages (before upload). This is needed due to bulk activity being tracked by replication when it doesn't push data to NetVault.  
			m_PendingPackagesCount = transactionInfo.Where(pp => !pp.Deferred).Select(pp => pp.TransactionId).Count();

			var result = m_SequenceEnginePackageUploader.ReplicatePackages(transactionInfo, uploadDirty: false, pendingPackagesCount: m_PendingPackagesCount);
			ApplyReplicateResult(result);
		}

		/// <summary>
		/// The uploader's count replaces the estimate made before the call.
		/// </summary>
		private void ApplyReplicateResult(SequenceEngineReplicateResult result)
		{
			m_PendingPackagesCount = result.PendingPackagesCount;
		}

		/// <summary>
		/// Succeeds only if the X vault item exists and its redirect info maps the NetVault id to
		/// the X vault id; exceptions become a failed result and do not propagate.
		/// </summary>
		private CheckRedirectInfoResult CheckRedirectInfo()
		{
			var result = new CheckRedirectInfoResult(m_Logger);

			try
			{
				var itemExists = false;
				ReplicationHelper.RetryOperation(() => { itemExists = m_XVaultDatabaseAccess.ItemExists(m_ItemId.XVaultItemId); },
												 LocalDataBaseAccessRetry,
												 TimeSpan.FromMilliseconds(LocalDataBaseAccessRetryWaitMilliseconds));

				if (itemExists)
				{
					IRedirectInfo redirectInfo = null;
					ReplicationHelper.RetryOperation(() => { redirectInfo = m_XVaultDatabaseAccess.GetRedirectInfo(m_ItemId.XVaultItemId); },
													 LocalDataBaseAccessRetry,
													 TimeSpan.FromMilliseconds(LocalDataBaseAccessRetryWaitMilliseconds));

					// Both ids must match; redirect info pointing elsewhere counts as wrong, not
					// missing.
					if (redirectInfo != null
						&& redirectInfo.OriginalItemId == m_ItemId.NetVaultItemId
						&& redirectInfo.RedirectedItemId == m_ItemId.XVaultItemId)
						return result.Success();

					if (redirectInfo == null)
						return result.NoRedirectInfo(m_ItemId);

					return result.WrongRedirectInfo(m_ItemId, redirectInfo);

				}

				return result.MissingItem(m_ItemId);
			}
			catch (Exception ex)
			{
				// The result changes its own state, so the return value is not needed here.
				result.GeneralError(ex);
			}

			return result;
		}

		/// <summary>
		/// Returns false only when a loaded schedule says the vault is down now; lookup errors and
		/// skipped checks count as online.
		/// </summary>
		private bool CheckForDataVaultUnavailability()
		{
			bool isOnline = true;

			try
			{
				UnavailabilitySchedule schedule = null;
				// Example: last check at tick 10000 and now 65000 gives 55000, below 60000 ms, so
				// the lookup is skipped and schedule stays null.
				if (m_ForceUnavailabilityCheck || Environment.TickCount - m_LastUnavailabilityCheck >= s_UnavailabilityCheckInterval.TotalMilliseconds)
				{
					m_Logger.LogGeneralCheckUnavailabilityStart();

					// Both are updated before the lookup, so a failed lookup also waits a full
					// interval before the next try.
					m_ForceUnavailabilityCheck = false;
					m_LastUnavailabilityCheck = Environment.TickCount;

					Exception checkException;
					UnavailabilitySchedule.TryLoadViaDiscovery(m_DiscoveryAccessProvider, m_ItemId.RedirectedItemUrl.GetDataVaultUrl(), out schedule, out checkException);
					if (checkException != null)
					{
						m_Logger.LogGeneralCheckUnavailabilityError(checkException);
					}

					m_Logger.LogGeneralCheckUnavailabilityEnd();
				}

				if (schedule != null)
				{
					isOnline = !schedule.IsCurrentlyDown(DateTime.Now);
				}
			}
			catch (Exception error)
			{
				m_Logger.LogGeneralCheckUnavailabilityError(error);
			}

			return isOnline;
		}

		/// <summary>
		/// Runs under m_EngineSync. Replication is refused while faulted, but an upload is still
		/// allowed and restarts the worker; a second upload after completion is refused.
		/// </summary>
		private bool StartProcessing(bool uploading)
		{
			if ((LastError != null && !uploading)
			    || (uploading && m_Uploaded))
			{
				m_Logger.LogGeneralTriggerReplicateFailed(uploading, LastError);
				return false;
			}

			if (m_Uploading != uploading)
			{
				m_Logger.LogReplicationTransitioning(uploading);
			}

			// Clears any earlier stop request so a new or running worker does not exit at once.
			m_StopEvent.Reset();
			m_Uploading = uploading;

			// A running worker picks up the new mode on its next pass instead of getting a second
			// task.
			if (IsWorkerStopped)
			{
				StartWorker();
			}

			return true;
		}

		/// <summary>
		/// Waits for the previous task to finish first; a failed redirect check sets a
		/// ConfigurationError and starts no worker.
		/// </summary>
		private void StartWorker()
		{
			if (m_Worker != null)
			{
				try
				{
					m_Worker.Wait();
				}
				catch (Exception error)
				{
					m_Logger.LogGeneralWaitCompleteError(error);
				}
			}

			var redirectInfo = CheckRedirectInfo();
			if (redirectInfo.Successful)
			{
				// The forced flag makes the first pass load the schedule immediately.
				m_ForceUnavailabilityCheck = true; m_LastUnavailabilityCheck = Environment.TickCount; // UnavailabilityCheck
				m_Worker = new Task(DoWork, TaskCreationOptions.LongRunning);
				m_Worker.Start();
			}
			else
			{
				LastError = new EngineErrorInfo(EngineError.GeneralError, ReplicationFrameworkErrorType.ConfigurationError, redirectInfo.ErrorMessage);
			}
		}

		public bool Upload()
		{
			lock (m_EngineSync)
			{
				return StartProcessing(true);
			}
		}

		public bool Replicate()
		{
			lock (m_EngineSync)
			{
				return StartProcessing(false);
			}
		}

		/// <summary>
		/// Signals the stop and hands back the worker task to await; with no worker, a completed
		/// task is returned.
		/// </summary>
		public Task StopAsync()
		{
			if (m_Worker != null)
			{
				lock (m_EngineSync)
				{
					m_StopEvent.Set();
				}
				return m_Worker;
			}
			else
				return Task.FromResult(false);
		}

		public EngineInformation GetInformation()
		{
			EngineErrorInfo lastError;

			EngineInformation engineInfo;
			lock (m_EngineSync)
			{
				// A fatal error takes precedence over a temporary one in the reported information.
				lastError = LastError ?? TemporaryLastError;
				engineInfo = new EngineInformation(State, lastError, m_PendingPackagesCount);
			}

			return engineInfo;
		}

		/// <summary>
		/// Waits for the worker to stop before cleaning the store, on a separate task.
		/// </summary>
		public Task CleanUpAsync()
		{
			return Task.Factory.StartNew(
				() =>
					{
						StopAsync().Wait();
						m_CleanUpWorker.CleanUpStore();
					});
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!m_Disposed)
			{
				if (disposing)
				{
					// The stop is signalled but not awaited before the owned objects are disposed.
					StopAsync();
					m_CleanUpWorker.Dispose();

					if (m_XVaultDatabaseAccess != null)
						m_XVaultDatabaseAccess.Dispose();
				}

				m_Disposed = true;
			}
		}
	}
}
