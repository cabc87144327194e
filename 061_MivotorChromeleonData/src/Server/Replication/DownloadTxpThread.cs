using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using Mivotor.Chromeleon.Common.TxpCreation.Data.Commands;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Properties;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Common.TxpCreation.Client;
using Mivotor.Chromeleon.Data.RawFileServer;
using log4net;


namespace Mivotor.Chromeleon.Data.Server.Replication
{
	/// <summary>
	/// This class is responsible for downloading raw data associated with the save command of the Txp 
	/// being downloaded from a remote XVault and inserting it into a local XVault.  The Txp is then inserted 
	/// into the local XVault.  Once this completes successfully the final step is to set redirect
	/// info on the network XVault.  The remote XVault thread periodically polls the network XVault to see
	/// if the redirect info is set.
	/// </summary>
	internal class DownloadTxpThread : BackgroundWorker
	{
		private static readonly ILog s_Log = LogManager.GetLogger(typeof(DownloadTxpThread));
		private static readonly bool s_IsDebugLoggingEnabled = s_Log.IsDebugEnabled;
		private readonly IReplicationFactory m_Factory;
		private readonly WanPerformanceLogger m_WanPerformanceLogger;

		internal int MaxChunkSize { get; set; }

		public DownloadTxpThread(IReplicationFactory factory)
		{
			m_Factory = factory;

			// *** repeated from QXPerf code ***
			MaxChunkSize = 1048576;
			// A background worker whose argument must be a Download. It runs the full download,
			// local save and redirect sequence once per run.
			DoWork += DownloadTxpThreadDoWork;

			if (s_IsDebugLoggingEnabled)
			{
				// The performance logger exists only when debug logging was enabled at type load,
				// and every use of it is guarded by the same flag.
				m_WanPerformanceLogger = new WanPerformanceLogger(s_Log);
			}
		}

		private void DownloadTxpThreadDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
		{
			Download download = (Download)doWorkEventArgs.Argument;
			ExecuteTransactionPackage(download);
		}

