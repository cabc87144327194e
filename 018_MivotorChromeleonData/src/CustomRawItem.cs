/*
 * Manages a data item that carries one opaque raw file, identified by FileId. The file is stored
 * through a raw-file data source inside the current transaction or, when either of those is
 * missing, in a local temp file held in Data.TempFileInfo. Constructors upload a new stream, copy
 * another item's raw bytes by downloading and re-uploading them, or attach to an existing file id
 * without moving any bytes. Replicated items upload to the redirected remote location; otherwise
 * the item gets a new file id and the previous file is removed. Binary serialization reads and
 * writes the raw bytes through the same upload and download paths.
 */
using System;
using Mivotor.Chromeleon.Data.Exceptions;
using System.IO;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using System.Transactions;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data
{
	[CmDataContract]
	public class CustomRawItem : DataItem<CustomRawItemData>, IRawDataItem, ICustomRawItem, ISerializableBinaryData
	{
		/// <summary>
		/// Data is created and the item is placed under its parent before the upload, because the
		/// upload writes into Data and chooses its target from GetCurrentRawFileDataSource and
		/// Transaction. The stream is not closed here.
		/// </summary>
		public CustomRawItem(Stream rawFile, string name, IParentItem parent)
			: base(name)
		{
			if (parent == null)
				throw new ArgumentNullException("parent");

			CreateData();
			MoveToInternal(-1, parent, ParentChildRelationType.CustomRawItem);
			UploadCustomRawFile(rawFile);
		}

		public CustomRawItem(CustomRawItem sourceItem, string name, IParentItem parent)
			: base(sourceItem, name)
		{
			// The source's loaded state is recorded first, so its data can be released again if
			// copying is what loaded it.
			using (var perfTimer = new PerformanceTimer("CustomRawItem.Copy", sourceItem.ToString(), PerformanceLog))
			using (var copyScope = new UpdateFlagCopyScope(this, sourceItem))
			{
				var wasLoaded = sourceItem.DataLoaded;

				CloneData(sourceItem);

				MoveToInternal(-1, parent, ParentChildRelationType.CustomRawItem);

				// Copies the source's raw bytes rather than sharing its file id, so the copy owns
				// its own file.
				TryCopyRawData(sourceItem);

				// unload if it was not loaded before
				if (!wasLoaded)
					sourceItem.DisposeData();
			}
		}

		internal CustomRawItem(CustomRawItem sourceItem, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo)
			: base(sourceItem, id, name, versionInfo)
		{
			using (var perfTimer = new PerformanceTimer("CustomRawItem.Copy", sourceItem.ToString(), PerformanceLog))
			using (var copyScope = new UpdateFlagCopyScope(this, sourceItem))
			{
				var wasLoaded = sourceItem.DataLoaded;

				CloneData(sourceItem);

				MoveToInternal(-1, parent, ParentChildRelationType.CustomRawItem);

                TryCopyRawData(sourceItem);

				// unload if it was not loaded before
				if (!wasLoaded)
					sourceItem.DisposeData();
			}
		}

		// copy from existing item, do not copy raw data, only attach to dataFile
		internal CustomRawItem(CustomRawItem sourceItem, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo, string fileIdToAttach)
			: base(sourceItem, id, name, versionInfo)
		{
			using (var perfTimer = new PerformanceTimer("CustomRawItem.Copy", sourceItem.ToString(), PerformanceLog))
			using (var copyScope = new UpdateFlagCopyScope(this, sourceItem))
			{
				// Only FileId is set, which marks the item changed. The source's loaded state is
				// neither recorded nor restored on this path, because no raw data is read from it.
				CloneData(sourceItem);

				MoveToInternal(-1, parent, ParentChildRelationType.CustomRawItem);

			    var currentRawFileDataSource = GetCurrentRawFileDataSource();
			    AttachToFileId(fileIdToAttach, currentRawFileDataSource);
			}
		}

		internal CustomRawItem(CustomRawItem sourceItem, long versionTransactionNumber, IParentItem parent)
			: base(sourceItem, versionTransactionNumber)
		{
			// Unlike the other copy constructors, this one runs without an UpdateFlagCopyScope.
			using (var perfTimer = new PerformanceTimer("CustomRawItem.Copy", sourceItem.ToString(), PerformanceLog))
			{
				var wasLoaded = sourceItem.DataLoaded;

				CloneData(sourceItem);

				MoveToInternal(-1, parent, ParentChildRelationType.CustomRawItem);

				TryCopyRawData(sourceItem);

				// unload if it was not loaded before
				if (!wasLoaded)
					sourceItem.DisposeData();
			}
		}

		internal CustomRawItem(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber, string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
			: base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
		{
		}

		private CustomRawItem()
			: base(String.Empty)
		{
			// Creates empty data so the item's properties can be read without loading anything.
			CreateData();
		}

		public bool HasFile
		{
			// An empty FileId counts the same as null, so an item holding only a temp file reports
			// false.
			get { return !String.IsNullOrEmpty(FileId); }
		}

		// Define CM temp file extension
		public override string Extension
		{
			get { return "raw"; }
		}

		// Minimum allowed schema version
		public override Version MinimumTypeVersion
		{
			get { return SchemaVersions.VersionWithCustomRawItem; }
		}


		/// <summary>
		/// After the base commit, the written-position markers are reset to -1 and the data-source
		/// link is dropped. When data is not loaded there is nothing to reset.
		/// </summary>
		internal override void CommitStatus()
		{
			base.CommitStatus();

			if (DataLoaded)
			{
				Data.FirstWrittenFilePosition = -1;
				Data.LastWrittenFilePosition = -1;
				RawFileDataSource = null;
			}
		}

		internal override void RollbackStatus()
		{
			base.RollbackStatus();

			if (DataLoaded)
			{
				Data.FirstWrittenFilePosition = -1;
				Data.LastWrittenFilePosition = -1;
				// Rollback clears the same state as CommitStatus, so either outcome leaves the
				// item without a pending upload target.
				RawFileDataSource = null;
			}
		}

		protected override CustomRawItemData NewData()
		{
			return new CustomRawItemData(this);
		}

		/// <summary>
		/// The child predicate and the progress and abort callbacks are not used; the copy goes
		/// through the public copy constructor, which duplicates the raw bytes.
		/// </summary>
		internal override DataItem CopyItemNoVersions(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, CopyAborted copyAborted)
		{
			return new CustomRawItem(this, name, parent);
		}

		protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
		{
			// For scripting v1.2
			return new CustomRawItem(this, id, name, parent, versionInfo);
		}

		protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
		{
			return new CustomRawItem(this, versionTransactionNumber, parent);
		}

		protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo, string fileIdToAttach)
		{
			// Scripting v1.2
			return new CustomRawItem(this, id, name, parent, versionInfo, fileIdToAttach);
		}

		/// <summary>
		/// The hash covers the base fields, then Data, then the raw data's hash written by the
		/// adapter. A ConnectionAdapter that is not an IDataSourceAdapter throws
		/// InvalidOperationException after the first two parts are written.
		/// </summary>
		internal override void WriteDataToHashStream(Mivotor.Chromeleon.Common.IHashWriter writer)
		{
			base.WriteDataToHashStream(writer);

			writer.WriteObject(Data);

			var dataSourceAdapter = ConnectionAdapter as IDataSourceAdapter;
			if (dataSourceAdapter == null)
				throw new InvalidOperationException();

			dataSourceAdapter.WriteRawDataHashToHashStream(this, writer);
		}

		internal override IDictionary<CopiedItemPath, IList<string>> GetRawFileIds(CopiedItemPath basePath)
		{
			// Returns exactly one entry, whose list holds the current FileId even when that is
			// null or empty.
			var path = new CopiedItemPath(basePath, CopiedId, ParentRelation);
			var dict = new Dictionary<CopiedItemPath, IList<string>>
			{
				{ path, new List<string> { FileId } }
			};


			return dict;
		}

		protected override bool ShowAuditTrailEntriesOnDelete()
		{
			// if item for sceneries was deleted that mean that sceneries item was deleted too
			var parentDataItem = Parent as DataItem;
			if (parentDataItem != null)
			{
				var oldParent = parentDataItem.OldParent;
				// Audit entries are shown only when the parent's old parent is valid, non-null and
				// not deleted. When the item is deleted as part of deleting that old parent, they
				// are hidden.
				return parentDataItem.OldParentIsValid && oldParent != null && !oldParent.Deleted;
			}

			return base.ShowAuditTrailEntriesOnDelete();
		}

		internal override HashSet<CopiedItemPath> GetRawDataItemKeys(CopiedItemPath basePath)
		{
			var path = new CopiedItemPath(basePath, CopiedId, ParentRelation);
			var set = new HashSet<CopiedItemPath>
			{
				path
			};
			return set;
		}

		#region Upload/Download

		private void AttachToFileId(string fileId, IDataSource rawFileDataSource)
		{
			// No bytes move here; FileId goes through its setter, so a different id marks the item
			// changed.
			RawFileDataSource = rawFileDataSource;
		    FileId = fileId;
		}

        private void MoveRawDataToFile(Stream inputStream, IDataSource rawFileDataSource)
	    {
            using (new RawFileOperationScope())
            {
                // Raw-file operations run inside a RawFileOperationScope. The data source is
                // expected to be a DataItem with a DbConnectionAdapter, and write compatibility is
                // checked before anything is uploaded.
                RawFileDataSource = rawFileDataSource;

                var rawFileDataSourceItem = rawFileDataSource as DataItem;
                var dbConnectionAdapter = rawFileDataSourceItem.ConnectionAdapter as DbConnectionAdapter;
                dbConnectionAdapter.CheckWriteCompatibility(this);

                var fileClient = dbConnectionAdapter.RawFileServerClient;
                var redirectionType = this.GetRedirectionType();

                if (redirectionType == RedirectionType.ReplicatedOriginalItem || redirectionType == RedirectionType.ReplicatedRemoteXVaultItem)
                {
                    // Save to temp file on remote site
                    var transaction = this.CacheTransaction;
                    // Replicated items must have sequence redirect info; the transaction is
                    // flagged as holding temp raw data that has been sent out. FileId is left
                    // unchanged in this branch.
                    if (this.Sequence == null || this.Sequence.RedirectInfo == null)
                        throw new InvalidOperationException();
                    IRedirectInfo redirectDataSource = this.Sequence.RedirectInfo;
                    transaction.ContainsSentTempRawData = true;

                    // The uploading logic of redirected original items is limiting,
                    // because the copy is uploaded directly to the temporary directory on the remote site.
                    // But since replicated items are created after the original item is created,
                    // the directory for the original item is not yet created.
                    // In order to upload to it, the file has to be uploaded to the new directory
                    // of the remote folder first.
                    if (redirectionType == RedirectionType.ReplicatedOriginalItem)
                    {
                        var url = redirectDataSource.RedirectUrl.GetDataVaultUrl();
                        var datasource = ItemCache.GetItem(url) as DataSource;
                        var remoteDbConnectionAdapter = datasource.DataSourceAdapter as DbConnectionAdapter;
                        remoteDbConnectionAdapter.CheckWriteCompatibility(this);
                        var remoteFileClient = remoteDbConnectionAdapter.RawFileServerClient;
                        var state = new UploadState(inputStream);
                        CustomRawItemMapper.SaveStreamToFile(remoteFileClient, datasource.Name, this, state, true,
                            redirectDataSource.RedirectedItemId, transaction.Id);
                        // The stream is rewound so the second upload reads the same bytes from the
                        // start, which requires a seekable input stream.
                        inputStream.Seek(0, SeekOrigin.Begin); // reset stream
                    }

                    var uploadState = new UploadState(inputStream);
                    CustomRawItemMapper.SaveStreamToFile(fileClient, rawFileDataSource.Name, this, uploadState, true,
                        redirectDataSource.RedirectedItemId, transaction.Id);
                }
                else
                {
                    // A new file id is assigned before the upload and the hash is cleared because
                    // the content is new.
                    var existingFileId = FileId;
                    FileId = dbConnectionAdapter.CreateRawDataFile(this); // provide random file id
                    RawFileHash = null;  // Resets Raw File Hash
                    var state = new UploadState(inputStream);
                    CustomRawItemMapper.SaveStreamToFile(fileClient, rawFileDataSource.Name, this, state, false, Guid.Empty,
                        Guid.Empty);

                    // delete old version of raw file to avoid intermediate files in x-vault       
                    if (!String.IsNullOrEmpty(existingFileId) &&
                        !String.Equals(existingFileId, FileId, StringComparison.OrdinalIgnoreCase))
                    {
                        if (CustomRawItemMapper.CheckFileExists(this, existingFileId, dbConnectionAdapter))
                            CustomRawItemMapper.DeleteIntermediateRawFile(this, existingFileId, dbConnectionAdapter);
                    }
                }
            }
        }

        private void MoveRawDataToTempFile(Stream inputStream)
        {
            string tempPath;
            try
            {
                // GetTempFileName creates an empty file, so it is opened with FileMode.Open and
                // filled from the input stream's current position.
                tempPath = System.IO.Path.GetTempFileName();

                using (var tempFile = new FileStream(tempPath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                {
                    inputStream.CopyTo(tempFile);
                }
            }
            catch (IOException e)
            {
                // Only IOException is wrapped in DataException; other exceptions propagate, and
                // TempFileInfo is set only after a successful copy.
                throw new DataException(ErrorMessages.CannotCreateTempFile, e);
            }

            Data.TempFileInfo = new FileInfo(tempPath);
        }

        private void TryCopyRawData(CustomRawItem sourceItem)
        {
            // A source with no data source throws. A source with an empty FileId copies nothing,
            // so the new item gets no raw bytes.
            var sourceDataSource = sourceItem.GetCurrentRawFileDataSource() as DataSource;
            if (sourceDataSource == null)
                throw new InvalidOperationException(string.Format("the item '{0}' is not attached to a datasource", sourceItem));

            if (!String.IsNullOrEmpty(sourceItem.FileId))
            {
                using (new RawFileOperationScope())
                {
				    Stream inputStream = null;
				    try
				    {
				        // The source's integrity check is skipped while its file is read and is
				        // restored in finally, even if the copy fails.
				        sourceItem.SkipIntegrityCheck = true;


				        // get data from current source item
				        var sourceDataAdapter = sourceDataSource.ConnectionAdapter as DbConnectionAdapter;
				        inputStream = CustomRawItemMapper.GetStreamFromFile(sourceItem, sourceDataAdapter);

				        // set new data source (current source may be sceneries, need store data in common raw file)
				        // if item was copied, its parent still contains only fileId,
				        // but if item was not copied -> its parent contains RawFileDataSource
				        var rawFileDataSource = GetCurrentRawFileDataSource();

				        bool addRawDataToTransaction = (rawFileDataSource != null && Transaction != null);

				        if (addRawDataToTransaction)
				        {
				            MoveRawDataToFile(inputStream, rawFileDataSource);
                            // The source hash is assigned after MoveRawDataToFile, because that
                            // method clears RawFileHash; the bytes are identical, so the hash
                            // still holds. The temp-file path leaves the hash untouched.
                            RawFileHash = sourceItem.RawFileHash;
				        }
				        else
				        {
				            MoveRawDataToTempFile(inputStream);
				        }
				    }
				    finally
				    {
				        if (inputStream != null)
				            inputStream.Dispose();
				        sourceItem.SkipIntegrityCheck = false;
				    }
				}
			}
        }

        private void UploadCustomRawFile(Stream inputStream) // Custom export is responsible for closing stream!
        {
            var rawFileDataSource = GetCurrentRawFileDataSource();
            // Bytes go to the data source only when both a data source and a transaction exist;
            // otherwise they wait in a temp file.
            var addRawDataToTransaction = (rawFileDataSource != null && Transaction != null);

            if (addRawDataToTransaction)
            {
                MoveRawDataToFile(inputStream, rawFileDataSource);
            }
            else
            {
                MoveRawDataToTempFile(inputStream);
            }
        }

        private Stream DownloadCustomRawFile()
        {
            if (Data.TempFileInfo != null)
            {
                // A pending temp file takes precedence over the server copy. It is opened with
                // broad sharing so other handles can still write or delete it. The caller disposes
                // the returned stream.
                return Data.TempFileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete);
            }

            var rawFileDataSource = GetCurrentRawFileDataSource() as DataSource;
            if (rawFileDataSource == null)
                throw new InvalidOperationException("the item is not attached to a datasource");

            var dataAdapter = rawFileDataSource.ConnectionAdapter as DbConnectionAdapter;
            return CustomRawItemMapper.GetStreamFromFile(this, dataAdapter);
        }

        #endregion

	    public IDataSource RawFileDataSource
		{
			get { return Data.RawFileDataSource; }
			// Unlike FileId, changing the data source does not mark the item changed or raise a
			// notification.
			set
			{
			    Data.RawFileDataSource = value;
			}
		}

		public string FileId
		{
			get { return Data.FileId; }
			set
			{
                // Comparison is ordinal and case-sensitive. Only a real change marks the item
                // changed and raises the FileId notification.
                if (!string.Equals(value, Data.FileId))
				{
					SetChanged();
					Data.FileId = value;
					OnPropertyChanged("FileId");
				}
			}
		}

		public byte[] RawFileHash
		{
            get { return Data.RawFileHash; }
			set { Data.RawFileHash = value; }
		}

        public bool SkipIntegrityCheck
        {
            // Kept in a field outside Data, so it is not carried along when Data is cloned.
            get { return m_SkipIntegrityCheck; }
            set { m_SkipIntegrityCheck = value; }
	    }

        private bool m_SkipIntegrityCheck;

	    #region ISerializableBinaryData Members

		public void ReadBinaryDataFrom(BinaryReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			// The reader's underlying stream is consumed from its current position and left open
			// for the caller.
			var stream = reader.BaseStream;
			UploadCustomRawFile(stream);
		}

		public void WriteBinaryDataTo(BinaryWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			// The downloaded stream is disposed after copying. The bytes go straight to the
			// writer's underlying stream inside a raw-file operation scope.
			using (new RawFileOperationScope())
			{
                using (var stream = DownloadCustomRawFile())
                    stream.CopyTo(writer.BaseStream);
			}
		}

		#endregion
	}
}
