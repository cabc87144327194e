/*
 * Splits replication work into bounded batches and wraps fragile file and remote calls in retry
 * loops. The chunking methods each walk their input once, in order, without reordering it. Two of
 * them group transaction infos or ids, either by deferred flag or by byte size. One turns spectrum
 * sizes into per-chunk item counts, and one splits a byte range into chunk lengths.
 * RetryOperation, WaitForFile and PerformRemoteRawFileClientCall repeat an action a fixed number
 * of extra times. The last of these uses the fault's error code to decide whether retrying is
 * worthwhile, and moves the client off its current load balancer before trying again.
 */
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Server;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Mivotor.Chromeleon.Data.Common.Exceptions;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
	internal class ReplicationHelper
	{
		private static readonly ILog s_Log = LogManager.GetLogger(typeof(ReplicationHelper));
		private const string ReplicationLogger = "ReplicationLogger";

        /// <summary>
        /// Each series of deferred operations must be on its own.
        /// Each series of non-deferred operations must be on its own.
        /// Mixing of deferred and non-deferred is fine, because we don't need to perform the full set deferred operation.
        /// Every item in the list of returned list have to have atleast one non-deferred operation item.
        /// </summary>
        /// <param name="infos"></param>
        /// <returns></returns>
        public static List<List<ReplicationTransactionInfo>> GetTxpIdChunks(IList<ReplicationTransactionInfo> infos)
        {
            var returnList = new List<List<ReplicationTransactionInfo>>();
            var currentList = new List<ReplicationTransactionInfo>();
            bool hasDeffered = false;
            foreach (var item in infos)
            {
                if (!item.Deferred)
                {
                    currentList.Add(item);
                    // Marks that the pending chunk now pairs deferred items with a non-deferred
                    // one, so the next deferred item starts a new chunk. Example: D1, N1, D2, N2
                    // yields [D1,N1] and [D2,N2].
                    if (currentList.Any(c => c.Deferred))
                    {
                        hasDeffered = true;
                    }
                }
                else
                {
                    // While no non-deferred item has joined the pending chunk since its deferred
                    // items, a deferred item simply extends it, so consecutive deferred items stay
                    // together.
                    if (hasDeffered)
                    {
                        if (currentList.Count > 0)
                        {
                            returnList.Add(currentList.ToList());
                        }
                        currentList = new List<ReplicationTransactionInfo>();
                        hasDeffered = false;
                    }
                    currentList.Add(item);
                }
            }
            // The pending chunk is added only when its last item is non-deferred; with trailing
            // deferred items it is not returned at all. Empty input gives an empty list.
            if (currentList.Count > 0)
            {
                var last = currentList.Last();
                if (!last.Deferred)
                {
                    returnList.Add(currentList.ToList());    
                }
            }
            return returnList;
        }

		/// <summary>
		/// Runs the action up to retries + 1 times, sleeping retryWait after each failed attempt.
		/// Example: retries = 2 gives attempts 1, 2 and 3, and the third exception propagates. Zero
		/// or negative retries means a single attempt.
		/// </summary>
		public static void RetryOperation(Action action, int retries, TimeSpan retryWait)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}

			int counter = 0;
			do
			{
				counter++;
				try
				{
					action();

					break;
				}
				catch (Exception exception)
				{
					// The exception is rethrown as it stands, with its original stack, once the
					// attempt count exceeds the allowed retries.
					if (counter > retries)
					{
						throw;
					}

					s_Log.Warn(string.Format("Retry: {0}", counter), exception);

					Thread.Sleep(retryWait);
				}
			}
			while (true);
		}

		/// <summary>
		/// Opens the file and retries only on IOException, for example a file still locked by
		/// another writer. Any other exception propagates at once. Makes up to retries + 1
		/// attempts, and on success the caller owns and must dispose the returned stream.
		/// </summary>
		public static FileStream WaitForFile(string fullPath, FileMode mode, FileAccess access, FileShare share, int retries, TimeSpan retryWait)
		{
			int count = 0;
			for (;;)
			{
				count++;
				FileStream fs = null;
				try
				{
					fs = new FileStream(fullPath, mode, access, share);
					if (access.HasFlag(FileAccess.Read))
					{
						// Required for Network Drive
						fs.ReadByte();
						// Rewinds after the probe read so the caller starts at offset 0. An empty
						// file returns -1 here rather than throwing.
						fs.Seek(0, SeekOrigin.Begin);
					}

					return fs;
				}
				catch (IOException ioException)
				{
					// Disposes a stream that opened but failed the probe read, so the handle does
					// not stay open across retries.
					if (fs != null)
					{
						fs.Dispose();
					}
					if (count > retries)
					{
						s_Log.Error(string.Format("WaitForFile {0} giving up after 10 tries", fullPath), ioException);
						throw;
					}
					Thread.Sleep(retryWait);
				}
			}
		}

		public static FileStream WaitForFile(string fullPath, FileMode mode, FileAccess access, FileShare share)
		{
			// Defaults to 10 retries 50 ms apart: at most 11 attempts and about 0.5 s of waiting.
			return WaitForFile(fullPath, mode, access, share, 10, TimeSpan.FromMilliseconds(50));
		}

		/// <summary>
		/// Returns how many consecutive sizes, from startPos on, go into each chunk, and these
		/// counts sum to sizes.Length - startPos. Example: max 100 and sizes [40,50,30,150,20] give
		/// [2,1,1,1]. 40+50 fit, 30 overflows into a new chunk, 150 stands alone, and 20 starts a
		/// new chunk.
		/// </summary>
		public static int[] GetSpectraChunks(int maxChunkSize, int[] sizes, int startPos = 0)
		{
			var offset = new List<int>();

			if (sizes.Length > 0)
			{
				long chunkLength = 0;
				int count = 0;
				for (int i = startPos; i < sizes.Length; i++)
				{
					int com = sizes[i];
					// An item larger than the limit closes any open chunk and becomes a chunk of
					// count 1 by itself.
					if (com > maxChunkSize)
					{
						if (count > 0)
						{
							offset.Add(count);
						}
						offset.Add(1);
						count = 0;
						chunkLength = 0;
					}
					else
					{
						if ((chunkLength + com) > maxChunkSize)
						{
							offset.Add(count);
							chunkLength = com;
							count = 1;
						}
						else
						{
							chunkLength += com;
							count++;
						}
					}
				}
				if (count > 0)
				{
					offset.Add(count);
				}
			}
			return offset.ToArray();
		}

		/// <summary>
		/// Splits the bytes from position to length into lengths no larger than maxChunkSize, with
		/// the remainder last. Example: max 100, length 250, position 0 gives [100,100,50]. Nothing
		/// is returned when length or length - position is zero or negative.
		/// </summary>
		public static IEnumerable<long> GetFileDataChunkLengths(int maxChunkSize, long length, long position = 0)
		{
            var offsets = new List<long>();

            if (length > 0)
            {
                long requested = length - position;
                if (requested > maxChunkSize)
                {
                    long chunkLength = maxChunkSize;
                    long len = requested;
                    // Stops when the remaining length reaches 0, so a request that is an exact
                    // multiple of the limit gives no trailing zero entry.
                    while (chunkLength > 0)
                    {
                        offsets.Add(chunkLength);

                        len -= chunkLength;
                        chunkLength = len > maxChunkSize ? maxChunkSize : len;
                    }
                }
                else if (requested > 0)
                {
                    offsets.Add(requested);
                }
            }
            return offsets;
		}

		/// <summary>
		/// Packs ids, in input order, into chunks whose summed sizes stay within maxChunkSize.
		/// Example: max 100 and sizes 60, 30, 20 give [id1,id2] and [id3].
		/// </summary>
		public static IList<IList<Guid>> GetTxpIdChunks(int maxChunkSize, IDictionary<Guid, long> txpSizes,
		                                                IList<Guid> txpIds)
		{
			var chunks = new List<IList<Guid>>();
			var chunk = new List<Guid>();
			long chunkLength = 0;
			long currentTxpSize;

			foreach (var txpId in txpIds)
			{
				if (txpSizes.TryGetValue(txpId, out currentTxpSize))
				{
					// An oversized transaction closes the open chunk and is sent as a single-id
					// chunk.
					if (currentTxpSize > maxChunkSize)
					{
						if (chunk.Count > 0)
						{
							chunks.Add(chunk);
						}

						chunks.Add(new List<Guid>{ txpId});

						chunk = new List<Guid>();
						chunkLength = 0;

						continue;
					}
					if ((chunkLength + currentTxpSize) > maxChunkSize)
					{
						chunks.Add(chunk);
						chunk = new List<Guid>{ txpId };
						chunkLength = currentTxpSize;
					}
					else
					{
						chunk.Add(txpId);
						chunkLength += currentTxpSize;
					}
				}
				else
				{
					// Every id must have a size entry; one missing entry aborts the whole split.
					throw new KeyNotFoundException("Failed to retrieve size of txp");
				}
			}
			if (chunk.Count > 0)
			{
				chunks.Add(chunk);
			}
			return chunks;
		}

		public static bool IsRawFileServerException(Exception exception)
		{
			// Checks only the outermost exception. ShouldRetryRawFileServerException, by contrast,
			// also searches inner exceptions.
			return exception is FaultException<RawFileServerFault> || exception is DataVaultServiceException;
		}

		public static bool ShouldRetryRawFileServerException(Exception exception)
		{
			// Walks the inner-exception chain, and the first raw file server or data vault fault
			// found decides the answer.
			while (exception != null)
			{
				var faultException = exception as FaultException<RawFileServerFault>;
				if (faultException != null)
				{
					if (faultException.Detail.ErrorCode.HasValue)
					{
						if (faultException.Detail.ErrorCode.Value == (int)RawFileServerError.FILE_NOT_FOUND)
						{
							return false;
						}
						if (faultException.Detail.ErrorCode.Value == (int)RawFileServerError.ACCESS_DENIED)
						{
							return false;
						}
						if (faultException.Detail.ErrorCode.Value == (int)RawFileServerError.ERROR_INVALID_HANDLE)
						{
							return false;
						}
						if (faultException.Detail.ErrorCode.Value == (int)RawFileServerError.ERROR_INVALID_DATA)
						{
							return false;
						}
						if (faultException.Detail.ErrorCode.Value == (int)RawFileServerError.ERROR_WRITE_FAULT)
						{
							return false;
						}
						if (faultException.Detail.ErrorCode.Value == (int)RawFileServerError.ERROR_DISK_FULL)
						{
							return false;
						}
					}
					// A fault without an error code, or with any code not listed above, counts as
					// retryable.
					return true;
				}

				var dataVaultException = exception as DataVaultServiceException;
				if (dataVaultException != null)
				{
					if(dataVaultException.DataVaultError == DataVaultError.ServerInternalError)
					{
						return false;
					}
					return true;
				}

				exception = exception.InnerException;
			}
			// A chain containing neither fault type is treated as retryable.
			return true;
		}

		public static void PerformRemoteRawFileClientCall(Action action, IRawFileClient rawfileClient)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			if (rawfileClient == null)
			{
				throw new ArgumentNullException("rawfileClient");
			}

			try
			{
				// With maxRetries = 2 the action runs at most three times, with no wait between
				// attempts.
				int retries = 0;
				const int maxRetries = 2;
				do
				{
					retries++;
					try
					{
						action();

						break;
					}
					catch (Exception exception)
					{
                        // A failure is retried only if the outermost exception is a raw file
                        // server exception, its chain is judged retryable, and attempts remain.
                        // Anything else is rethrown.
                        if (IsRawFileServerException(exception) && ShouldRetryRawFileServerException(exception) && retries <= maxRetries)
						{
							var raw = rawfileClient as RawFileClientExt;
							if (raw != null)
							{
								var loadBalancer = raw.LoadBalancer;
								s_Log.Warn(string.Format("Retry raw file server call: {0}", retries), exception);
								s_Log.WarnFormat("Blacklist the load balancer: {0}", raw.LoadBalancerInUse.HostName);
								// Blacklists the load balancer that just failed so the next
								// attempt uses another one. A client that is not a
								// RawFileClientExt is retried without switching.
								loadBalancer.BlacklistLoadBalancer(raw.LoadBalancerInUse, 
									loadBalancer.Count > 1, 300000);
								s_Log.WarnFormat("Current load balancer: {0}", loadBalancer.CurrentLoadBalancer.HostName);
							}
						}
						else
						{
							throw;
						}
					}
				}
				while (true);
			}
			catch (Exception exception)
			{
				// Logs every failure that leaves the retry loop before rethrowing it to the
				// caller.
				s_Log.Error(exception);
				throw;
			}
		}        
	}

    /// <summary>
    /// Creates a new ItemTxpStore on each call for the given item id and subfolder name.
    /// </summary>
    internal class TxpStoreFactory : ITxpStoreFactory
    {
        public Chromeleon.Data.Common.Replication.DataAccess.IItemTxpStore CreateStore(TxpItemId itemId, string subFolderName)
        {
            return new DataAccess.ItemTxpStore(
                itemId,
                subFolderName);
        }
    }
}