		private void ExecuteTransactionPackage(Download download)
		{
			IDataBaseAccess localDatabaseAccess = null;

			if (s_IsDebugLoggingEnabled)
			{
				m_WanPerformanceLogger.InitialisePerformanceLogging(download.Txp.SequenceUri, "Download Txp", download.TaskId);
			}

			try
			{
				Uri dataVaultUrl = download.ControllerUrl.GetDataVaultUrl();
				
				IDataVaultServiceFacadeFactory dataVaultServiceFacadeFactory = new DataVaultServiceFacadeFactory();
				
				localDatabaseAccess = new DataBaseAccess(dataVaultUrl, dataVaultServiceFacadeFactory);

				if (s_IsDebugLoggingEnabled)
				{
					m_WanPerformanceLogger.LogPerformance("TXPDL - Get data vault service facade");
				}

				Guid temporaryFolderId = CreateTemporaryFolder(download, localDatabaseAccess);
				if (s_IsDebugLoggingEnabled)
				{
					m_WanPerformanceLogger.LogPerformance("TXPDL - Create temporary folder");
				}

				SaveCommand saveCommand = download.Txp.SaveCommand;
				DataAuditTrailInfoForInsert auditTrailInfo = DataAuditTrailInfoForInsert.CreateForDownload(download.RemoteUrl, download.ControllerUrl);
				IDictionary<Guid, Guid> parentIdMap = saveCommand.PrepareForInsert(temporaryFolderId, auditTrailInfo, null, null, false);
				saveCommand.SetCurrentTransaction();

				if (s_IsDebugLoggingEnabled)
				{
					m_WanPerformanceLogger.LogPerformance("TXPDL - Prepare save command");
				}

				// Progress states are set in order: SaveCommandPrepared, RawDataCopied,
				// SaveCommandExecuted, then RemoteRedirectInfoSet.
				download.SetProgressStatus(Download.DownloadProgressStatus.SaveCommandPrepared);

				// Raw files must be present in the local store before the save command runs
				// locally, because the remote command does not carry raw data.
				DownloadRawData(download);

				if (s_IsDebugLoggingEnabled)
				{
					m_WanPerformanceLogger.LogPerformance("TXPDL - Raw data download");
				}

				download.SetProgressStatus(Download.DownloadProgressStatus.RawDataCopied);

				//Execute save command on the local XVault.  There is no need to check raw data since actually saving the txp database
				//file itself will upload any needed raw data.
				localDatabaseAccess.Save(saveCommand);

				if (s_IsDebugLoggingEnabled)
				{
					m_WanPerformanceLogger.LogPerformance("TXPDL - Execute save command");
				}

				download.SetProgressStatus(Download.DownloadProgressStatus.SaveCommandExecuted);

				localDatabaseAccess.CommitSave();
				if (s_IsDebugLoggingEnabled)
				{
					m_WanPerformanceLogger.LogPerformance("TXPDL - Commit save command");
				}

				// parentIdMap was produced by PrepareForInsert and maps the network sequence id to
				// the id it receives in the local XVault. That local id is the redirect target.
				Guid newSeqId = parentIdMap[download.Txp.NetVaultSequenceItemId];
				SetRedirectInfo(download, newSeqId, localDatabaseAccess);

				// Status fields are changed under DownloadTxpEngine.s_Lock so the final state,
				// including IsComplete, is updated as one unit under that lock.
				lock (DownloadTxpEngine.s_Lock)
				{
					download.Status.OperationStatus = OperationStatus.Done;
					download.Status.Current = 100;
					download.Status.ErrorMessage = string.Empty;
					download.IsComplete = true;
				}
			}
			catch (Exception ex)
			{
				s_Log.Error(string.Format("TXPDL Error - Failed ExecuteTransactionPackage when downloading '{0}'. {1}", download.RemoteUrl, download.TaskId), ex);

				lock (DownloadTxpEngine.s_Lock)
				{
					// Null when the failure happened before the local access object was created,
					// so there is nothing to roll back.
					if (localDatabaseAccess != null)
					{
						localDatabaseAccess.Rollback();
					}

					download.Status.OperationStatus = OperationStatus.Failed;
					download.Status.ErrorMessage = ex.Message;
					download.IsComplete = true;
				}
			}
			finally
			{
				if (s_IsDebugLoggingEnabled)
				{
					// this is not only duration of this method but it also measures the time since when the download was enqueued
					m_WanPerformanceLogger.FinalizePerformanceLogging("TXPDL - Total receive and process Txp duration");
				}
			}
		}

		private void SetRedirectInfo(Download download, Guid newSeqId, IDataBaseAccess dataVaultServiceFacade)
		{
			// After downloading the Txp we want to indicate that the Txp was redirected to a local Xvault.  To do this we set
			// redirect info on both the remote (network) XVault and the local one.

			IRedirectInfo redirectInfo = CreateRedirectInfoFromDownload(download, newSeqId);

			// The network XVault is updated first. The local redirect info is written only when
			// the network call reports Success, and any other result throws, which rolls back the
			// local transaction.
			TxpCreationServiceResult result = SetNetworkRedirectInfo(download, newSeqId, redirectInfo);
			if (result.ResultType == Mivotor.Chromeleon.Common.TxpCreation.Data.Commands.OperationResultTypeEnum.Done)
			{
				download.SetProgressStatus(Download.DownloadProgressStatus.RemoteRedirectInfoSet);

				SetLocalRedirectInfo(download, newSeqId, dataVaultServiceFacade, redirectInfo);
			}
			else
			{
				throw new Exception(result.Error.Message);
			}
		}

		private void SetLocalRedirectInfo(Download download, Guid newSeqId, IDataBaseAccess dataVaultServiceFacade, IRedirectInfo redirectInfo)
		{
			// setting the redirect information for a local XVault item is simple; there is no need to do it via
			// the txp mechanism since it is never shared

			redirectInfo.OriginalUrl = download.RemoteUrl;
			redirectInfo.RedirectUrl = null;

			var localSaveCommand = new SaveCommand();
			localSaveCommand.SetRedirectInfo(newSeqId, redirectInfo, ItemOperation.Download, 0);

			if (s_IsDebugLoggingEnabled)
			{
				m_WanPerformanceLogger.LogPerformance("TXPDL - Set redirect info for the local XVault");
			}

			localSaveCommand.SetCurrentTransaction();
			dataVaultServiceFacade.Save(localSaveCommand);

			dataVaultServiceFacade.CommitSave();

			if (s_IsDebugLoggingEnabled)
			{
				m_WanPerformanceLogger.LogPerformance("TXPDL - Save redirect info on the local XVault");
			}
		}

