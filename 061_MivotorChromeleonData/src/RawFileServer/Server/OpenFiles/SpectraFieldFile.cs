/*
 * Stores spectra in two files: a data file where each spectrum's bytes follow a four-byte marker,
 * and an index file of fixed 24-byte entries holding marker, retention time, data position and
 * data length. AppendSpectraToFile writes both files at their ends under SyncObject. The read
 * methods find spectra by dividing the index length by the entry size and seeking to entry
 * offsets. Within a transaction, the first append records both files' lengths; reads from other
 * transactions are clipped to them and Rollback truncates the index back to them. Byte-level read
 * and write overrides throw, and hashing covers index then data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.SharedStreams;
using Mivotor.Chromeleon.Data.Common.Utilities;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server.OpenFiles
{
  /// <summary>Manages one 'Spectra' RawFile together with its index file</summary>
  internal class SpectraFieldFile : FileEntity
  {
    /// <summary>
    /// Each data record and each index entry begins with this value, written by WriteSpectraId;
    /// ReadSpectraIndex rejects entries whose first four bytes differ.
    /// </summary>
    internal const int SPECTRA_MARKER = 0x637053;
    /// <summary>
    /// 4 + 8 + 8 + 4 = 24 bytes. Spectrum n's entry starts at n * 24, and the spectrum count is
    /// index length / 24, so a 72-byte index holds spectra 0 to 2.
    /// </summary>
    private const int SPECTRA_INDEX_ENTRY_LENGTH = sizeof(int) + sizeof(double) + sizeof(long) + sizeof(int);

    //  Spectra Field:
    //      before each spectrum data
    //          UINT32 Marker (0x00637053/0x53 0x70 0x63 0x00)
    //      followed by the spectrum data
    //  Spectra Index File
    //      for each individual spectrum:
    //          UINT32 Marker (0x00637053/0x53 0x70 0x63 0x00)
    //          FLOAT64 wavelength/retention time
    //          INT64 startPosition in data file
    //          UINT32 number of bytes of the spectrum data 
    internal const string INDEX_EXT = ".idx";

    /// <summary>
    /// Lazily filled cache of the marker's four bytes, shared by all instances.
    /// </summary>
    private static byte[] m_SpectraIdData;

    /// <summary>
    /// The length of the index file to be disregarded due to possible simultaneous read
    /// access by other transactions. Only relevant if <c>m_Appended</c> is true
    /// </summary>
    private long? m_CommittedIndexLength;

    /// <summary>
    /// Companion index file; it is flushed, closed, truncated and deleted alongside the main file
    /// in the transaction steps below.
    /// </summary>
    private readonly CurrentlyOpenFile m_IndexFile;

    /// <summary>
    /// The index file name is derived from the main file name here.
    /// </summary>
    public SpectraFieldFile(InstalledDatasource datasource, FileIdentification file, string fullName)
      : base(datasource, file, fullName, null)
    {
      m_IndexFile = new CurrentlyOpenFile(FullIndexFileName(fullName));
    }

    /// <summary>
    /// Appends INDEX_EXT to the full main file name, so the index sits next to the data file under
    /// the same name plus ".idx".
    /// </summary>
    internal static string FullIndexFileName(string fullNameOfMainFile)
    {
      return string.Format("{0}{1}", fullNameOfMainFile, INDEX_EXT);
    }

    /// <summary>
    /// Used when both files are already open; the index name and stream are taken as given rather
    /// than derived.
    /// </summary>
    public SpectraFieldFile(InstalledDatasource datasource, FileIdentification file, string fullName,
      FileStream stream, string indexfileName, FileStream indexStream)
      : base(datasource, file, fullName, stream)
    {
      m_IndexFile = new CurrentlyOpenFile(indexfileName, indexStream);
    }

    /// <summary>
    /// Flushes the index before the base commit preparation; for a deletion the index handle is
    /// closed as well.
    /// </summary>
    public override void PrepareCommit()
    {
      m_IndexFile.Flush();
      if (Deleted) // delete files
      {
        m_IndexFile.Close();
      }
      base.PrepareCommit();
    }

    internal override void Close()
    {
      lock (SyncObject)
      {
        base.Close();
        m_IndexFile.Close();
      }
    }


    /// <summary>
    /// On deletion with the raw file cache active and a non-empty CopiedId, both files go to the
    /// cache together and are deleted only if MoveToCache returns false; otherwise both are deleted
    /// directly. On creation the cache entry is updated with the index file name. Afterwards the
    /// transaction flags and the committed main length are reset.
    /// </summary>
    public override void FinalizeCommit()
    {
      // remove old things
      if (Deleted)
      {
        if (m_Datasource.RawFileCache.UseRawFileCache && CopiedId != Guid.Empty)
        {
          if (!m_Datasource.RawFileCache.MoveToCache(CopiedId, MainFile.FullName, m_IndexFile.FullName))
          {
            MainFile.Delete();
            m_IndexFile.Delete();
          }
        }
        else
        {
          MainFile.Delete();
          m_IndexFile.Delete();
        }
      }
      // ensure correct index in cache!
      if (Created)
      {
        if (m_Datasource.RawFileCache.UseRawFileCache && CopiedId != Guid.Empty) 
        {
          m_Datasource.RawFileCache.UpdateCacheEntry(CopiedId, m_IndexFile.FullName);
        }
      }
      // reset membership...
      Created = false;
      Appended = false;
      m_CommittedLength = null;
      Deleted = false;
    }

    /// <summary>
    /// For an append to an existing file the index is cut back to the length recorded at the first
    /// append; a newly created file loses its whole index. The main file is left to the base
    /// rollback.
    /// </summary>
    public override void Rollback()
    {
      if (Appended && !Created && m_CommittedIndexLength != null)
      {
        if (m_IndexFile.Length != (m_CommittedIndexLength ?? -1))
        {
          m_IndexFile.SetLength(m_CommittedIndexLength.Value);
        }
      }
      if (Created)
      {
        m_IndexFile.Delete();
      }
      base.Rollback();
    }

    /// <summary>
    /// Spectra are read only through the GetSpectra methods; byte-level access through this
    /// override always throws.
    /// </summary>
    public override byte[] GetFileData(FileIdentification.FileTypeEx requestedFileTypeEx,
      long startPosition, long maxNumberOfBytes, Guid transactionId)
    {
      //this method should NEVER BE CALLED for Spectra Files....
      //type is completely hidden by the SpectraFieldFile and is handled elsewhere
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Likewise, spectra are written only through AppendSpectraToFile.
    /// </summary>
    public override void AddRawData(FileIdentification.FileTypeEx fileTypeEx, Stream dataStream)
    {
      //this method should NEVER BE CALLED for Spectra Files....
      //type is completely hidden by the SpectraFieldFile and is handled elsewhere
      throw new InvalidOperationException();
    }

    /// <summary>
    /// The byte size comes from the base class, but the item count is replaced by the number of
    /// index entries visible to the given transaction.
    /// </summary>
    public override long GetSize(FileIdentification.FileTypeEx requestedFileTypeEx, Guid transactionId,
      out int itemCount)
    {
      lock (SyncObject)
      {
        var rc = base.GetSize(requestedFileTypeEx, transactionId, out itemCount);
        itemCount = GetSpectraCount(transactionId);
        return rc;
      }
    }

    [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times",
      Justification = "MSDN recommends this pattern for MemoryStream.")]
    public override void ComputeHash(Mivotor.Chromeleon.Common.ItemHashAlgorithm hashAlgorithm, 
      Mivotor.Chromeleon.Common.ItemHashOptions hashOptions, 
      Mivotor.Chromeleon.Common.ItemHashMethod hashMethod, 
      Version storedServerVersion, 
      bool isVerifying,
      out byte[] hash,
      out Mivotor.Chromeleon.Common.ItemHashMethod neededVersion)
    {
      lock (SyncObject)
      {
        // Hashing is refused while a transaction holds the file, so the hash is only taken when no
        // transaction is attached.
        if (Transaction != null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                  Resources.ERR_FILE_IN_TRANSACTION_HASHING,
                  FileId));
            }
        // Result is SHA-256 of the whole index followed by SHA-256 of the whole data file, 64
        // bytes; both streams are rewound first because earlier reads or appends leave their
        // positions elsewhere.
        var hashAlg = SHA256.Create();
        var idxStream = m_IndexFile.GetOrOpen();
        idxStream.Seek(0, SeekOrigin.Begin);
        var indexIndexHash = hashAlg.ComputeHash(idxStream);
        var mainStream = MainFile.GetOrOpen();
        mainStream.Seek(0, SeekOrigin.Begin);
        var mainIndexHash = hashAlg.ComputeHash(mainStream);
        hash = indexIndexHash.Concat(mainIndexHash).ToArray();
        neededVersion = ItemHashMethod.Method_7_1_0_774;
      }
    }


    /// <summary> Computes the mandatory RawFile hash in the specified size (32 or 16 bytes)
    /// For an SPF file this is 
    /// Index and Data included with 32 byte:
    /// SHA256(INDEX) + SHA256(DATA)
    /// With 16 byte:
    /// MD5(INDEX) XOR MD5(DATA)
    /// </summary>
    /// <param name="size">16 or 32</param>
    [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", 
      Justification="MSDN recommends this pattern for MemoryStream.")]
    protected override byte[] ComputeRawFileHash(int size)
    {
      // Size 16 selects MD5, any other size SHA-256. With SHA-256 the two 32-byte digests are
      // concatenated, index first; with MD5 the data digest is XORed into the index digest byte by
      // byte, giving 16 bytes.
      HashAlgorithm hashAlg = (size == 16) ? MD5.Create() : SHA256.Create();
      var idxStream = m_IndexFile.GetOrOpen();
      idxStream.Seek(0, SeekOrigin.Begin);
      var indexHash = hashAlg.ComputeHash(idxStream);
      var mainStream = MainFile.GetOrOpen();
      mainStream.Seek(0, SeekOrigin.Begin);
      var mainDataHash = hashAlg.ComputeHash(mainStream);
      if (size != 16)
      {
        return indexHash.Concat(mainDataHash).ToArray();
      }
      for (int i = 0; i < indexHash.Length; i++)
      {
        indexHash[i] ^= mainDataHash[i];
      }
      return indexHash;
    }

    // Spectra Container File format
    //      Spectra Chunk (multiple times)
    //          INT32 Marker (0x00637053)
    //          byte array containing the data of the spectrum
    //      Entry in appropriate SpectraIndex file:
    //          INT32 Marker (0x00637053)
    //          FLOAT64 wavelength
    //          INT64 startPosition in data file
    //          UINT32 number of bytes of the spectrum data 

    public int AppendSpectraToFile(Mivotor.Chromeleon.Data.Common.RawFileService.FileSpectrumData[] spectra)
    {
      // Retention times must not decrease within the batch; equal neighbouring times pass. Only
      // neighbours inside the array are compared, and a violation throws before anything is
      // written.
      if (spectra == null) 
        throw new ArgumentNullException("spectra");
      // check times...
      for (int i = 1; i < spectra.Length; i++)
      {
        if (spectra[i].RetentionTime < spectra[i - 1].RetentionTime)
        {
          string messageFormat = Mivotor.Chromeleon.RawData.Properties.Resources.ErrorSpectrumTimeBeforeLastSpectrumFormat;
          var message = string.Format(CultureInfo.CurrentCulture, messageFormat,
            spectra[i].RetentionTime, spectra[i - 1].RetentionTime);
          throw new ArgumentOutOfRangeException("spectra", message);
        }
      }
      lock (SyncObject)
      {
        // On the first append in a transaction the current lengths of both files are kept as the
        // committed state, which ClipIndexStream and Rollback use later.
        RawFileHashNeedsUpdate = true;
        if (!Appended)
        {
          m_CommittedLength = MainFile.Length;
          m_CommittedIndexLength = m_IndexFile.Length;
          Appended = true;
        }
        var idxLength = m_IndexFile.Length;
        // Number of spectra already indexed, which becomes the index of the first new spectrum;
        // for example a 48-byte index gives 2, so the batch occupies indices 2 onward.
        var firstIndex = (int) (idxLength/SPECTRA_INDEX_ENTRY_LENGTH);
        // we can get the amount of spectra from the FileLength of the indexFile
        // at the moment Marker (4 bytes) + Retentiontime (8 bytes) + DataPos (8 bytes) +
        // DataLength (4 bytes)
        // = 24 bytes per Entry of index

        var idxStream = m_IndexFile.GetOrOpen();
        // Both streams are positioned at their ends so new records follow existing ones.
        idxStream.Seek(0, SeekOrigin.End);
        var mainStream = MainFile.GetOrOpen();
        mainStream.Seek(0, SeekOrigin.End);
        // iterate through spectra.
        int nSpectra = spectra.Length;
        for (int idx = 0; idx < nSpectra; idx++)
        {
          var spectrum = spectra[idx];
          WriteSpectraId(mainStream);
          // The recorded position points past the marker at the first data byte: with an empty
          // data file the marker takes bytes 0 to 3 and the index entry stores position 4.
          var dataPosition = mainStream.Position;
          int dataLength = spectrum.Data.Length;
          mainStream.Write(spectrum.Data, 0, dataLength); //writes data
          // The index entry is written after the data so it carries the final position and length.
          WriteSpectraIndex(idxStream, spectrum.RetentionTime, dataPosition, dataLength);
        }
        mainStream.Flush();
        idxStream.Flush();
        return firstIndex;
      }
    }

    public FileSpectrumData[] GetSpectraByIndexes(int[] indices, Guid transactionId)
    {
      lock (SyncObject)
      {
        var idxStream = ClipIndexStream(transactionId);
        var mainStream = ClipMainStream(transactionId);
        var fileSpectrumDataCollection = new List<FileSpectrumData>();
        var idxLength = idxStream.Length;
        var idxIndex = (int) (idxLength/SPECTRA_INDEX_ENTRY_LENGTH);
        // When the first requested index is already past the end, nothing is read.
        if (indices.First() >= idxIndex)
        {
          return fileSpectrumDataCollection.ToArray();
        }
        // Indices are served in the given order; the loop stops at the first index at or past the
        // end, so valid indices after it are not returned and the result can be shorter than the
        // request.
        foreach (int nextIndex in indices)
        {
          if (nextIndex >= idxIndex)
          {
            break;
          }
          // Each entry is located directly by its offset, so indices may come in any order or
          // repeat.
          idxStream.Seek(SPECTRA_INDEX_ENTRY_LENGTH*nextIndex, SeekOrigin.Begin);
          double rettime;
          long position;
          int dataSize;
          ReadSpectraIndex(idxStream, out rettime, out position, out dataSize);
          var data = new byte[dataSize];
          mainStream.Seek(position, SeekOrigin.Begin);
          mainStream.Read(data, 0, dataSize);
          var nextSpec = new FileSpectrumData(rettime, data);
          fileSpectrumDataCollection.Add(nextSpec);
        }
        return fileSpectrumDataCollection.ToArray();
      }
    }

    /// <summary>
    /// Get spectra by index range. The index range is limited to the spectra indexes in the spectra file. 
    /// </summary>
    /// <param name="indexFrom">First index to be read</param>
    /// <param name="indexTo">Last index to be read</param>
    /// <param name="transactionId">transactionID used to determine access type</param>
    /// <returns>the spectra in the index range</returns>
    public FileSpectrumData[] GetSpectraByIndexRange(int indexFrom, int indexTo, Guid transactionId)
    {
      lock (SyncObject)
      {
        var idxStream = ClipIndexStream(transactionId);
        var mainStream = ClipMainStream(transactionId);
        FileSpectrumData[] fileSpectrumDataCollection;
        var idxLength = idxStream.Length;
        var idxIndex = (int)(idxLength / SPECTRA_INDEX_ENTRY_LENGTH);
        // A start past the end yields an empty array; an end past the last entry is cut back.
        // Example: with 5 spectra, 3..10 becomes 3..4 and the result holds 2 spectra.
        if (indexFrom >= idxIndex)
        {
          fileSpectrumDataCollection = new FileSpectrumData[] { };
        }
        else
        {
          if (indexTo >= idxIndex)
          {
            indexTo = idxIndex - 1;
          }
          // One seek suffices: each ReadSpectraIndex consumes exactly 24 bytes, leaving the stream
          // at the next entry, while data reads use the separate main stream.
          idxStream.Seek(SPECTRA_INDEX_ENTRY_LENGTH * indexFrom, SeekOrigin.Begin);
          fileSpectrumDataCollection = new FileSpectrumData[indexTo - indexFrom + 1];
          double rettime;
          long position;
          int dataSize;
          for (int index = indexFrom; index <= indexTo; index++)
          {
            // rettime (8), position (8), dataSize(4)
            ReadSpectraIndex(idxStream, out rettime, out position, out dataSize);
            var data = new byte[dataSize];
            mainStream.Seek(position, SeekOrigin.Begin);
            mainStream.Read(data, 0, dataSize);
            var nextSpec = new FileSpectrumData(rettime, data);
            fileSpectrumDataCollection[index - indexFrom] = nextSpec;
          }
        }
        return fileSpectrumDataCollection;
      }
    }


    public FileSpectrumData[] GetSpectraByRetentionTimeRange(double retentionTimeFrom, 
      double retentionTimeTo, Guid transactionId)
    {
      lock (SyncObject)
      {
        var idxStream = ClipIndexStream(transactionId);
        var mainStream = ClipMainStream(transactionId);
        var spectra = new List<FileSpectrumData>();
        var idxLength = idxStream.Length;
        var idxIndex = (int)(idxLength / SPECTRA_INDEX_ENTRY_LENGTH);
        idxStream.Seek(0, SeekOrigin.Begin);
        double rettime;
        long position;
        int dataSize;
        // Scans every index entry and keeps those whose time lies in the inclusive range, so the
        // result does not depend on the entries being sorted.
        for (int index = 0; index < idxIndex; index++)
        {
          // rettime (8), position (8), dataSize(4)
          ReadSpectraIndex(idxStream, out rettime, out position, out dataSize);
          if (retentionTimeFrom <= rettime && rettime <= retentionTimeTo)
          {
            var data = new byte[dataSize];
            mainStream.Seek(position, SeekOrigin.Begin);
            mainStream.Read(data, 0, dataSize);
            var nextSpec = new FileSpectrumData(rettime, data);
            spectra.Add(nextSpec);
          }
        }
        return spectra.ToArray();
      }
    }


    public double[] GetSpectraRetentionTimes(int indexFrom, int indexTo, Guid transactionId)
    {
      lock (SyncObject)
      {
        var idxStream = ClipIndexStream(transactionId);
        var idxIndex = (int) (idxStream.Length/SPECTRA_INDEX_ENTRY_LENGTH);
        // Both bounds are clamped to the existing entries; an empty or inverted range returns an
        // empty array. Example: with 3 spectra, range -2..10 becomes 0..2.
        if (indexFrom < 0)
        {
          indexFrom = 0;
        }
        if (indexTo >= idxIndex)
        {
          indexTo = idxIndex - 1;
        }
        if (indexFrom >= idxIndex || indexFrom > indexTo)
        {
          return new double[0];
        }
        int spectraCount = (indexTo - indexFrom) + 1;
        var rettimes = new double[spectraCount];
        // All needed entries are read in one block; markers are not checked here.
        var data = new byte[spectraCount * SPECTRA_INDEX_ENTRY_LENGTH];
        idxStream.Seek(indexFrom * SPECTRA_INDEX_ENTRY_LENGTH, SeekOrigin.Begin);
        idxStream.Read(data, 0, data.Length);
        // The retention time follows the 4-byte marker in each entry: for entries 0..2 it is read
        // at bytes 4, 28 and 52 of the block.
        const int offset = sizeof(Int32); 
        for (int index = 0; index < spectraCount; index++)
        {
          rettimes[index] = BitConverter.ToDouble(data, (index*SPECTRA_INDEX_ENTRY_LENGTH) + offset);
        }
        return rettimes;
      }
    }


    public int[] GetSpectraSizes(int indexFrom, int indexTo, Guid transactionId)
    {
      lock (SyncObject)
      {
        var idxStream = ClipIndexStream(transactionId);
        var idxIndex = (int) (idxStream.Length/SPECTRA_INDEX_ENTRY_LENGTH);
        // Same clamping and empty-range handling as GetSpectraRetentionTimes.
        if (indexFrom < 0)
        {
          indexFrom = 0;
        }
        if (indexTo >= idxIndex)
        {
          indexTo = idxIndex - 1;
        }
        if (indexFrom >= idxIndex || indexFrom > indexTo)
        {
          return new int[0];
        }
        int spectraCount = (indexTo - indexFrom) + 1;
        var sizes = new int[spectraCount];
        var data = new byte[spectraCount * SPECTRA_INDEX_ENTRY_LENGTH];
        idxStream.Seek(indexFrom * SPECTRA_INDEX_ENTRY_LENGTH, SeekOrigin.Begin);
        idxStream.Read(data, 0, data.Length);
        // The data length is the last field, after marker, time and position: offset 4 + 8 + 8 =
        // 20, so entry 1's size is read at byte 44.
        const int offset = sizeof(Int32) + sizeof (Double) + sizeof (Int64);
        for (int index = 0; index < spectraCount; index++)
        {
          sizes[index] = BitConverter.ToInt32(data, (index*SPECTRA_INDEX_ENTRY_LENGTH) + offset);
        }
        return sizes;
      }
    }

    /// <summary>Get the number of spectra
    /// </summary>
    /// <param name="transactionId">tansactionID used to determine access type</param>
    /// <returns>number of spectra</returns>
    public int GetSpectraCount(Guid transactionId)
    {
      lock (SyncObject)
      {
        var idxStream = ClipIndexStream(transactionId);
        // Integer division drops a trailing partial entry; for other transactions the count
        // reflects the clipped view.
        var idxIndex = (int) (idxStream.Length/SPECTRA_INDEX_ENTRY_LENGTH);
        return idxIndex;
      }
    }


    internal static byte[] SpectraIdData
    {
      get
      {
        // The marker bytes come from BitConverter and so follow the platform's byte order.
        if (m_SpectraIdData == null)
        {
          // 'S','p','c',0
          var spectraId = SPECTRA_MARKER;
          m_SpectraIdData = BitConverter.GetBytes(spectraId);
        }
        return m_SpectraIdData;
      }
    }

    private static void WriteSpectraId(Stream stream)
    {
      stream.Write(SpectraIdData, 0, SpectraIdData.Length);
    }

    private static int ReadSpectraId(Stream stream)
    {
      var data = new byte[sizeof (int)];
      stream.Read(data, 0, data.Length);
      return BitConverter.ToInt32(data, 0);
    }

    internal static void WriteSpectraIndex(Stream indexStream, double retentionTime,
      long dataPosition, int dataSize)
    {
      WriteSpectraId(indexStream);
      var data = BitConverter.GetBytes(retentionTime);
      indexStream.Write(data, 0, data.Length);
      data = BitConverter.GetBytes(dataPosition);
      indexStream.Write(data, 0, data.Length);
      data = BitConverter.GetBytes(dataSize);
      indexStream.Write(data, 0, data.Length);
    }

    /// <summary>
    /// Reads one full entry at the current position and leaves the stream at the next entry; a
    /// wrong marker throws InvalidDataException before the other fields are read.
    /// </summary>
    private static void ReadSpectraIndex(Stream indexStream, out double retentionTime,
      out long dataPosition, out int dataSize)
    {
      var spectraId = ReadSpectraId(indexStream);
      if (spectraId != SPECTRA_MARKER)
      {
        throw new InvalidDataException(Resources.ERR_INVALID_SPECTRUM);
      }
      // UINT32 Marker (0x00637053/0x53 0x70 0x63 0x00) plus
      // FLOAT64 wavelength/rettime
      // INT64 startPosition in data file
      // UINT32 number of bytes of the spectrum data
      var data = new byte[20];
      // The remaining 20 bytes hold the time at offset 0, the position at 8 and the length at 16.
      indexStream.Read(data, 0, 20);
      retentionTime = BitConverter.ToDouble(data, 0);
      dataPosition = BitConverter.ToInt64(data, 8);
      dataSize = BitConverter.ToInt32(data, 16);
    }

    /// <summary>
    /// A reader from another transaction, not forcing dirty reads, sees the index only up to the
    /// committed length while this file has pending appends; the writing transaction and all other
    /// cases get the full stream.
    /// </summary>
    private Stream ClipIndexStream(Guid transactionId)
    {
      //transaction support....
      if (!ServerOperationContext.Current.ForceDirty && 
        Transaction != null && transactionId != Transaction.Id && 
        Appended && m_CommittedIndexLength != null)
      {
        var idxStream = m_IndexFile.GetOrOpen();
        idxStream.Position = 0;
        return new SubStream(idxStream, m_CommittedIndexLength.Value);
      }
      return m_IndexFile.GetOrOpen();
    }
  }
}
