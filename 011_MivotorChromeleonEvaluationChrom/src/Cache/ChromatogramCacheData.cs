/*
 * Reads and writes the binary cache blob for one chromatogram. A blob is an 8-byte id and a format
 * version, followed by tagged blocks, each written as a uint tag, a uint value length and the
 * value. The constructor checks the header and walks the blocks. It keeps the dependency hashes
 * and cobra cache data, but for the chromatogram block it records only the offset and length, and
 * CopyTo deserializes that block into a model later. GetBytes writes the same layout, and TagScope
 * fills in each block's length after its content. Blocks with unknown tags are skipped by their
 * length.
 */
using System;
using System.Diagnostics;
using System.IO;
using log4net;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using JetBrains.Annotations;
using PureAttribute = System.Diagnostics.Contracts.PureAttribute;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache {
  internal class ChromatogramCacheData : IChromatogramCacheData {
    /// <summary>
    /// <para>Id at the start of serialized chromatogram cache data, followed by the format version.</para>
    /// <para>The id is "ChmData." in byte stream order. Future versions of the serialization
    /// format are free to enhance/add the layout below this id while still recognizing it.
    /// </para>
    /// </summary>
    public const ulong ChromatogramCacheDataId = 0x2E617461446D6843; // "ChmData." serialized in byte stream order

    /// <summary>
    /// Format versions in ascending order. The reader rejects blobs newer than
    /// MaximumFormatVersion, and GetMinimumFormatVersion picks the lowest version that can carry
    /// the chromatogram's data.
    /// </summary>
    public static readonly Version InitialFormatVersion = new Version(1, 0);
    public static readonly Version FormatWithFullHashOfBlankRun = new Version(1, 1);
    public static readonly Version FormatWithFullTimeRangeInCobraCacheData = new Version(1, 2);
    public static readonly Version MaximumFormatVersion = FormatWithFullTimeRangeInCobraCacheData;

    /// <summary>
    /// Data block tag for the contained dependency hashes. The corresponding data block
    /// has format as defined in the method WriteDependencyHashes().
    /// </summary>
    public const uint DependencyHashTag = 1;

    /// <summary>
    /// Data block tag for the contained chromatogram. Corresponding data block has format
    /// as defined by BinaryChromatogramSerialization. Envelop length is data block length.
    /// </summary>
    public const uint ChromatogramDataTag = 2;

    /// <summary>
    /// Data block tag for the contained cobra cache. Corresponding data block has format
    /// as defined by CobraCacheData.
    /// </summary>
    public const uint CobraCacheDataTag = 3;

    /// <summary>
    /// Block holding the detection algorithm as an index into s_DetectionAlgorithmModes, followed
    /// by its effective version. On read it is only validated and nothing from it is stored.
    /// </summary>
    public const uint AlgorithmVersionTag = 4;

    private static readonly ILog s_Log = LogManager.GetLogger(typeof(ChromatogramCacheData));
    /// <summary>
    /// The written int is the index into this array, so reordering or inserting entries changes the
    /// meaning of existing blobs.
    /// </summary>
    private static readonly DetectionAlgorithmMode[] s_DetectionAlgorithmModes = {
      DetectionAlgorithmMode.Classic,
      DetectionAlgorithmMode.Smart,
      DetectionAlgorithmMode.Genesis,
      DetectionAlgorithmMode.ICIS,
    };

    /// <summary>
    /// Kept because CopyTo reads the chromatogram block from these bytes after construction.
    /// </summary>
    private readonly byte[] m_Bytes;
    private DependencyHash m_PeakListHash;
    private DependencyHash m_PrimaryResultsHash;
    private DependencyHash m_ComponentMatchHash;
    /// <summary>
    /// Offset and length of the chromatogram block's value inside m_Bytes. They are set when the
    /// block is seen in the constructor.
    /// </summary>
    private long m_ChromatogramDataStart;
    private uint m_ChromatogramDataLength;
    private bool m_HasRecognizedDependencyHashes;
    private bool m_HasRecognizedChromatogramData;
    private Version m_FormatVersion;
    private CobraCacheData m_CobraCacheData;

    /// <exception cref="ChromatogramSerializationException">Input data is invalid.</exception>
    public ChromatogramCacheData([NotNull] byte[] bytes) {
      if (bytes == null) {
        throw new ArgumentNullException("bytes");
      }
      m_Bytes = bytes;

      // Any exception other than ChromatogramSerializationException, such as EndOfStreamException
      // from a truncated blob, is wrapped in one. Callers therefore deal with a single exception
      // type.
      try {
        using (var reader = new BinaryReader(new MemoryStream(m_Bytes))) {
          ReadHeader(reader);
          if (FormatVersion > MaximumFormatVersion) {
            throw ChromatogramSerializationException.NotSupportedVersion("ChromatogramCacheData", MaximumFormatVersion, FormatVersion);
          }

          // Each pass reads one block header (8 bytes) and dispatches on the tag. The loop ends
          // only when the stream is exactly at its end.
          while (reader.BaseStream.Position != reader.BaseStream.Length) {
            var dataBlockTag = reader.ReadUInt32();
            var dataBlockLength = reader.ReadUInt32();
            long dataBlockValueStart = reader.BaseStream.Position;

            switch (dataBlockTag) {
              case DependencyHashTag: {
                ReadDependencyHashDataBlock(reader);
                break;
              }
              case ChromatogramDataTag: {
                ReadChromatogramDataTag(reader, dataBlockValueStart, dataBlockLength);
                break;
              }
              case CobraCacheDataTag: {
                ReadCobraCacheData(reader, dataBlockValueStart, dataBlockLength);
                break;
              }
              case AlgorithmVersionTag: {
                ReadAlgorithmVersion(reader);
                break;
              }
              default:
                s_Log.DebugFormat("unknown tag {0} at pos={1} in chromatogram cache data will be ignored",
                                  dataBlockTag, 
                                  dataBlockValueStart);
                reader.BaseStream.Seek(dataBlockValueStart + dataBlockLength, SeekOrigin.Begin);
                break;
            }

            // After every block the reader must sit exactly at value start plus declared length.
            // For example, a value starting at 20 with length 12 must end at 32, otherwise the
            // blob is rejected.
            if (reader.BaseStream.Position != dataBlockValueStart + dataBlockLength) {
              s_Log.ErrorFormat("invalid length of data block value, expected to be at {0}, but was {1}",
                                dataBlockValueStart + dataBlockLength,
                                reader.BaseStream.Position);
              throw ChromatogramSerializationException.InvalidData();
            }
          }
        }
      } catch (ChromatogramSerializationException) {
        throw;
      } catch (Exception e) {
        throw new ChromatogramSerializationException(e);
      }
    }

    /// <summary>
    /// Checks the id before anything else, so data that is not a cache blob fails before its
    /// version or blocks are read.
    /// </summary>
    private void ReadHeader([NotNull] BinaryReader reader) {
      var id = reader.ReadUInt64();
      if (id != ChromatogramCacheDataId) {
        s_Log.ErrorFormat("invalid chromatogram cache data format id {0:X16}", id);
        throw ChromatogramSerializationException.InvalidData();
      }
      m_FormatVersion = BinaryChromatogramSerialization.ReadVersion(reader);
    }

    /// <exception cref="System.IO.EndOfStreamException">invalid or corrupted input data</exception>
    private void ReadDependencyHashDataBlock(BinaryReader reader) {
      // A second dependency hash block makes the blob invalid instead of overwriting the first.
      if (m_HasRecognizedDependencyHashes) {
        throw ChromatogramSerializationException.DuplicateDataBlock(DependencyHashTag);
      }
      m_HasRecognizedDependencyHashes = true;

      // One hash version is read per block and applied to all three hashes that follow.
      var hashVersion = BinaryChromatogramSerialization.ReadVersion(reader);
      if (hashVersion > DependencyHashProvider.MaximumHashAlgorithmVersion) {
        throw ChromatogramSerializationException.NotSupportedVersion(
          "DependencyHashes",
          DependencyHashProvider.MaximumHashAlgorithmVersion,
          hashVersion);
      }

      m_PeakListHash = ReadHash(hashVersion, reader);
      m_PrimaryResultsHash = ReadHash(hashVersion, reader);
      m_ComponentMatchHash = ReadHash(hashVersion, reader);
    }

    /// <summary>
    /// Does not parse the chromatogram. It records where the value lies and seeks past it, leaving
    /// deserialization to CopyTo.
    /// </summary>
    private void ReadChromatogramDataTag(BinaryReader reader,
      long dataStart,
      uint dataLength) {
      if (m_HasRecognizedChromatogramData) {
        throw ChromatogramSerializationException.DuplicateDataBlock(ChromatogramDataTag);
      }
      m_HasRecognizedChromatogramData = true;

      // successfully parsed well-known cache data tag
      m_ChromatogramDataStart = dataStart;
      m_ChromatogramDataLength = dataLength;
      reader.BaseStream.Seek(dataStart + dataLength, SeekOrigin.Begin);
    }

    private void ReadCobraCacheData(BinaryReader reader,
      long dataStart,
      uint dataLength) {
      if (m_CobraCacheData != null) {
        throw ChromatogramSerializationException.DuplicateDataBlock(CobraCacheDataTag);
      }
      // For blobs older than FormatWithFullHashOfBlankRun, the cobra block is skipped by length
      // and CobraCacheData stays null. Newer blobs parse it with the blob's format version.
      if (FormatVersion >= FormatWithFullHashOfBlankRun) {
        var cobraCacheData = new CobraCacheData();
        cobraCacheData.ReadFrom(reader, FormatVersion);
        m_CobraCacheData = cobraCacheData;
      }
      else {
        // don't deserialize cobracache
        reader.BaseStream.Seek(dataStart + dataLength, SeekOrigin.Begin);
      }
    }

    /// <summary>
    /// Only validates. An index outside the known modes, or a version above the latest known for
    /// that mode, rejects the whole blob.
    /// </summary>
    private static void ReadAlgorithmVersion(BinaryReader reader) {
      var mode = DecodeAlgorithmMode(reader.ReadInt32());
      var version = BinaryChromatogramSerialization.ReadVersion(reader);

      if (mode == DetectionAlgorithmMode.UnknownEnumValue) {
        // don't check dependency hash version:= unveryfiable = always dirty
        // don't check chromatogram version := always fixable
        throw ChromatogramSerializationException.NotSupportedPeakDetectionAlgorithm();
      }

      var latestAlgorithmVersion = KnownAlgorithmVersions.GetLatest(mode);
      if (version > latestAlgorithmVersion) {
          throw ChromatogramSerializationException.NotSupportedVersion(mode.ToString(),
                                                                     latestAlgorithmVersion,
                                                                     version);
      }
    }

    /// <summary>
    /// True only when both the chromatogram block and the dependency hash block were found. The
    /// cobra and algorithm blocks are optional.
    /// </summary>
    public bool IsCompletelyRecognized {
      get {
        return m_HasRecognizedChromatogramData && m_HasRecognizedDependencyHashes;
      }
    }

    [Pure]
    public Version FormatVersion {
      get { return m_FormatVersion; }
    }

    [Pure]
    public DependencyHash PeakListHash {
      get { return m_PeakListHash; }
    }

    [Pure]
    public DependencyHash PrimaryResultsHash {
      get { return m_PrimaryResultsHash; }
    }

    [Pure]
    public DependencyHash ComponentMatchHash {
      get { return m_ComponentMatchHash; }
    }

    [Pure]
    public CobraCacheData CobraCacheData {
      get { return m_CobraCacheData; }
    }

    /// <summary>
    /// Throws if the constructor found no chromatogram block. Reads through a read-only
    /// MemoryStream limited to that block, so the serializer cannot read beyond it. It then
    /// attaches the cobra data parsed earlier, which may be null.
    /// </summary>
    public void CopyTo([NotNull] ChromatogramModel model) {
      if (model == null) {
        throw new ArgumentNullException("model");
      }
      if (!m_HasRecognizedChromatogramData) {
        throw new InvalidOperationException(Resources.ErrorNotRecognizedChromatogramCacheData);
      }

      using (var memoryStream = new MemoryStream(m_Bytes, (int)m_ChromatogramDataStart, (int)m_ChromatogramDataLength, false))
      using (var reader = new BinaryReader(memoryStream)) {
        BinaryChromatogramSerialization.Read(reader, model);
      }
      model.CobraCacheData = CobraCacheData;
    }

    public void Dispose() {
    }

    /// <summary>
    /// Returns the newest format only when the model has cobra data whose first data point time is
    /// not zero within Epsilon. Otherwise it returns FormatWithFullHashOfBlankRun, so a reader
    /// whose maximum is that version still accepts the blob.
    /// </summary>
    private static Version GetMinimumFormatVersion(ICacheableChromatogram cacheableChromatogram) {
      // add version hints here as necessary to allow old software to recognize the version
      var chromatogramModel = cacheableChromatogram.Model;
      if (chromatogramModel != null
          && chromatogramModel.CobraCacheData != null
          && !Accuracy.EpsilonEquals(chromatogramModel.CobraCacheData.FirstDataPointTime, 0)) {
        return FormatWithFullTimeRangeInCobraCacheData;
      }
      return FormatWithFullHashOfBlankRun;
    }

    /// <summary>
    /// Serializes the cacheable chromatogram to an array of bytes.
    /// </summary>
    /// <param name="cacheableChromatogram">Chromatogram that can be cached and its data serialized.</param>
    /// <returns>null if the chromatogram is invalid for serialization.</returns>
    [CanBeNull]
    internal static byte[] GetBytes(
      [CanBeNull] ICacheableChromatogram cacheableChromatogram
    ) {
      // Returns null unless the model is valid and all three hashes are non-null, non-empty and
      // made with the current hash algorithm version.
      if (cacheableChromatogram == null
          || !HasValidDependencyHashes(cacheableChromatogram)) {
        return null;
      }

      using (var memoryStream = new MemoryStream()) {
        using (var writer = new BinaryWriter(memoryStream)) {
          // Blocks are written in this order: hashes, chromatogram, then cobra data and algorithm
          // version only when present. The reader accepts blocks in any order.
          writer.Write(ChromatogramCacheDataId);
          var formatVersion = GetMinimumFormatVersion(cacheableChromatogram);
          BinaryChromatogramSerialization.WriteVersion(writer, formatVersion);

          WriteDependencyHashes(writer, cacheableChromatogram);
          WriteChromatogramData(writer, cacheableChromatogram);
          WriteCobraCacheData(writer, cacheableChromatogram, formatVersion);
          WriteAlgorithmVersion(writer, cacheableChromatogram);
        }
        // Called after the writer has closed the stream, which MemoryStream allows for ToArray.
        return memoryStream.ToArray();
      }
    }

    private static void WriteDependencyHashes(
      [NotNull] BinaryWriter writer,
      [NotNull] ICacheableChromatogram cacheableChromatogram
    ) {
      using (var scope = new TagScope(writer, DependencyHashTag)) {
        // IsValidHash already required every hash to have this version, so the single version
        // written here is correct for all three.
        BinaryChromatogramSerialization.WriteVersion(writer, DependencyHashProvider.MaximumHashAlgorithmVersion);
        WriteHash(writer, cacheableChromatogram.PeakListDependencyHash);
        WriteHash(writer, cacheableChromatogram.PrimaryResultsDependencyHash);
        WriteHash(writer, cacheableChromatogram.ComponentMatchDependencyHash);
        scope.Completed();
      }
    }

    [Pure]
    private static bool HasValidDependencyHashes(
      [NotNull] ICacheableChromatogram cacheableChromatogram
    ) {
      return
        cacheableChromatogram != null
        && cacheableChromatogram.Model.IsValid
        && IsValidHash(cacheableChromatogram.PeakListDependencyHash)
        && IsValidHash(cacheableChromatogram.PrimaryResultsDependencyHash)
        && IsValidHash(cacheableChromatogram.ComponentMatchDependencyHash);
    }

    [Pure]
    private static bool IsValidHash([CanBeNull] DependencyHash hash) {
      // A hash counts only if it matches the current algorithm version and differs from
      // DependencyHash.Empty.
      return hash != null
        && hash.Version == DependencyHashProvider.MaximumHashAlgorithmVersion
        && hash != DependencyHash.Empty;
    }

    private static void WriteChromatogramData(
      [NotNull] BinaryWriter writer,
      [NotNull] ICacheableChromatogram cacheableChromatogram
    ) {
      // If Write throws, Completed is not reached, so Dispose leaves the placeholder length at 0.
      using (var scope = new TagScope(writer, ChromatogramDataTag)) {
        // if you change the serialization format here,
        // do increment FormatVersion, second member of blob
        BinaryChromatogramSerialization.Write(writer, cacheableChromatogram.Model);
        scope.Completed();
      }
    }

    private static void WriteCobraCacheData(
      [NotNull] BinaryWriter writer,
      [NotNull] ICacheableChromatogram cacheableChromatogram,
      Version formatVersion
    ) {
      var cobraCacheData = cacheableChromatogram.Model.CobraCacheData;
      // With no cobra data the block is omitted entirely, and a reader of that blob leaves
      // CobraCacheData null.
      if (cobraCacheData != null) {
        using (var scope = new TagScope(writer, CobraCacheDataTag)) {
          cobraCacheData.WriteTo(writer, formatVersion);
          scope.Completed();
        }
      }
    }

    private static void WriteAlgorithmVersion([NotNull] BinaryWriter writer,
      [NotNull] ICacheableChromatogram cacheableChromatogram) {

      var detectionSettings = cacheableChromatogram.DetectionSettings;
      var processingMethod = cacheableChromatogram.Model.ProcessingMethod;
      // The block is written only when both the detection settings and the processing method
      // exist.
      if (detectionSettings != null && processingMethod != null) {
        using (var scope = new TagScope(writer, AlgorithmVersionTag)) {
          writer.Write(EncodeAlgorithmMode(detectionSettings.Algorithm));
          var effectiveVersion = processingMethod.GetEffectiveAlgorithmVersion(detectionSettings.Algorithm);
          BinaryChromatogramSerialization.WriteVersion(writer, effectiveVersion);
          scope.Completed();
        }
      }
    }

    /// <summary>
    /// Returns -1 for a mode not in the table. The reader decodes -1 as UnknownEnumValue and
    /// rejects the blob.
    /// </summary>
    private static int EncodeAlgorithmMode(DetectionAlgorithmMode detectionAlgorithmMode) {
      var result = Array.IndexOf(s_DetectionAlgorithmModes, detectionAlgorithmMode);
      return result;
    }

    private static DetectionAlgorithmMode DecodeAlgorithmMode(int value) {
      return (0 <= value && value < s_DetectionAlgorithmModes.Length)
               ? s_DetectionAlgorithmModes[value]
               : DetectionAlgorithmMode.UnknownEnumValue;
    }

    /// <summary>
    /// Writes a 7-bit encoded length followed by the raw bytes. For example, a 20-byte hash takes
    /// one length byte plus 20 data bytes.
    /// </summary>
    private static void WriteHash([NotNull] BinaryWriter writer, [NotNull] DependencyHash hash) {
      var bytes = hash.Bytes;
      BinaryChromatogramSerialization.Write7BitEncodedInt(writer, bytes.Length);
      writer.Write(hash.Bytes);
    }

    /// <exception cref="System.IO.EndOfStreamException">buffer is invalid</exception>
    private static DependencyHash ReadHash([NotNull] Version version, [NotNull] BinaryReader reader) {
      // A negative or oversized count, or too few remaining bytes, shows up as an exception or a
      // short hash. The constructor wraps any exception.
      var bytesCount = BinaryChromatogramSerialization.Read7BitEncodedInt(reader);
      return new DependencyHash(version, reader.ReadBytes(bytesCount));
    }

    /// <summary>
    /// The constructor writes the tag and a zero placeholder length. Dispose patches the
    /// placeholder with the number of bytes written since, but only after Completed was called, so
    /// a block whose writing threw keeps length 0.
    /// </summary>
    [UsedImplicitly]
    private class TagScope : IDisposable {
      private readonly BinaryWriter m_Writer;
      private readonly long m_TagStartPosition;
      private bool m_Completed;

      /// <exception cref="System.IO.IOException">An I/O error occurs. </exception>
      /// <exception cref="System.ObjectDisposedException">The stream is closed.</exception>
      public TagScope([NotNull] BinaryWriter writer, uint tag) {
        m_Writer = writer;
        m_TagStartPosition = writer.BaseStream.Position;
        writer.Write(tag);
        writer.Write((uint)0);
      }

      public void Completed() {
        Debug.Assert(m_Completed == false);
        m_Completed = true;
      }

      public void Dispose() {
        if (m_Completed) {
          var stream = m_Writer.BaseStream;
          var endPosition = stream.Position;
          // The 8 header bytes are excluded. For example, a tag written at position 10 with
          // content ending at 50 gives 50 - 10 - 8 = 32.
          var length = endPosition - m_TagStartPosition - 2*sizeof (uint);
          var length32 = (uint)length;
          // A length above uint.MaxValue would not fit the 4-byte length field, so writing stops
          // with an OverflowException.
          if (length != length32) {
            s_Log.ErrorFormat("can't write length {0} because it is no representable in 4 bytes", length);
            throw new OverflowException();
          }
          // seek to length position and seek back to end of tag = end of serialization data
          stream.Seek(m_TagStartPosition + sizeof(uint), SeekOrigin.Begin);
          m_Writer.Write(length32);
          stream.Seek(endPosition, SeekOrigin.Begin);
        }
      }
    }
  }
}