		/// <summary>
		/// Create a txp to reflect redirecting the network XVault to this local XVault and set the redirect info on the network XVault.
		/// </summary>
		/// <param name="download">The Download which has just been inserted into the local XVault.</param>
		private TxpCreationServiceResult SetNetworkRedirectInfo(Download download, Guid newSeqId, IRedirectInfo redirectInfo)
		{
			var saveCommand = new SaveCommand();
			string description = string.Format
			(
				CultureInfo.CurrentCulture,
				Resources.ObjectAuditTrailCopyDescription,
				download.RemoteUrl,
				download.ControllerUrl
			);
			saveCommand.AddDataAuditTrailEntry(ItemOperation.Download, description, download.Txp.NetVaultSequenceItemId, ItemTypeId.Sequence);
			// The last update transaction number of the downloaded Txp is passed so the redirect
			// applies to the network item as it was when downloaded.
			saveCommand.SetRedirectInfo(download.Txp.NetVaultSequenceItemId, redirectInfo, ItemOperation.Download, download.Txp.LastUpdateTransactionNumber);

			// Set redirect info through the network XVault Txp service.  
			// Note that we set the Txp.LastTransactionId to what it was orginally.  This is necessary to ensure that any 
			// subsequent attempts at Lottery Draw between the local clients and local network XVault do not 
			// report a draw because the last transaction id is newer.
			var txpForRedirect = new TransactionPackage(download.RemoteUrl, download.Txp.NetVaultSequenceItemId, saveCommand, false, true)
			{
				IsDownloadPackage = false,
				SetRedirectInfo = true,
				SequenceUri = download.RemoteUrl,
				NetVaultSequenceItemId = download.Txp.NetVaultSequenceItemId,
				XVaultSequenceItemId = newSeqId,
				XVaultSequenceUri = download.ControllerUrl,
				LastTransactionId = download.Txp.LastTransactionId,
				LastUpdateTransactionNumber = download.Txp.LastUpdateTransactionNumber
			};

			if (s_IsDebugLoggingEnabled)
			{
				m_WanPerformanceLogger.LogPerformance("TXPDL - Prepare redirect info");
			}

			TxpCreationServiceResult result = SetRedirectInfo(download, txpForRedirect, download.RemoteUrl, true);

			if (s_IsDebugLoggingEnabled)
			{
				m_WanPerformanceLogger.LogPerformance("TXPDL - Set redirect info on the network data vault");
			}

			return result;
		}

		private static TxpCreationServiceResult SetRedirectInfo(Download download, TransactionPackage txp, Uri url, bool useBinary)
		{
			IDataVaultLoadBalancer dataVaultLoadBalancer = DataVaultLoadBalancerManager.GetDataVaultLoadBalancer(download.RemoteUrl.GetDataVaultUrl(), false);

			TxpCreationServiceResult result = null;
			int retryCount = 0;
			bool retry;
			TxpCreationServiceClient txpServiceClient = null;
			do
			{
				try
				{
					retry = false;
					lock (DownloadTxpEngine.s_Lock)
					{
						txpServiceClient = TxpCreationServiceClient.Create(dataVaultLoadBalancer);
						result = txpServiceClient.SetRedirectInfo(txp, url, useBinary);
						// Stamped inside the lock, together with the call, so the submission time
						// is set only after SetRedirectInfo returns without throwing.
						download.TimeRequestTxpSubmitted = DateTime.Now;
					}
				}
				catch (Exception e)
				{
					// The retry budget is twice the number of load balancers, and each failed
					// attempt blacklists the balancer it used. A NullReferenceException is
					// rethrown straight away and never retried.
					if (!(e is NullReferenceException) && retryCount < dataVaultLoadBalancer.Count * 2)
					{
						s_Log.WarnFormat("TXPDL Warning - SetRedirectInfo to {0} failed. Retrying. {1}", dataVaultLoadBalancer.CurrentLoadBalancer, download.TaskId);
						dataVaultLoadBalancer.BlacklistLoadBalancer(txpServiceClient.LoadBalancerInUse, true, 300000);
						retry = true;
						retryCount++;
					}
					else
					{
						throw;
					}
				}
			} while (retry);

			return result;
		}

