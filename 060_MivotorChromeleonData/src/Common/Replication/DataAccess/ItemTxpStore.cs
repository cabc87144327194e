/*
 * Keeps the transaction packages for one item as files named by the transaction Guid with a .txp
 * extension, all in one folder, and lists, reads, writes and deletes them. Every operation takes
 * the same per-instance lock, so calls on one store run one at a time; a second store instance on
 * the same folder does not share that lock. Saving creates the folder on demand, while reading
 * throws when the folder or the file is absent. Read and Save both follow
 * ReplicationSettings.Default.UseBinaryFormatInStore, so a file must be read with the same setting
 * it was written with.
 */
using Mivotor.Chromeleon.Common.TxpCreation.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Exceptions;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
	/// <summary>
	/// Per snapshot store for TXPs.
	/// </summary>
	internal class ItemTxpStore : IItemTxpStore
	{
		private static readonly ILog s_Log = LogManager.GetLogger(typeof(ItemTxpStore));
		/// <summary>
		/// Counts packages saved through this instance only; it feeds just the debug log and is not
		/// persisted.
		/// </summary>
		private long m_PackageCounter;
		private readonly object m_StoreSync = new object();

		/// <summary>
		/// Initializes a new instance of the <see cref="ItemTxpStore"/> class.
		/// </summary>
		/// <param name="itemId">The item id.</param>
		/// <param name="folderName">Name of the folder.</param>
		/// <exception cref="System.ArgumentNullException">
		/// itemId
		/// or
		/// folderName
		/// </exception>
		internal ItemTxpStore(TxpItemId itemId, string folderName)
		{
			if (itemId == null)
			{
				throw new ArgumentNullException("itemId");
			}
			if (string.IsNullOrEmpty(folderName))
			{
				throw new ArgumentNullException("folderName");
			}
			ItemId = itemId;
			SubFolderName = folderName;
		}

		/// <summary>
		/// Gets the sub folder name
		/// </summary>
		private string SubFolderName { get; set; }
        public IEnumerable<TxpFileInfo> ReadAllFileIds()
        {
            // This is an iterator, so the lock is taken when enumeration starts and held until it
            // finishes or is disposed; while a caller is still enumerating, Read, Save and Delete
            // on this store wait.
            lock (m_StoreSync)
            {
                var folderInfo = new DirectoryInfo(SubFolderName);
                if (!folderInfo.Exists)
                {
                    s_Log.InfoFormat("No subfolder for:{0}. Failed to read file names.", ItemId.RedirectedItemUrl);
                    yield break;
                }
                foreach (var fileInfo in folderInfo.EnumerateFiles(@"*.txp"))
                {
                    Guid id;
                    // Files whose name is not a Guid are skipped silently; a valid name yields
                    // that Guid and the file's byte length.
                    if (Guid.TryParse(Path.GetFileNameWithoutExtension(fileInfo.Name), out id))
                    {
                        yield return new TxpFileInfo(id, fileInfo.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the Txp object by its GUID.
        /// </summary>
        /// <param name="txpId">The GUID.</param>
        public TransactionPackage Read(Guid txpId)
		{
			// Every failure here, including the missing folder and missing file cases, is logged
			// and rethrown wrapped in TransactionPackageReadException with the txpId.
			try
			{
				lock (m_StoreSync)
				{
					if (!Directory.Exists(SubFolderName))
					{
						s_Log.ErrorFormat("No subfolder for: \"{0}\". Failed to read transaction package: {1}.",
							ItemId.RedirectedItemUrl, txpId);
						var info =
							string.Format(
								ErrorMessages
									.SubfolderMissingForTxp,
								ItemId.RedirectedItemUrl, txpId
								);
						throw new DirectoryNotFoundException(info);
					}

					var filePath = Path.Combine(SubFolderName, txpId + ".txp");
					if (!File.Exists(filePath))
					{
						s_Log.ErrorFormat("Failed to read transaction package: {0}. File is not available: {1}",
							txpId, filePath);
						var info = string.Format(
							ErrorMessages.TransactionPackageMissing,
							txpId, filePath);
						throw new FileNotFoundException(info);
					}
					// FileShare.Read lets other readers open the same file while it is being
					// deserialized.
					using (var fileStream = ReplicationHelper.WaitForFile(filePath, FileMode.Open, FileAccess.Read,
						FileShare.Read))
					{
						var result = SerializationHelper.ReadFromStream<TransactionPackage>(fileStream,
							ReplicationSettings.Default.UseBinaryFormatInStore);
						return result;
					}
				}
			}
			catch (Exception e)
			{
				s_Log.Error(e);
				throw new TransactionPackageReadException(txpId, e);
			}
		}

		/// <summary>
		/// Saves the TXP to the Txp store with ItemId specific file name format : "ItemIdGuid.id" 
		/// </summary>
		/// <param name="txp">The in transaction package.</param>
		public void Save(TransactionPackage txp)
		{
			lock (m_StoreSync)
			{
				if (!Directory.Exists(SubFolderName))
				{
					Directory.CreateDirectory(SubFolderName);
				}

				// The name comes from the package's TransactionId, so saving a package whose id is
				// already stored replaces the earlier file, because FileMode.Create truncates it.
				var filePath = Path.Combine(SubFolderName, txp.TransactionId + ".txp");
				if (File.Exists(filePath))
				{
					s_Log.WarnFormat("{0} already exists and will be overwritten", filePath);
				}
				// FileShare.None keeps other handles out while the package is written.
				using (var fileStream = ReplicationHelper.WaitForFile(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
				{
					SerializationHelper.SerializeToStream(txp, fileStream, ReplicationSettings.Default.UseBinaryFormatInStore);
					s_Log.InfoFormat("Txp stored: {0}, Size: {1}", txp.TransactionId, fileStream.Length);
				}
				s_Log.DebugFormat("Txp package count: {0} for: {1}", ++m_PackageCounter, ItemId.XVaultItemUrl);
			}
		}

		/// <summary>
		/// Deletes the TXP file.
		/// </summary>
		/// <param name="txpId">The GUID.</param>
		public void Delete(Guid txpId)
		{
			lock (m_StoreSync)
			{
				var file = new FileInfo(Path.Combine(SubFolderName, txpId + ".txp"));
				// A missing file is not an error and delete failures are only logged as warnings,
				// so a second Delete for the same id does nothing and never throws.
				try
				{
					if (file.Exists)
					{
						file.Delete();
					}
				}
				catch (Exception e)
				{
					s_Log.Warn("could not delete file", e);
				}
			}
		}

		public TxpItemId ItemId { get; private set; }


	}
}
