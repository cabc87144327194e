using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data {
  /// <summary>
  /// Used to serialize <see cref="SpectralField"/> properties not stored in <see cref="DataItem"/> and <see cref="ItemData"/>.
  /// </summary>
  [CmDataContract]
  public class SpectralFieldData : ItemData, IHashable {
    #region Fields

    /// <summary>
    /// Optional source of spectra; a copy never takes over the reader of its original.
    /// </summary>
    private ISpectralFieldReader m_Reader;
    [CmDataMember(MemberName = @"Metadata")]
    private SpectralFieldMetadata m_Metadata;
    private List<Double> m_RetentionTimes;
    private List<byte[]> m_SpectraData;
    /// <summary>
    /// Created once per instance and never replaced.
    /// </summary>
    private readonly Queue<ValuePair<int>> m_RecentlyUsedRanges;
    private SpectralFieldFileSettings m_FileSettings;
    private IDataSource m_RawFileDataSource;

    #endregion // Fields

    #region Constructor

    /// <summary>
    /// Constructor needed for deserialization.
    /// </summary>
    /// <param name="item">Attached data item.</param>
    public SpectralFieldData(DataItem item)
      : base(item) {
      m_Reader = null;
      m_Metadata = new SpectralFieldMetadata();
      m_RecentlyUsedRanges = new Queue<ValuePair<int>>();
      m_FileSettings = new SpectralFieldFileSettings();
      // -1 means that no spectrum has been exported yet.
      FirstWrittenSpectrum = -1;
      LastWrittenSpectrum = -1;
    }

    internal SpectralFieldData(SpectralFieldWriter writer, DataItem item)
      : base(item) {
      if(writer == null) {
        throw new ArgumentNullException(@"writer");
      }
      m_Reader = null;
      m_Metadata = writer.Metadata as SpectralFieldMetadata;
      // The lists start empty, so CopySpectraFromWriter can append to them at once.
      InitializeRetentionTimes();
      m_RecentlyUsedRanges = new Queue<ValuePair<int>>();
      m_FileSettings = new SpectralFieldFileSettings();
      FirstWrittenSpectrum = -1;
      LastWrittenSpectrum = -1;
    }

    /// <summary>
    /// Copy constructor for use when copying items with a new item attached.
    /// </summary>
    /// <param name="data">Data to copy.</param>
    /// <param name="item">Attached data item.</param>
    internal SpectralFieldData(SpectralFieldData data, DataItem item)
      : base(data, item) {
      m_Reader = null; // Not copied
      // The metadata is cloned so that the copy and the original never share an instance.
      m_Metadata = data.m_Metadata.Clone() as SpectralFieldMetadata;
      InitializeRetentionTimes();
      m_RecentlyUsedRanges = new Queue<ValuePair<int>>();
      m_FileSettings = new SpectralFieldFileSettings();
      FirstWrittenSpectrum = -1;
      LastWrittenSpectrum = -1;
    }

    #endregion // Constructor

    #region Properties

    internal SpectralFieldMetadata Metadata {
      get { return m_Metadata; }
      set {
        if(value == null) {
          throw new ArgumentNullException(@"value");
        }
        m_Metadata = value;
      }
    }

    internal ISpectralFieldReader Reader {
      get { return m_Reader; }
      set {
        if(value == null) {
          throw new ArgumentNullException(@"value");
        }
        m_Reader = value;
      }
    }

    /// <summary>
    /// Returns null if it was not initialized before.
    /// </summary>
    internal List<Double> RetentionTimes {
      get { return m_RetentionTimes; }
    }

    /// <summary>
    /// Returns null if it was not initialized before.
    /// </summary>
    internal List<byte[]> SpectraData {
      get { return m_SpectraData; }
    }

    /// <summary>
    /// Both lists are created and cleared together, so one index refers to the same spectrum in
    /// each.
    /// </summary>
    internal void InitializeRetentionTimes() {
      m_RetentionTimes = new List<Double>();
      m_SpectraData = new List<byte[]>();
    }

    internal void RemoveRetentionTimes() {
      m_RetentionTimes = null;
      m_SpectraData = null;
    }

    internal int FirstUncommittedSpectrum { get; set; }

    internal int FirstUnwrittenSpectrum { get; set; }

    /// <summary>
    /// Denotes whether the first unwritten spectrum has already been exported in the current cycle, or whether it is currently exported in another thread.
    /// Within the concurrent dictionary of a spectral field, it guarantees that a replication-1 key always has a replication-2 counterpart by adding the
    /// counterpart in a strict 1,2-1,2-alternating order.
    /// </summary>
    internal int FirstUnwrittenSpectrumReplication { get; set; }

    /// <summary>
    /// The index of the first spectrum to be exported to .csdf.
    /// -1, if no spectrum has been exported, yet.
    /// </summary>
    internal long FirstWrittenSpectrum { get; set; }

    /// <summary>
    /// The index of the last spectrum to be exported to .csdf.
    /// -1, if no spectrum has been exported, yet.
    /// </summary>
    internal long LastWrittenSpectrum { get; set; }

    internal Queue<ValuePair<int>> RecentlyUsedRanges { get { return m_RecentlyUsedRanges; } }

    internal SpectralField SpectralField {
      get { return Item as SpectralField; }
    }

    internal IDataSource RawFileDataSource { get { return m_RawFileDataSource; } set { m_RawFileDataSource = value; } }

    internal SpectralFieldFileSettings FileSettings {
      get { return m_FileSettings; }
      set { m_FileSettings = value; }
    }

    #endregion // Properties

    #region Methods

    internal override ItemData Copy(DataItem newItem) {
      return new SpectralFieldData(this, newItem);
    }

    /// <summary>
    /// Items that have been written in the writer but not exported in the created .csdf 
    /// Call from within locked frases only
    /// </summary>
    internal void CopySpectraFromWriter(SpectralFieldWriter writer) {
      // Appends only the spectra after the ones already held. Each spectrum's encoded bytes are
      // cleared in the writer once copied, so it keeps just one copy in memory. The lists must
      // first be set up with InitializeRetentionTimes.
      if(SpectraData.Count < writer.SpectrumCount) { // Just writing a few unwritten spectra from the writer, no need to overwrite everything all over again 
        for(int i = SpectraData.Count; i < writer.SpectrumCount; i++) {
          RetentionTimes.Add(writer.RawSpectra[i].RetentionTime);
          SpectraData.Add(writer.RawSpectra[i].EncodedSpectrum());
          writer.RawSpectra[i].ClearEncodedSpectrum();
        }
      }
    }

    /// <summary>
    /// For the use of <see cref="Mivotor.DataAccess.HashHelper" /> class only.
    /// </summary>
    public void AddToHash(IHashWriter writer) {
      // Only the metadata goes into the hash; the spectra do not.
      var fullMetadata = Metadata;
      writer.WriteObject(fullMetadata);
    }

    #endregion // Methods
  }
}
