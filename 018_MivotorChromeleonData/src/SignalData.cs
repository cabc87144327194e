/*
 * Keeps a signal's points and metadata in whichever form is available: encoded bytes with
 * metadata, a writer still collecting points, a reader, or a reference to an original raw file.
 * GetDataObjects turns any of these into one metadata and byte-array pair. WriteTo uses that pair
 * to store the metadata and, when the target's SerializeRawData condition is defined, the points
 * as base64. WriteBinaryDataTo writes a tagged binary block that ReadBinaryDataFrom reads back.
 * Copy constructors duplicate the data for a new item. The hash methods first make sure the bytes
 * are loaded, then hash the points separately from the metadata and additional data.
 */
using System;
using Mivotor.Chromeleon.Data.Exceptions;
using System.IO;

using log4net;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data {
  /// <summary>
  /// Used to serialize <see cref="Signal"/> properties not stored in <see cref="DataItem"/> and <see cref="ItemData"/>.
  /// </summary>
  [CmDataContract]
  public class SignalData : ItemData, IHashable {
    #region Constructor

    /// <summary>
    /// Constructor needed for deserialization.
    /// </summary>
    /// <param name="item">Attached data item.</param>
    public SignalData(DataItem item)
      : base(item) { }

    /// <summary>
    /// Copy constructor for use when copying items with a new item attached.
    /// </summary>
    /// <param name="data">Data to copy.</param>
    /// <param name="item">Attached data item.</param>
    internal SignalData(SignalData data, DataItem item)
      : base(data, item) {
      CopyFrom(data);
    }

    internal SignalData(SignalData data, DataItem item, string fileId)
      : base(data, item) {
      CopyFromAndAttachRawFile(data, fileId);
    }

    #endregion // Constructor

    #region Fields

    private static readonly ILog s_Logger = LogManager.GetLogger(typeof(SignalData)); // Logger for all SignalData objects

    /// <summary>
    /// This tag is written first by WriteBinaryDataTo and compared first by ReadBinaryDataFrom. Any
    /// other leading value makes the read fail with InvalidDataException.
    /// </summary>
    private const long RawDataTag = 32497511120202067L;

    private const String AdditionalDataId = @"AdditionalData";

    private SignalMetadata m_MetaData = null;
    /// <summary>
    /// It starts as a default instance, so hashing and serialization have an object even when no
    /// additional data was ever stored.
    /// </summary>
    private SignalAdditionalData m_AdditionalData = new SignalAdditionalData();

    internal ISignalReader SignalReader { get; set; }

    internal DataPointEncoding? EncodingForReader { get; set; }

    internal ISignalReader VolatileSignalReader { get; set; }

    internal SignalWriterBase SignalWriter { get; set; }

    internal byte[] RawData { get; set; }

    internal SignalMetadata MetaData {
      get { return m_MetaData; }
      set { m_MetaData = value; }
    }

    internal Signal Signal { get { return Item as Signal; } }

    internal bool OriginalStreamAvailable { get; set; }

    internal int CommittedLength { get; set; }

    internal int WrittenLength { get; set; }

    internal int WrittenLengthRedirected { get; set; }

    internal IDataSource RawFileDataSource { get; set; }

    internal String FileId { get; set; }

    internal byte[] RawFileHash { get; set; }

    internal SignalAdditionalData AdditionalData {
      get { return m_AdditionalData; }
      set { m_AdditionalData = value; }
    }

    #endregion // Fields

    #region Methods

    #region Data transfer and copy support

    internal override ItemData Copy(DataItem newItem) {
      return new SignalData(this, newItem);
    }

    #endregion // Data transfer and copy support

    #region Serialization

    public override void WriteTo(ICmSerializationTarget target) {
      base.WriteTo(target);
      SignalMetadata tempMetadata;
      byte[] tempPoints;
      GetDataObjects(out tempMetadata, out tempPoints);
      target.WriteObject(@"Metadata", tempMetadata);
      if(target.Conditions.GetDefinedValue(@"SerializeRawData") != null && tempPoints != null) {
        String encodedPoints = Convert.ToBase64String(tempPoints);
        target.WriteString(@"EncodedPoints", encodedPoints);
      }
      // Additional data is written only when it reports that it must be stored.
      if(m_AdditionalData.IsSerializationToDatabaseRequired) {
        target.WriteObject(AdditionalDataId, m_AdditionalData);
      }
    }

    public override void ReadFrom(ICmSerializationSource source) {
      base.ReadFrom(source);
      MetaData = new SignalMetadata(); // Need to set this before reading in order to deserialize a structure correctly
      // The fresh MetaData is passed in as the target, and the result comes back through the out
      // parameter into m_MetaData. The next line then replaces whatever channel name was stored
      // with the signal's current name.
      bool succeeded = source.ReadObject<SignalMetadata>(@"Metadata", MetaData, true, out m_MetaData);
      MetaData.ChannelName = Signal.Name;
      String encodedPoints;
      // Without inline EncodedPoints, RawData is null, so the points must later come from the raw
      // file or another source.
      RawData = source.ReadString(@"EncodedPoints", out encodedPoints, false) ? Convert.FromBase64String(encodedPoints) : null;
      // The entry is optional. When it is not found, the failure is only logged and reading
      // continues.
      succeeded = source.ReadObject<SignalAdditionalData>(AdditionalDataId, m_AdditionalData, false, out m_AdditionalData);
      if(!succeeded) {
        s_Logger.Info(@"No additional data available, defaults will be used");
      }
    }

    #endregion // Serialization

    #region Custom serialization support

    /// <summary>
    /// The layout is the tag as a 64-bit value, then a 32-bit format value of 1, then a 32-bit zero
    /// for the retired configuration block, then a 32-bit byte count and the encoded points. With
    /// no points, the count is 0 and nothing follows. Example: 100 point bytes give 8 + 4 + 4 + 4 +
    /// 100 = 120 bytes.
    /// </summary>
    internal void WriteBinaryDataTo(BinaryWriter writer) {
      if(writer == null) {
        throw new ArgumentNullException("writer");
      }
      SignalMetadata metaData;
      byte[] encodedPoints;
      GetDataObjects(out metaData, out encodedPoints);
      writer.Write(RawDataTag);
      writer.Write(1);
      writer.Write(0); // Deprecated instrument configuration panel ID
      if(encodedPoints != null) {
        writer.Write(encodedPoints.Length);
        writer.Write(encodedPoints);
      } else {
        writer.Write(0);
      }
    }

    internal void ReadBinaryDataFrom(BinaryReader reader) {
      Stream stream = reader == null ? null : reader.BaseStream;
      if(reader == null) {
        throw new ArgumentNullException("reader");
      }
      long rawDataTag = reader.ReadInt64();
      if(rawDataTag != RawDataTag) {
        throw new InvalidDataException(Properties.Resources.ErrorDataAreNotSignalPoints);
      }
      // The format value is read to move past it, and nothing depends on it.
      int rawDataFormat = reader.ReadInt32();
      int deprecatedConfigurationId = reader.ReadInt32();
      // A non-zero value is the size of a configuration block to skip. The block is skipped by
      // seeking when the stream allows it, and otherwise by reading and discarding that many
      // bytes.
      if(deprecatedConfigurationId != 0) {
        if(stream.CanSeek) {
          stream.Seek(deprecatedConfigurationId, SeekOrigin.Current);
        } else {
          reader.ReadBytes(deprecatedConfigurationId);
        }
      }
      int length = reader.ReadInt32();
      // A count of zero or less leaves RawData as it was rather than clearing it.
      if(length > 0) {
        byte[] encodedPoints = reader.ReadBytes(length);
        RawData = encodedPoints;
      }
    }

    #endregion // Custom serialization support

    #region Member functions

    #region Copying

    /// <summary>
    /// Sources are tried in a fixed order: inline bytes, then an active writer, then metadata
    /// alone, then a reader. Metadata without MS extraction parameters has no bytes in memory, so
    /// the points are loaded into the source temporarily, cloned, and the source's RawData is
    /// cleared again. The integrity check is skipped only for that load and is reset in finally
    /// even if loading throws.
    /// </summary>
    private void CopyFrom(SignalData data) {
      if(data.RawData != null) { // It must be checked first because MetaData could be still loaded
        CloneStreamAndMetadataFromStreamAndMetadata(data.RawData, data.MetaData);
      } else if(data.SignalWriter != null) {
        CloneStreamAndMetadataFromWriter(data.SignalWriter);
      } else if(data.MetaData != null) {
        if(data.MetaData.WriteableMSSignalExtractionParameters == null) {
          try {
            data.Signal.SkipIntegrityCheck = true;
            data.Signal.LoadRawData(false);
            CloneStreamAndMetadataFromStreamAndMetadata(data.RawData, data.MetaData);
            data.RawData = null;
          } finally {
            data.Signal.SkipIntegrityCheck = false;
          }
        } else {
          // MS extraction metadata is copied on its own, so this copy gets no point bytes.
          MetaData = new SignalMetadata(data.MetaData);
          MetaData.ChannelName = Signal.Name;
          return;
        }
      } else if(data.SignalReader != null) {
        if(data.OriginalStreamAvailable) {
          var encodedStreamAndMetadata = data.Signal.GetOriginalStreamAndMetadata();
          CloneStreamAndMetadataFromStreamAndMetadata(encodedStreamAndMetadata.Key, encodedStreamAndMetadata.Value);
          return; // For readers bypass reader modification, it will be done for the stream in LoadRawData channel name change will be done in LoadRawData
        }
        // A reader is wrapped rather than read out. The overload taking a channel name is used
        // only when the source reader's channel differs from this signal's name.
        if(data.SignalReader.ChannelName == Signal.Name) {
          SignalReader = NativeSignalReader.Create(data.SignalReader);
        } else {
          SignalReader = NativeSignalReader.Create(data.SignalReader, Signal.Name);
        }  
      }
    }

    /// <summary>
    /// Copies only metadata, taking it from the first source present among metadata, writer and
    /// reader, and binds the copy to the raw file named by fileId. OriginalStreamAvailable is true
    /// exactly when fileId is non-empty. No point bytes are copied.
    /// </summary>
    private void CopyFromAndAttachRawFile(SignalData data, String fileId) {
      if(data.MetaData != null) {
        MetaData = new SignalMetadata(data.MetaData);
        MetaData.ChannelName = Signal.Name;
      } else if(data.SignalWriter != null) {
        MetaData = data.SignalWriter.MetadataClone();
      } else if(data.SignalReader != null) {
        MetaData = data.SignalReader.Metadata.Clone() as SignalMetadata;
      }

      FileId = fileId;
      OriginalStreamAvailable = !String.IsNullOrEmpty(fileId);
      return;
    }

    #endregion // Copying 

    /// <summary>
    /// Leaves inline bytes and metadata in place and drops the reader or writer they came from. It
    /// returns at once if both are already present. With neither a reader nor a writer, nothing
    /// changes.
    /// </summary>
    internal void ConvertToStreamAndMetadata() {
      if(MetaData != null && RawData != null) {
        return;
      }
      if(SignalReader != null) {
        CloneStreamAndMetadataFromReader();
        SignalReader = null;
      } else if(SignalWriter != null) {
        CloneStreamAndMetadataFromWriter(SignalWriter);
        SignalWriter = null;
      }
    }

    /// <summary>
    /// Drops every point source but keeps MetaData, FileId and OriginalStreamAvailable.
    /// </summary>
    internal void RemoveRawData() {
      SignalReader = null;
      SignalWriter = null;
      RawData = null;
    }

    private void CloneStreamAndMetadataFromWriter(SignalWriterBase signalWriterBase) {
      MetaData = signalWriterBase.MetadataClone();
      MetaData.ChannelName = Signal.Name;
      RawData = signalWriterBase.DataPointStreamByteArray();
    }

    /// <summary>
    /// The byte array is cloned and the metadata rebuilt through its copy constructor, then renamed
    /// to this signal's channel.
    /// </summary>
    private void CloneStreamAndMetadataFromStreamAndMetadata(byte[] stream, SignalMetadata metadata) {
      MetaData = new SignalMetadata(metadata);
      MetaData.ChannelName = Signal.Name;
      RawData = (byte[])stream.Clone();
    }

    /// <summary>
    /// Creates the bytes by replaying the whole reader into a temporary writer, built with the
    /// parent item's Id and EncodingForReader. The reader itself stays assigned.
    /// </summary>
    private void CloneStreamAndMetadataFromReader() {
      MetaData = new SignalMetadata(SignalReader);
      SignalWriterForDataAccess writer = new SignalWriterForDataAccess(SignalReader, Signal.Parent.Id, encoding: EncodingForReader);
      writer.WriteEntireSignal();
      RawData = writer.DataPointStreamByteArray();
      writer.Close();
    }

    /// <summary>
    /// The first match wins. Present metadata returns with RawData, after calling
    /// Signal.LoadRawData when no bytes are in memory but FileId is set. Next come the writer, the
    /// original stream, and a reader replayed through a temporary writer. If none matches, the
    /// outputs are the current fields, so metadata is null.
    /// </summary>
    internal void GetDataObjects(out SignalMetadata metadata, out byte[] encodedPoints) {
      if(MetaData != null) {
        metadata = MetaData;
        if(RawData == null && !string.IsNullOrEmpty(FileId)) {
          Signal.LoadRawData(false);
        }
        encodedPoints = RawData;
        return;
      }
      if(SignalWriter != null) {
        metadata = SignalWriter.MetadataClone();
        encodedPoints = SignalWriter.DataPointStreamByteArray();
        return;
      }
      if(OriginalStreamAvailable) {
        var encodedStreamAndMetadata = Signal.GetOriginalStreamAndMetadata();
        metadata = encodedStreamAndMetadata.Value;
        encodedPoints = encodedStreamAndMetadata.Key;
        return;
      }
      if(SignalReader != null) {
        using(var writer = new SignalWriterForDataAccess(SignalReader, Signal.Parent.Id, encoding: EncodingForReader)) {
          writer.WriteEntireSignal();
          writer.Close();
          metadata = writer.MetadataClone();
          encodedPoints = writer.DataPointStreamByteArray();
        }
        return;
      }
      metadata = MetaData;
      encodedPoints = RawData;
      return;
    }

    /// <summary>
    /// For the use of <see cref="Mivotor.DataAccess.HashHelper"/> class only.
    /// </summary>
    public void LoadStreamAndMetadataForHash() {
      // Ensures bytes for hashing. With metadata but no bytes, the raw file is loaded when one is
      // referenced. MS extraction signals without a file are left without bytes. Any other case
      // without bytes, and having no source at all, throws DataException. Writer and reader
      // sources are turned into inline bytes and metadata, but unlike ConvertToStreamAndMetadata
      // they stay assigned.
      if(MetaData != null) {
        if(RawData == null) {
          if(OriginalStreamAvailable && !string.IsNullOrEmpty(FileId)) {
            Signal.LoadRawData(false);
          } else if(MetaData.WriteableMSSignalExtractionParameters != null && string.IsNullOrEmpty(FileId)) {
            // Do nothing; special case for MS native signals created in memory
            // For them the metadata hash is enough
          } else {
            throw new DataException();
          }
        }
      } else if(SignalWriter != null) {
        CloneStreamAndMetadataFromWriter(SignalWriter);
      } else if(SignalReader != null) {
        if(OriginalStreamAvailable) {
          var streamAndMetadata = Signal.GetOriginalStreamAndMetadata();
          RawData = streamAndMetadata.Key;
          MetaData = streamAndMetadata.Value;
        } else {
          CloneStreamAndMetadataFromReader();
        }
      } else {
        throw new DataException();
      }
    }

    /// <summary>
    /// Point bytes are hashed into their own digest, which is then written into the main hash. They
    /// are left out only for MS extraction metadata without a FileId, where only metadata and
    /// additional data are hashed.
    /// </summary>
    public void AddToHash(IHashWriter writer) {
      if(MetaData == null || MetaData.WriteableMSSignalExtractionParameters == null ||
         (MetaData != null && !string.IsNullOrEmpty(FileId))) {
        // MS native in memory signal hashes only the metadata for performance reasons
        // If an original file is available hashing it is fast as in memory
        LoadStreamAndMetadataForHash();
        var encodedSignalPoints = RawData;
        var subWriter = new HashWriter(new HashOperationContext(ItemHashMethod.Explicit, writer.Algorithm, writer.Options,
          null, null, writer.IsVerifying));
        subWriter.WriteBytes(encodedSignalPoints);
        byte[] dataPointsHash = subWriter.Complete();
        writer.WriteBytes(dataPointsHash);
      }                                                                                     
      writer.WriteObject(MetaData);
      writer.WriteObject(AdditionalData);
    }

    #endregion // Member functions

    #endregion // Methods
  }
}