		private Guid CreateTemporaryFolder(Download download, IDataBaseAccess localDatabaseAccess)
		{
			// This method traverses the tree structure from the bottom up creating folders as necessary to indicate
			// where the Txp came from.  The temporary folder Guid is returned.

			string lastSegmentName;
			List<string> segmentNames = new List<string>();

			// The first trim drops the item's own name, and that name is not added to
			// segmentNames. Only the parent path is recreated as folders.
			Uri uri = TrimUrl(download.ControllerUrl, out lastSegmentName);
			Guid parentId = localDatabaseAccess.GetId(uri);
			
			// Climbs toward the root one segment at a time until an existing local item is found.
			// The trimmed segment names are collected bottom-up, so they are reversed before the
			// folders are created.
			while (parentId == Guid.Empty)
			{
				uri = TrimUrl(uri, out lastSegmentName);
				segmentNames.Add(lastSegmentName);
				parentId = localDatabaseAccess.GetId(uri);
			}

			// Missing folders are saved and committed in their own transaction before the Txp save
			// begins, so a later Rollback does not remove them.
			if (segmentNames.Any())
			{
				segmentNames.Reverse();
				SaveCommand command = new SaveCommand();
				foreach (string segmentName in segmentNames)
				{
					Guid childId = command.AddNewFolder(parentId, segmentName, download.Txp.ACLData);
					parentId = childId;
				}
				command.SetCurrentTransaction();
				localDatabaseAccess.Save(command);
				localDatabaseAccess.CommitSave();
			}

			return parentId;
		}

		/// <summary>
		/// Download and copy raw data associated with a txp being received over the wan.  Since the 
		/// raw data initially resides on the remote (network) XVault it must be copied over to the 
		/// local XVault before the commands can complete successfully.  This has to be done independently
		/// of downloading the Txp because the remote command instance won't buffer raw data during the
		/// course of the command being executed.
		/// </summary>
		internal void DownloadRawData(Download download)
		{
			// Note that this list may include multiple raw files for MSFileVersioning.  Unfortunately the 
			// only way to get this list is extract it from the save command but WITHOUT de-compressing the
			// contents of the files.
			var insertedOrUpdatedRawFiles = download.Txp.SaveCommand.GetInsertedOrUpdatedRawFiles().ToList();
			int rawFilesTotal = insertedOrUpdatedRawFiles.Count;
			if (rawFilesTotal > 0)
			{
				string remoteDataSource = download.RemoteUrl.GetDataVaultUrl().ItemName();
				string localDataSource = download.ControllerUrl.GetDataVaultUrl().ItemName();
				IRawFileClient remoteRawFileClient = m_Factory.GetRemoteRawFileClient(download.RemoteUrl);
				ILocalRawFileClient localRawFileClient = m_Factory.GetLocalRawFileClient(download.ControllerUrl.GetDataVaultUrl());

				int rawFileCount = 0;
				foreach (var rawFile in insertedOrUpdatedRawFiles)
				{
					// Get the copied Id of rawFile from the SaveCommand
					ItemTransferData rawFileItemData = download.Txp.SaveCommand.ItemData.FirstOrDefault(e => e.Id == rawFile.ItemId);
					// Guid.Empty is passed as the copied id when the save command holds no item
					// data for this raw file.
					Guid copiedRawFileId = rawFileItemData != null ? rawFileItemData.CopiedId : Guid.Empty;

					// Ignore anything that does not have a file associated.
					if (!String.IsNullOrEmpty(rawFile.RawFileId))
					{
						DownloadRawFileData(copiedRawFileId, remoteRawFileClient, localRawFileClient, remoteDataSource, localDataSource, rawFile);
					}
					// Progress is reported before the counter is incremented, so the first file
					// reports 0 of the total.
					download.SetProgressStatus(rawFileCount, rawFilesTotal);
					rawFileCount++;
				}
			}
		}

