using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.SharedStreams;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Utilities;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using Mivotor.Chromeleon.RawData;
using Mivotor.InstrumentServerInterfaces;
using log4net;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server.OpenFiles
{
  /// <summary>
  /// Keeps an open audit trail whose main file is in one format, compressed or uncompressed, and
  /// serves both formats. Data written in the other format waits in a ".txn" transaction file until
  /// PrepareCommit converts it into the main file. Reads in the other format come from a temp file
  /// that holds a converted copy of the main file.
  /// </summary>
  internal class AuditTrailFile : FileEntity
  {
    private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName());

    /// <summary>
    /// Holds appended data in the format opposite to the main file's until PrepareCommit moves it.
    /// Rollback empties it.
    /// </summary>
    internal readonly CurrentlyOpenFile TransactionFile;
    /// <summary>
    /// Converted copy of the main file in the opposite format, built on first need by
    /// GetOrOpenTempRead. Its LastCommittedLength is the length Rollback cuts it back to.
    /// </summary>
    internal readonly TempReadFile m_TempReadFile = new TempReadFile();

    public AuditTrailFile(InstalledDatasource datasource, FileIdentification fileId, string fullName, FileStream stream)
      : base(datasource, fileId, fullName, stream)
    {
      // Only the two audit trail types are accepted, since every format switch below assumes one
      // of them.
      if(fileId.TypeEx != FileIdentification.FileTypeEx.CompressedAuditTrail &&
        fileId.TypeEx != FileIdentification.FileTypeEx.UncompressedAuditTrail)
        throw new ArgumentException("fileId.TypeEx");

      // Uses FileId as set by the base constructor; the name is the main file's full name with its
      // extension swapped for ".txn".
      TransactionFile = new TransactionFile(ComputeTransactionFileName(FileId));
    }

    /// <summary>
    /// Builds the temp read file once per open by converting the main file into the other format,
    /// then hands back the open stream on later calls.
    /// </summary>
    FileStream GetOrOpenTempRead()
    {
      if(!m_TempReadFile.IsOpen)
      {
        var mainFile = MainFile.GetOrOpen();

        var readFile = m_TempReadFile.GetOrOpen();
        // Conversion must start at byte 0 whatever position earlier writes left on the shared main
        // stream.
        mainFile.Seek(0, SeekOrigin.Begin);
        Stream source = mainFile;
        // After the first append this session, only the first m_CommittedLength bytes are
        // converted, so data appended directly to the main file stays out of the copy.
        if(Appended && m_CommittedLength.HasValue)
          source = new SubStream(mainFile, m_CommittedLength.Value);

        try
        {
          switch(FileId.TypeEx)
          {
            case FileIdentification.FileTypeEx.UncompressedAuditTrail:
              AuditTrailCompression.Compress(source, readFile);
              break;
            case FileIdentification.FileTypeEx.CompressedAuditTrail:
              AuditTrailCompression.Uncompress(source, readFile);
              break;
          }
        }
        catch
        {
          // A conversion that throws closes the partly filled file, so the next read converts anew.
          m_TempReadFile.Close();
          throw;
        }
        // Records the converted length so Rollback can drop anything later appended to the temp
        // file.
        m_TempReadFile.LastCommittedLength = m_TempReadFile.Length;
      }
      return m_TempReadFile.GetOrOpen();
    }

    internal override void Close()
    {
      // Closing all three files under the lock keeps a concurrent read from reopening one
      // half-way.
      lock(SyncObject)
      {
        base.Close();
        m_TempReadFile.Close();
        TransactionFile.Close();
      }
    }

    /// <summary>
    /// Moves pending transaction data into the main file, converting it to the main file's format,
    /// and into the temp read file if that is open. It then empties and closes the transaction file
    /// and flushes the main file.
    /// </summary>
    public override void PrepareCommit()
    {
      if(TransactionFile.IsOpen && TransactionFile.Length > 0)
      {
        var transactionCompressed = FileId.TypeEx == FileIdentification.FileTypeEx.CompressedAuditTrail;

        //append transaction data to main file
        Copy(TransactionFile.GetOrOpen(), !transactionCompressed, MainFile.GetOrOpen(), transactionCompressed);

        //append transaction data to temp read file
        if(m_TempReadFile.IsOpen)
        {
          // The temp file shares the transaction file's format, so both flags match here and Copy
          // does a plain byte copy.
          Copy(TransactionFile.GetOrOpen(), !transactionCompressed, m_TempReadFile.GetOrOpen(), !transactionCompressed);
        }

        //reset transaction file
        TransactionFile.GetOrOpen().SetLength(0);
      }
      // Closed even when nothing was pending, so the next transaction reopens it fresh.
      TransactionFile.Close();

      //flush data
      MainFile.Flush();

      //close/clean up files on last I/O command before delete file
      if(Deleted)
      {
        // A deleted file gets no further I/O after this commit, so its handles are released here.
        MainFile.Close();
        m_TempReadFile.Close();
      }
    }

    /// <summary>
    /// Collects the start offset of every block by walking the block headers. It then hashes, with
    /// MD5 only, the prefix ending where each block begins, trying the last block first. Example:
    /// blocks at 0, 100 and 250 test prefixes of 250, 100 and 0 bytes. A match means the stored
    /// hash covers the file with its last one, two or three blocks dropped. Any exception gives
    /// false.
    /// </summary>
    private bool ValidateFileIntegrityFromPreviousCommits(byte[] storedHash)
    {
      try
      {
        var mainFile = MainFile.GetOrOpen();
        var currentPosition = 0L;
        var filePositions = new List<long>();
        while(currentPosition < mainFile.Length)
        {
          filePositions.Add(currentPosition);
          mainFile.Seek(currentPosition, SeekOrigin.Begin);
          int blockLength;
          int compressedLength;
          int uncompressedLength;
          AuditTrailCompressionMethod compressionMethod;
          AuditTrailCompression.ReadHeader(mainFile, out blockLength, out compressedLength, out uncompressedLength, out compressionMethod);
          // ReadHeader leaves the position after the header, so the next block starts there plus
          // blockLength.
          currentPosition = mainFile.Position + blockLength;
        }
        var index = 0;
        filePositions.Reverse();
        foreach(var filePosition in filePositions)
        {
          // Counts how many trailing blocks were dropped, for the debug message.
          index++;
          mainFile.Seek(0L, SeekOrigin.Begin);
          var subFile = new SubStream(mainFile, filePosition);
          var hashCode = MD5.Create().ComputeHash(subFile);
          if(storedHash.SequenceEqual(hashCode))
          {
            s_Log.DebugFormat("DEBUG Warning: Hash match found after truncating {0} message blocks.", index);
            return true;
          }
        }
        return false;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Deserialises every message, inflating the data first when compressed, and hashes the
    /// messages with a fixed method, fixed options and version 7.2.5.0. Only
    /// InvalidRawDataException is turned into false; any other exception propagates.
    /// </summary>
    private bool ValidateFileIntegrityFromDeserialisedMessages(byte[] storedHash)
    {
      try
      {

        var messages = new List<AuditTrailMessage>();
        var mainFile = MainFile.GetOrOpen();
        if(FileId.TypeEx == FileIdentification.FileTypeEx.CompressedAuditTrail)
        {
          mainFile.Seek(0, SeekOrigin.Begin);
          var source = new InflaterAudittrailStream(mainFile);
          AuditTrailCompression.Deserialize(source, messages);
        }
        else
        {
          mainFile.Seek(0, SeekOrigin.Begin);
          AuditTrailCompression.Deserialize(mainFile, messages);
        }

        // A 16-byte stored hash means MD5; any other length, such as 32 bytes, selects SHA256.
        var itemHashAlgorithm = storedHash.Length == 16 ? ItemHashAlgorithm.MD5 : ItemHashAlgorithm.SHA256;

        var hashContext = new HashOperationContext(ItemHashMethod.SqliteBase64, itemHashAlgorithm, ItemHashOptions.ForRawFileHash, null, null, false);
        var writer = new HashWriter(hashContext);

        foreach(var message in messages)
        {
          message.AddToHash(writer, new Version(7, 2, 5, 0));
        }
        var hash = writer.Complete();
        return storedHash.SequenceEqual(hash);
      }
      catch(InvalidRawDataException)
      {
        return false;
      }
    }
    internal override bool VerifyFileIntegrity(byte[] storedHash, bool logWarning = true)
    {
      // The base check runs with warnings off, so this method logs at most one warning, and only
      // when logWarning is set.
      var result = base.VerifyFileIntegrity(storedHash, false);
      if(!result)
      {
        // Each fallback runs only if every earlier check failed, from the cheapest check to the
        // costliest.
        result = ValidateFileIntegrityFromPreviousCommits(storedHash);
      }

      if(!result)
      {
        result = ValidateFileIntegrityFromDeserialisedMessages(storedHash);
      }

      if(!result && s_Log.IsWarnEnabled)
      {
        if(logWarning)
          s_Log.WarnFormat(Resources.RawFileFailedIntegrityCheck, FileId);
      }

      return result;
    }

    /// <summary>
    /// Empties pending transaction data. A file created in this transaction has its temp copy
    /// closed, so the next read rebuilds it; otherwise the temp copy is cut back to the length it
    /// had when it was built.
    /// </summary>
    public override void Rollback()
    {
      if(TransactionFile.IsOpen)
        TransactionFile.SetLength(0);
      if(Created)
        m_TempReadFile.Close();
      else if(m_TempReadFile.IsOpen)
        m_TempReadFile.SetLength(m_TempReadFile.LastCommittedLength);
      base.Rollback();
    }

    public override long GetSize(FileIdentification.FileTypeEx fileTypeEx, Guid transactionId, out int itemCount)
    {
      lock(SyncObject)
      {
        // itemCount is -1 on every path unless a base call sets it.
        itemCount = -1;
        if(fileTypeEx == FileIdentification.FileTypeEx.Irrelevant)
          return 0;
        else if(fileTypeEx == FileIdentification.FileTypeEx.AudittrailLegacy)
          fileTypeEx = FileIdentification.FileTypeEx.UncompressedAuditTrail;

        if(fileTypeEx == FileId.TypeEx)
          return base.GetSize(fileTypeEx, transactionId, out itemCount);

        var context = ServerOperationContext.Current;
        var forceDirty = context.ForceDirty;
        if(FileId.TypeEx == FileIdentification.FileTypeEx.UncompressedAuditTrail && !forceDirty)
        {
          // For an uncompressed main file, when nothing is pending for the caller's transaction,
          // the base class answers and no temp copy is built.
          if(Transaction == null || transactionId != Transaction.Id || !TransactionFile.IsOpen || TransactionFile.Length == 0)
            return base.GetSize(fileTypeEx, transactionId, out itemCount);
        }

        long size = GetOrOpenTempRead().Length;
        // Pending data counts only for the owning transaction or when ForceDirty is set. Example:
        // a temp copy of 1000 bytes plus 200 pending bytes gives 1200.
        if(forceDirty || Transaction != null && transactionId == Transaction.Id)
        {
          if(TransactionFile.IsOpen)
            size += TransactionFile.Length;
        }
        return size;
      }
    }

    /// <summary>
    /// Uses the same routing as GetSize, so a reported size and the bytes returned agree.
    /// </summary>
    public override byte[] GetFileData(FileIdentification.FileTypeEx fileTypeEx, long startPosition, long maxNumberOfBytes, Guid transactionId)
    {
      lock(SyncObject)
      {
        if(fileTypeEx == FileIdentification.FileTypeEx.AudittrailLegacy)
          fileTypeEx = FileIdentification.FileTypeEx.UncompressedAuditTrail;

        if(fileTypeEx == FileId.TypeEx)
          return base.GetFileData(fileTypeEx, startPosition, maxNumberOfBytes, transactionId);

        var context = ServerOperationContext.Current;
        var forceDirty = context.ForceDirty;
        if(FileId.TypeEx == FileIdentification.FileTypeEx.UncompressedAuditTrail && !forceDirty)
        {
          if(Transaction == null || transactionId != Transaction.Id || !TransactionFile.IsOpen || TransactionFile.Length == 0)
            return base.GetFileData(fileTypeEx, startPosition, maxNumberOfBytes, transactionId);
        }

        if(forceDirty || Transaction != null && transactionId == Transaction.Id)
        {
          if(TransactionFile.IsOpen)
            return GetFileDataCore(new ConcatStream(GetOrOpenTempRead(), TransactionFile.GetOrOpen()), startPosition, maxNumberOfBytes);
        }
        return GetFileDataCore(GetOrOpenTempRead(), startPosition, maxNumberOfBytes);
      }
    }

    public override void AddRawData(FileIdentification.FileTypeEx fileTypeEx, Stream dataStream)
    {
      lock(SyncObject)
      {
        if(fileTypeEx == FileIdentification.FileTypeEx.AudittrailLegacy)
          fileTypeEx = FileIdentification.FileTypeEx.UncompressedAuditTrail;

        // Any append makes the stored raw-file hash stale.
        RawFileHashNeedsUpdate = true;
        if(!Appended)
        {
          // The first append this session records the committed length, which the format checks
          // below and GetOrOpenTempRead rely on.
          m_CommittedLength = MainFile.Length;
          Appended = true;

          TruncateCompressedMainFileThatEndsWithZeroBlock();
        }

        if(fileTypeEx == FileId.TypeEx)
        {
          // Data in the main format goes straight into the main file, which is refused while
          // pending data in the other format exists. This keeps one transaction from mixing both
          // formats.
          if(TransactionFile.IsOpen)
          {
            s_Log.ErrorFormat("auditrail {0} was written to main file ({1}) while transaction file is open", FileId, fileTypeEx);
            throw new InvalidOperationException(Resources.ERR_INVALID_AUDITTRAIL);
          }

          FileStream file = MainFile.GetOrOpen();
          file.Seek(0, SeekOrigin.End);
          dataStream.CopyTo(file);
        }
        else
        {
          // Data in the other format is refused once the main file has grown past the committed
          // length.
          if(!m_CommittedLength.HasValue || MainFile.Length != m_CommittedLength.Value)
          {
            s_Log.WarnFormat("auditrail {0} was written to transaction file ({1}) while main file has uncomitted content {2},{3}", FileId, fileTypeEx, m_CommittedLength.HasValue ? m_CommittedLength.Value.ToString() : "none", MainFile.Length);
            throw new InvalidOperationException(Resources.ERR_INVALID_AUDITTRAIL);
          }

          var file = TransactionFile.GetOrOpen();
          file.Seek(0, SeekOrigin.End);
          dataStream.CopyTo(file);
        }
      }
    }

    /// <summary>
    /// Appends all of source to the end of target, compressing or uncompressing when the two
    /// formats differ.
    /// </summary>
    private static void Copy(FileStream source, bool sourceCompressed, FileStream target, bool targetCompressed)
    {
      source.Seek(0, SeekOrigin.Begin);
      target.Seek(0, SeekOrigin.End);

      if(sourceCompressed == targetCompressed)
        source.CopyTo(target);
      else if(sourceCompressed)
        AuditTrailCompression.Uncompress(source, target);
      else
        AuditTrailCompression.Compress(source, target);
    }

    private string ComputeTransactionFileName(FileIdentification fileId)
    {
      var mainFileName = Datasource.LocationManager.GetFullFileName(fileId);
      // Everything after the last dot is replaced, so "name.ext" gives "name.txn".
      var dotIndex = mainFileName.LastIndexOf('.');
      var transactionFileName = mainFileName.Substring(0, dotIndex) + ".txn";
      return transactionFileName;
    }

    public override void ComputeHash(ItemHashAlgorithm hashAlgorithm, ItemHashOptions hashOptions, ItemHashMethod hashMethod,
      Version storedServerVersion, bool isVerifying, out byte[] hash, out ItemHashMethod neededVersion)
    {
      lock(SyncObject)
      {
        // Hashing during a transaction is refused because uncommitted data could be in flux.
        if(Transaction != null)
          throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.ERR_FILE_IN_TRANSACTION_HASHING, FileId));

        var messages = new List<AuditTrailMessage>();
        var mainFile = MainFile.GetOrOpen();
        if(FileId.TypeEx == FileIdentification.FileTypeEx.CompressedAuditTrail)
        {
          mainFile.Seek(0, SeekOrigin.Begin);
          AuditTrailCompression.UncompressAndDeserialize(mainFile, messages);
        }
        else
        {
          mainFile.Seek(0, SeekOrigin.Begin);
          AuditTrailCompression.Deserialize(mainFile, messages);
        }
        var hashContext = new HashOperationContext(hashMethod, hashAlgorithm,
          hashOptions, null, storedServerVersion, isVerifying);
        var writer = new HashWriter(hashContext);

        // Messages are hashed by the calling client's version, so clients on different versions
        // can get different hashes.
        var clientVersion = ServerOperationContext.Current.SessionData.ClientVersion;

        foreach(var message in messages)
        {
          message.AddToHash(writer, clientVersion);
        }
        hash = writer.Complete();
        // Reports the method the context holds after hashing, which may differ from the hashMethod
        // that was requested.
        neededVersion = hashContext.Method;
      }
    }

    /// <summary>
    /// For a compressed file that ends in 20 zero bytes, walks every block header in memory. If the
    /// walk raises ModifiedStorageData at an offset inside the file, the file is truncated there.
    /// If the walk finishes without an error, nothing changes. Other data or I/O errors are only
    /// logged.
    /// </summary>
    private void TruncateCompressedMainFileThatEndsWithZeroBlock()
    {
      if(FileId.TypeEx != FileIdentification.FileTypeEx.CompressedAuditTrail)
        return;

      var mainFile = MainFile.GetOrOpen();
      if(mainFile.Length >= 20)
      {
        try
        {
          var isLastBlockEmpty = true;
          var lastBytes = new byte[20];
          mainFile.Seek(-lastBytes.Length, SeekOrigin.End);
          mainFile.Read(lastBytes, 0, lastBytes.Length);

          // Stops at the first non-zero byte.
          for(var index = 0; isLastBlockEmpty && index < lastBytes.Length; index++)
            isLastBlockEmpty = lastBytes[index] == 0;

          if(isLastBlockEmpty)
          {
            var currentIndex = 0;
            var allBytes = new byte[mainFile.Length];
            mainFile.Seek(0, SeekOrigin.Begin);
            mainFile.Read(allBytes, 0, allBytes.Length);
            do
            {
              int compressedLength;
              int uncompressedLength;
              int blockLength;
              AuditTrailCompressionMethod compressionMethod;
              AuditTrailCompression.ReadHeader(allBytes, ref currentIndex, out blockLength, out compressedLength, out uncompressedLength, out compressionMethod);
              currentIndex += blockLength;
            } while(currentIndex < allBytes.Length);
          }
        }
        catch(InvalidRawDataException ex)
        {
          s_Log.Warn(ex.Message, ex);
          if(ex.Detail == InvalidRawDataDetail.ModifiedStorageData)
          {
            var truncatePosition = ex.InvalidDataStartPosition;
            var mainFileLength = mainFile.Length;
            if(0 <= truncatePosition && truncatePosition < mainFileLength)
            {
              // The committed length moves with the cut, so the check in AddRawData compares
              // against the shortened file.
              m_CommittedLength = truncatePosition;
              mainFile.Seek(truncatePosition, SeekOrigin.Begin);
              mainFile.SetLength(truncatePosition);
              s_Log.WarnFormat("Truncated invalid audit trail raw file at {0} that ended with a block of zero bytes (with a length {1}).", truncatePosition, mainFileLength - truncatePosition);
            }
          }
        }
        catch(InvalidDataException e)
        {
          s_Log.Warn(e.Message, e);
        }
        catch(IOException e)
        {
          s_Log.Warn(e.Message, e);
        }
      }
    }
  }
}
