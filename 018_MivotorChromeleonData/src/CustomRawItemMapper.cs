using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Server;
using log4net;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// A CacheItemDataMapper for CustomRawItems. This class is also responsible for
  /// reading/writing the underlying raw data file.
  /// </summary>
  internal class CustomRawItemMapper : CacheItemMapper
  {
    #region Constructor
    // ================================================================================================================

    public CustomRawItemMapper(DbConnectionAdapter connectionAdapter)
      : base(connectionAdapter, typeof(ICustomRawItem))
    {
    }

    #endregion


    #region Overrides
    // ================================================================================================================

    private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName());

    protected override FileIdentification.FileType RawFileType
    {
      // A plain raw file, as the replication gives custom raw items; the extended type below
      // tells its kind.
      get { return FileIdentification.FileType.RawFile; }
    }

    protected override FileIdentification.FileTypeEx RawFileTypeEx
    {
      get { return FileIdentification.FileTypeEx.CustomRawItem; }
    }

    protected override DataColumn FileIdColumn
    {
      get { return DatabaseSchema.CustomRawItemFileIdColumn; }
    }

    protected override IEnumerable<DataColumn> DataColumns
    {
      get
      {
        // The hash column is appended only when the schema supports raw file hashing, so
        // SetItemData must read it under the same condition or the lookup would miss.
        List<DataColumn> columns = base.DataColumns.ToList();
        columns.Add(DatabaseSchema.CustomRawItemFileIdColumn);
        if (SchemaSupportsRawFileHashing)
        {
          columns.Add(DatabaseSchema.CustomRawItemFileHashColumn);
        }
        return columns;
      }
    }

    protected override void SetItemData(object data, IDictionary<DataColumn, object> resultRow)
    {
      base.SetItemData(data, resultRow);

      // The mapper only ever receives CustomRawItemData here; any other type would fail on the
      // next line with a null reference.
      CustomRawItemData customRawItemData = data as CustomRawItemData;

      customRawItemData.FileId = resultRow[DatabaseSchema.CustomRawItemFileIdColumn] as string;
      // Must mirror the condition in DataColumns; the hash column is absent from the row
      // otherwise.
      if (SchemaSupportsRawFileHashing)
      {
        customRawItemData.RawFileHash = resultRow[DatabaseSchema.CustomRawItemFileHashColumn] as byte[];
      }
    }

    /// <summary>
    /// Writes the CustomRawItem's data into the file with the given file ID.
    /// Note that the data is written to the item using a raw file data
    /// transfer.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="fileId"></param>
    /// <returns>Returns the file range to which the data was written.</returns>
    public override RawDataRange InsertFileData(IRawDataItem item, string fileId)
    {
      CustomRawItem customRawItem = item as CustomRawItem;
      // The file ID is set before the write because SaveStreamToFile rejects an empty FileId when
      // not using a temp file.
      customRawItem.FileId = fileId;
      var range = InsertFileDataImpl(
        fileClient: ConnectionAdapter.RawFileServerClient,
        dataVaultName: ConnectionAdapter.DataSourceInfo.Name,
        item: item,
        useTempFile: false,
        redirected: false,
        seqId: Guid.Empty,
        txnId: Guid.Empty);

      return range;
    }

    /// <summary>
    /// Writes the CustomRawItem's data into a temporary file when
    /// transferring. Note that the data is written to the item using a raw file data
    /// transfer.
    /// </summary>
    /// <param name="item"></param>
    /// <returns>Returns the file range to which the data was written.</returns>
    protected override RawDataRange InsertTempFileData(IRawFileClient fileClient, string dataVaultName, bool redirected, IRawDataItem item, Guid seqId, Guid txnId)
    {
      var range = InsertFileDataImpl(
        fileClient: fileClient,
        dataVaultName: dataVaultName,
        item: item,
        useTempFile: true,
        redirected: redirected,
        seqId: seqId,
        txnId: txnId);

      return range;
    }

    /// <summary>
    /// Writes the CustomRawItem's data into the file of the item.
    /// Note that the data is written to the item using a raw file data
    /// transfer.
    /// </summary>
    private RawDataRange InsertFileDataImpl(
      IRawFileClient fileClient,
      string dataVaultName,
      IRawDataItem item,
      bool useTempFile,
      bool redirected,
      Guid seqId,
      Guid txnId)
    {
      var customRawItem = item as CustomRawItem;
      var customRawItemData = customRawItem.Data;

      // Without a temp file nothing is uploaded, and the range comes from positions left by
      // earlier writes, or Unspecified while they are still -1.
      if (customRawItemData.TempFileInfo != null)
      {
        // Sharing read, write and delete lets other handles keep using the temp file while it is
        // uploaded.
        using (var stream = customRawItemData.TempFileInfo.Open(
          FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete))
        {
          SaveStreamToFile(
            fileClient: fileClient,
            dataVaultName: dataVaultName,
            item: customRawItem,
            uploadState: new UploadState(stream),
            useTempFile: useTempFile,
            seqId: seqId,
            txnId: txnId);
        }

        try
        {
          // On a redirected transfer the temp file is kept, presumably still needed by the
          // redirect target, so only direct transfers delete it.
          if (!redirected)
          {
            customRawItemData.TempFileInfo.Delete();
          }
        }
        // do not throw when deleting the temp file failed
        catch (Exception ex)
        {
          s_Log.Warn("could not delete temp file " + customRawItemData.TempFileInfo.FullName, ex);
        }
        finally
        {
          // Cleared even when deletion failed, so the same temp file is never uploaded twice for
          // this item.
          customRawItemData.TempFileInfo = null;
        }
      }

      // -1 is the initial value from CustomRawItemData and means nothing was written in this
      // session.
      if (customRawItemData.FirstWrittenFilePosition != -1)
      {
        // Length is Last minus First; after SaveStreamToFile First is 0, so a 5000-byte source
        // gives a range of (0, 5000).
        return new RawDataRange(
          customRawItemData.FirstWrittenFilePosition,
          customRawItemData.LastWrittenFilePosition - customRawItemData.FirstWrittenFilePosition);
      }
      else
      {
        return RawDataRange.Unspecified;
      }
    }

    public override void WriteRawDataHashToHashStream(IRawDataItem item, IHashWriter writer)
    {
      if (item == null)
        throw new ArgumentNullException("item");
      if (writer == null)
        throw new ArgumentNullException("writer");

      CustomRawItem customRawItem = item as CustomRawItem;
      CustomRawItemData customRawItemData = customRawItem.Data;

      string fileId = customRawItemData.FileId;
      // An item loaded from the database may not carry its file ID yet, so it is looked up once
      // and cached on the data.
      if (string.IsNullOrEmpty(fileId))
      {
        // File ID should be set if the item object corresponds to an item in
        // the database.
        fileId = GetRawFileId(item);
        customRawItemData.FileId = fileId;
      }
      if (string.IsNullOrEmpty(fileId))
      {
        // Without a file ID there is no raw file to hash.
        throw new NotSupportedException();
      }

      AssertServerIs7_2(item);

      byte[] hash;
      ItemHashMethod neededVersion;
      GetRawDataHashFromFile(
        fileId: fileId,
        method: writer.Method,
        algorithm: writer.Algorithm,
        options: writer.Options,
        serverVersion: writer.SubmitServerVersion,
        isVerifying: writer.IsVerifying,
        hash: out hash,
        neededVersion: out neededVersion);

      writer.WriteBytes(hash);
      // When verifying, the hash must be taken as stored; only when creating a hash is the writer
      // told the minimum method the file requires.
      if (!writer.IsVerifying)
      {
        // Let the writer know that it is insufficiently equipped
        // for the requested hash.
        writer.NeedAtLeast(neededVersion);
      }
    }

    #endregion

    #region Static Methods

    /// <summary>
    /// Helper method used to write the raw data from a IRawDataItem to the server.
    /// </summary>
    /// <param name="fileClient"></param>
    /// <param name="dataVaultName"></param>
    /// <param name="item"></param>
    /// <param name="uploadState"></param>
    /// <param name="useTempFile">true if the data is written to a temporary file instead of the raw file</param>
    /// <param name="seqId">Id of the target sequence. Has meaning only when useTempFile = true.</param>
    /// <param name="txnId">Id of the transaction. Has meaning only when useTempFile = true</param>
    public static void SaveStreamToFile(
        IRawFileClient fileClient,
        string dataVaultName,
        CustomRawItem item,
        UploadState uploadState,
        bool useTempFile,
        Guid seqId,
        Guid txnId)
    {
      AssertServerIs7_2(item);

      // The scope makes a raw file operation context current for all client calls below.
      using(var scope = new RawFileOperationScope())
      {
        var txn = item.FileTransactionId;

        FileIdentification fileId = null;
        if (!useTempFile)
        {
          string filename = item.FileId;
          if (string.IsNullOrEmpty(filename))
          {
            throw new DataAdapterException("CustomRawItem.FileId must not be empty.");
          }

          fileId = new FileIdentification(dataVaultName, filename, item.RawFileHash, FileIdentification.FileTypeEx.CustomRawItem);

          // try to open an existing file
          fileClient.GetFileInfo(fileId, txn, true, item.SkipIntegrityCheck);
        }

        byte[] readBuffer = null;
        var stream = uploadState.Stream;
        var customRawItemData = item.Data;
        customRawItemData.FirstWrittenFilePosition = 0;
        // For a DeflateStream the compressed base stream length is used, since a DeflateStream
        // does not support Length.
        customRawItemData.LastWrittenFilePosition = stream is System.IO.Compression.DeflateStream ?
            (stream as System.IO.Compression.DeflateStream).BaseStream.Length : stream.Length;
        // The loop sends the previously read block before reading the next one, so a partially
        // sent UploadState with a pending block resumes where it stopped.
        do
        {
          if (uploadState.NextUnsentBlock != null)
          {
            if (useTempFile)
            {
              fileClient.AddTempFileData(
                  dataVaultName,
                  seqId,
                  txnId,
                  item.Id,
                  uploadState.WrittenLength,
                  uploadState.NextUnsentBlock);
            }
            else
            {
              fileClient.AddFileData(fileId, uploadState.NextUnsentBlock, ref txn);
              // AddFileData may hand back a new transaction ID; it is stored on the item so later
              // calls join the same transaction.
              item.FileTransactionId = txn;
            }
            uploadState.WrittenLength += uploadState.NextUnsentBlock.LongLength;
            uploadState.NextUnsentBlock = null;
          }

          if (readBuffer == null)
          {
            // The buffer is sized to the server's maximum chunk, so each sent block is at most one
            // chunk.
            readBuffer = new byte[fileClient.MaxDataChunkSize];
          }

          int readLength = stream.Read(readBuffer, 0, readBuffer.Length);
          if (readLength > 0)
          {
            // adjust the array size for the last part to be sent
            if (readLength < readBuffer.Length)
            {
              // The last block is trimmed so the server receives exactly readLength bytes, e.g.
              // 300 bytes rather than a full chunk.
              var lastBuffer = new byte[readLength];
              Array.Copy(readBuffer, lastBuffer, readLength);
              uploadState.NextUnsentBlock = lastBuffer;
            }
            else
            {
              // The buffer is handed over as the pending block and is overwritten only after it
              // has been sent at the top of the next pass.
              uploadState.NextUnsentBlock = readBuffer;
            }
          }
          else
          {
            // End of stream: no pending block ends the loop.
            uploadState.NextUnsentBlock = null;
            readBuffer = null;
          }

        } while (uploadState.NextUnsentBlock != null);

        // A temp-file upload has no final raw file yet, so only direct writes refresh the stored
        // hash.
        if (!useTempFile)
          customRawItemData.RawFileHash = fileClient.GetRawFileHash(fileId);
      }
    }

    /// <summary>
    /// Gets the stream for a given custom raw item
    /// </summary>
    /// <param name="item"></param>
    /// <param name="connectionAdapter"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException">No raw file operation context is open.</exception>
    /// <exception cref="DataAdapterException">Something is wrong with the item.</exception>
    /// <exception cref="DataCompatibilityException">The Chromeleon server is too old to support that operation.</exception>
    public static Stream GetStreamFromFile(CustomRawItem item, DbConnectionAdapter connectionAdapter)
    {
      // The returned DownloadState reads from the server lazily, so it needs a context opened by
      // the caller rather than a local scope.
      if (RawFileOperationContext.Current == null)
      {
        throw new InvalidOperationException("cannot provide stream without open connection");
      }

      AssertServerIs7_2(item);

      IRawFileClient fileClient = connectionAdapter.RawFileServerClient;
      string dataSourceName = connectionAdapter.DataSourceInfo.Name;

      if (string.IsNullOrEmpty(item.FileId))
      {
        // The file ID may not be loaded yet; the reload bypasses the buffer to fetch it from the
        // database.
        item.Reload(ItemReloadOptions.IgnoreBuffer);
      }

      if (string.IsNullOrEmpty(item.FileId))
      {
        throw new DataAdapterException("CustomRawItem.FileId must not be empty.");
      }

      var fileId = new FileIdentification(dataSourceName, item.FileId, item.RawFileHash, FileIdentification.FileTypeEx.CustomRawItem);
      var txn = item.FileTransactionId;

      IFileInformation fileInfo = fileClient.GetFileInfo(fileId, txn, true, item.SkipIntegrityCheck);
      long size = fileInfo.Size;

      // Only the size is read now; the content is fetched through the returned stream.
      return new DownloadState(size, fileId, fileClient, txn);
    }

    /// <summary>
    /// Checks whether file exists
    /// </summary>
    /// <param name="item"></param>
    /// <param name="fileId"></param>
    /// <param name="rawFileAdapter"></param>
    /// <returns></returns>
    public static bool CheckFileExists(CustomRawItem item, string fileId, DbConnectionAdapter rawFileAdapter)
    {
      AssertServerIs7_2(item);

      using (new RawFileOperationScope())
      {
        var fileClient = rawFileAdapter.RawFileServerClient;
        var dataVaultName = rawFileAdapter.DataSourceInfo.Name;
        var fileIdObj = new FileIdentification(dataVaultName, fileId, item.RawFileHash, FileIdentification.FileTypeEx.CustomRawItem);

        return fileClient.FileExists(fileIdObj, true);
      }
    }

    /// <summary>
    /// Deletes intermediate raw file from data vault
    /// </summary>
    /// <param name="customRawItem"></param>
    /// <param name="fileId"></param>
    /// <param name="rawFileAdapter"></param>
    public static void DeleteIntermediateRawFile(CustomRawItem customRawItem, string fileId, DbConnectionAdapter rawFileAdapter)
    {
      // An empty file ID means no intermediate file exists, so nothing is deleted.
      if (!string.IsNullOrEmpty(fileId))
      {
        var txn = customRawItem.FileTransactionId;

        using (new RawFileOperationScope())
        {
          IRawFileClient fileClient = rawFileAdapter.RawFileServerClient;
          if (fileClient == null)
          {
            throw new InvalidOperationException("This data vault does not use raw data files.");
          }

          string datasourceName = rawFileAdapter.DataSourceInfo.Name;

          var fileId2 = new FileIdentification(datasourceName, fileId, customRawItem.RawFileHash, FileIdentification.FileTypeEx.CustomRawItem);

          // The transaction ID is passed by ref but the updated value is not stored back on the
          // item.
          fileClient.DeleteFile(fileId2, ref txn, customRawItem.CopiedId);
        }
      }
    }
    // ----------------------------------------------------------------------------------------------------------------

    private void GetRawDataHashFromFile(
      string fileId,
      ItemHashMethod method,
      ItemHashAlgorithm algorithm,
      ItemHashOptions options,
      Version serverVersion,
      bool isVerifying,
      out byte[] hash,
      out ItemHashMethod neededVersion)
    {
      using (new RawFileOperationScope())
      {
        IRawFileClient fileClient = ConnectionAdapter.RawFileServerClient;
        string datasourceName = ConnectionAdapter.DataSourceInfo.Name;

        // No hash is supplied with the identification, since here the hash is being computed
        // rather than checked.
        var fileId2 = new FileIdentification(datasourceName, fileId, null, this.RawFileTypeEx);

        fileClient.GetDataHash(
          fileId2,
          algorithm,
          method,
          options,
          serverVersion,
          isVerifying,
          RawFileContentType.Default,
          out hash,
          out neededVersion);
      }
    }

    private static void AssertServerIs7_2(IDataItem item)
    {
      Version serverVersion = GetServerVersion(item);
      // Every raw file operation for this item type calls this first and throws
      // DataCompatibilityException on older servers.
      if (serverVersion < SchemaVersions.AssemblyVersionWithMSCommands)
      {
        // Chromeleon 7.2 is the first version to which we backported CustomRawItem.
        throw new DataCompatibilityException(
            string.Format(
                CultureInfo.CurrentCulture,
                ErrorMessages.OldDataVaultServer,
                SchemaVersions.AssemblyVersionWithMSCommands,
                serverVersion));
      }
    }
    #endregion
  }
}