		/// <summary>
		/// Download and copy raw data associated with a file being received over the wan.  Since the 
		/// raw data initially resides on the remote (network) XVault it must be copied over to the 
		/// local XVault before the command can complete successfully.  This has to be done independently
		/// of downloading the command because the remote command instance won't buffer raw data during the
		/// course of the command being executed.
		/// </summary>
		internal string DownloadRawFileData(Guid copiedId, IRawFileClient remoteRawFileClient, ILocalRawFileClient localRawFileClient, string remoteDataSource, string localDataSource, RawDataItemTransferData transferData)
		{

			/* Download raw file from remote data source */
			FileIdentification.FileTypeEx fileType = transferData.GetFileIdentificationTypeEx();
			FileIdentification remoteFileIdentification = new FileIdentification(remoteDataSource, transferData.RawFileId, null, fileType);
			IFileInformation remoteFileInformation = remoteRawFileClient.GetFileInfo(remoteFileIdentification, Guid.Empty, false, false);

			Guid transactionGuid = Guid.Empty;

			/* Create new file in local data source */
			FileIdentification localFileIdentification = localRawFileClient.CreateFile(localDataSource, ref transactionGuid, remoteFileIdentification.Type, remoteFileIdentification.TypeEx,  copiedId);

			IFileInformation localFileInformation = localRawFileClient.GetFileInfo(localFileIdentification, Guid.Empty, false, false);
			// Data is only copied into a local file that is still empty, so a file that already
			// holds data is committed without being copied again.
			if (localFileInformation.Size == 0)
			{
				if (fileType == FileIdentification.FileTypeEx.SpectraField)
				{
					DownloadSpectraDataInChunks(remoteRawFileClient, localRawFileClient, remoteFileIdentification, remoteFileInformation, localFileIdentification, ref transactionGuid);
				}
				else
				{
					DownloadFileDataInChunks(remoteRawFileClient, localRawFileClient, remoteFileIdentification, remoteFileInformation, localFileIdentification, ref transactionGuid);
				}
			}
			localRawFileClient.Commit(localDataSource, transactionGuid, true);
			// Writes the local file id back into the transfer data, so the save command refers to
			// the local copy, and also returns it.
			return transferData.RawFileId = localFileIdentification.FileId;
		}

		private void DownloadFileDataInChunks(IRawFileClient remoteRawFileClient, IRawFileClient localRawFileClient, FileIdentification remoteFileIdentification, IFileInformation remoteFileInfo, FileIdentification localFileIdentification, ref Guid transactionGuid)
		{
			long start = 0;
			foreach (long chunkLength in GetChunkLengths(remoteFileInfo.Size))
			{
				var rawData = remoteRawFileClient.GetFileData(remoteFileIdentification, start, chunkLength, Guid.Empty, true);

				// A short read from the remote store aborts the whole download instead of writing
				// a truncated file locally.
				if (rawData.Length != chunkLength)
				{
					throw new InvalidOperationException(RawFileServer.Properties.Resources.PossibleCorruptRawFile);
				}

				localRawFileClient.AddFileData(localFileIdentification, rawData, ref transactionGuid);

				start += chunkLength;
			}
		}

		private IEnumerable<long> GetChunkLengths(long totalLength)
		{
			List<long> chunkLengths = new List<long>();

			// A size at or below MaxChunkSize becomes a single chunk, so an empty file yields one
			// zero-length chunk rather than none.
			if (totalLength > MaxChunkSize)
			{
				// Splits totalLength into MaxChunkSize pieces plus one shorter remainder, and the
				// loop stops when the remainder reaches zero. With MaxChunkSize 1048576 and
				// totalLength 2500000 this gives 1048576, 1048576, 402848.
				for (long length = MaxChunkSize; length > 0; length = totalLength > MaxChunkSize ? MaxChunkSize : totalLength)
				{
					chunkLengths.Add(length);
					totalLength -= length;
				}
			}
			else
			{
				chunkLengths.Add(totalLength);
			}

			return chunkLengths;
		}

		private void DownloadSpectraDataInChunks(IRawFileClient remoteRawFileClient, IRawFileClient localRawFileClient, FileIdentification remoteFileIdentification, IFileInformation remoteFileInfo, FileIdentification localFileIdentification, ref Guid transactionGuid)
		{
			const int start = 0;
			int totalSpectra = remoteFileInfo.ItemCount;
			int[] spectraSizes = remoteRawFileClient.GetSpectraSizes(remoteFileIdentification, start, totalSpectra, Guid.Empty);
			if (spectraSizes != null)
			{
				IEnumerable<int> chunkLengths = GetSpectraChunks(spectraSizes);

				int offset = start;
				foreach (int chunkLength in chunkLengths)
				{
					// GetSpectraByIndexRange takes an inclusive last index, so a chunk of 3
					// starting at 0 asks for spectra 0 to 2 and the next chunk starts at 3.
					int last = offset + chunkLength - 1;
					var spectraData = remoteRawFileClient.GetSpectraByIndexRange(remoteFileIdentification, offset, last, Guid.Empty, true);

					localRawFileClient.AddSpectra(localFileIdentification, spectraData, ref transactionGuid);

					offset = last + 1;
				}
			}
		}

		private IEnumerable<int> GetSpectraChunks(int[] sizes)
		{
			List<int> chunkLengths = new List<int>();

			long length = 0;
			int count = 0;

			foreach (int size in sizes)
			{
				// A spectrum larger than MaxChunkSize is sent alone as a chunk of count 1, after
				// first flushing whatever smaller spectra were pending.
				if (size > MaxChunkSize)
				{
					if (count > 0)
					{
						chunkLengths.Add(count);
					}
					chunkLengths.Add(1);
					count = 0;
					length = 0;
				}
				else if (length + size > MaxChunkSize)
				{
					chunkLengths.Add(count);
					length = size;
					count = 1;
				}
				else
				{
					length += size;
					count++;
				}
			}

			// Flushes the final partial chunk. An empty sizes array produces no chunks, so nothing
			// is copied.
			if (count > 0)
			{
				chunkLengths.Add(count);
			}

			return chunkLengths.ToArray();
		}

		/// <summary>
		/// This method removes the "higher Url" information from a given url that points to an item. E.g.
		/// back from http://myvault/SYSTEM/Northridge/January/Sequences/Test.seq
		/// to       http://myvault/SYSTEM/Northridge/January 
		/// and then returns the ItemName of Url the url in the variable called lastSegmentName. It is
		/// implemented like this as well for the sake of deterministic behaviour on the server-side, 
		/// because HttpUtility.UrlEncode and HttpUtility.UrlDecode might encode s.th. in another way
		/// than we do in our code and skills.
		/// </summary>
		private Uri TrimUrl(Uri url, out string lastSegmentName)
		{
			// Rebuilds the URL from scheme, authority and every segment except the last. The
			// trailing slash is trimmed before the Uri is created.
			string newUrl = string.Format("{0}://{1}", url.Scheme, url.Authority);
			for (int i = 0; i < url.Segments.Length - 1; i++)
			{
				newUrl += url.Segments[i];
			}
			// first segment looks like "/(ControllerName)/%5b%24%24%24System%5d/DataVault%20Manager/Administration/MyStartup/MyActiveStationConfiguration" 
			// > lastSegmentName becomes "MyActiveStationConfiguration"
			lastSegmentName = url.Segments[url.Segments.Length - 1];

			return new Uri(newUrl.Trim("/".ToCharArray()));
		}

		private static IRedirectInfo CreateRedirectInfoFromDownload(Download download, Guid newSeqId)
		{
			IRedirectInfo info = new RedirectInfo
			{
				OriginalUrl = null,
				RedirectUrl = download.ControllerUrl,
				User = Mivotor.Chromeleon.Common.UserManagement.Logon.LogonData.LoggedOnUser,
				UsesMSDevice = download.UsesMSDevice,
				OriginalItemId = download.Txp.NetVaultSequenceItemId,
				RedirectedItemId = newSeqId,
				OriginalDataVaultSchemaVersion = download.Txp.OriginalDataVaultSchemaVersion,
				OriginalDataVaultServiceVersion = download.Txp.OriginalDataVaultServiceVersion,
				XVaultServiceVersion = Brimerel.Chromeleon.ProductInfo.DataLayerVersion,
				OriginalDataVaultSettings =
				{
					ItemAuditTrailEnabled = download.Txp.OriginalDataVaultSettings.ItemAuditTrailEnabled,
					PrivilegedActionsEnabled = download.Txp.OriginalDataVaultSettings.PrivilegedActionsEnabled,
					VersioningEnabled = download.Txp.OriginalDataVaultSettings.VersioningEnabled
				}
			};

			return info;
		}
	}
}
