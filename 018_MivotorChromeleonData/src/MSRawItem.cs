namespace Mivotor.Chromeleon.Data {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using Mivotor.Chromeleon.Common;
  using Mivotor.Chromeleon.Common.DataTypes;
  using Mivotor.Chromeleon.Common.Services;
  using Mivotor.Chromeleon.Data.Common;
  using Mivotor.Chromeleon.Data.Common.RawFileService;
  using Mivotor.Chromeleon.Data.Exceptions;
  using Mivotor.Chromeleon.Data.Interfaces;
  using ExtractScanOptions = Mivotor.Chromeleon.Data.Interfaces.ExtractScanOptions;
  using Mivotor.Chromeleon.Data.Utilities;
  using Mivotor.Chromeleon.RawData;
  using Mivotor.Common.Serialization;
  using BrimerelFisher.CommonCore.Data.Business;

  /// <summary>
  /// This class is one MS raw file under an injection. Its bytes are either in the raw file store
  /// or, when no store and transaction exist, in a local temporary file.
  /// </summary>
  [CmDataContractAttribute]
  public class MSRawItem : DataItem<MSRawItemData>, IMSRawItem, ISerializableBinaryData, IRawDataItem {
    /// <summary>
    /// Creates a new <see cref="MSRawItem"/> that will be attached to a file afterwards.
    /// This is used by acquisition components, which need to know the file to which the file should be attached.
    /// It will be attached to the given file when the injection, its parent.
    /// </summary>
    ///<param name="fileId">The id of the file to attach.</param>
    /// <param name="creationMetadata">Creation metadata for the MS raw file.</param>
    /// <param name="injection">The injection that will own the new <see cref="MSRawItem"/>.</param>
    /// <exception cref="ArgumentNullException">If any argument is <c>null</c>.</exception>
    /// <exception cref="InvalidOperationException">If the injection is not attached to a datasource.</exception>
    /// <exception cref="ArgumentException">If the specified <paramref name="fileId"/> does not exist.</exception>
    public MSRawItem(string fileId, MSRawCreationMetadata creationMetadata, IInjection injection)
      : base(creationMetadata == null ? null : creationMetadata.Name) {
      if (injection == null) {
        throw new ArgumentNullException("injection");
      } else if (creationMetadata == null) {
        throw new ArgumentNullException("creationMetadata");
      }

      // init data
      CreateData();
      // The item is placed under the injection before the data source is looked up, because the
      // data source is found through the parent chain.
      MoveToInternal(-1, injection, ParentChildRelationType.SignalCollection);
      var dataSource = GetCurrentRawFileDataSource() as DataSource;
      if (dataSource == null) {
        throw new InvalidOperationException("the item is not attached to a datasource");
      }
      // The file id is set before the existence check, because the check reads it from this item.
      AttachToFileId(fileId, dataSource);

      // raw file operations are done in db, where we can use the context of the raw file server
      using (new RawFileOperationScope()) {
        var dataSourceAdapter = dataSource.ConnectionAdapter as IDataSourceAdapter;
        // The file must already exist on the raw file server. This constructor attaches the file
        // and never uploads data.
        bool fileExists = dataSourceAdapter.CheckFileExists(this);
        if (!fileExists) {
          throw new ArgumentException("the specified file does not exist", "fileId");
        }

        // all file operations are done, now write to database
        Data.MetadataWrapper.DatabasePart.Name = creationMetadata.Name;
        MSRawItemMapper.InitMetadataForAcquisition(creationMetadata, Data.MetadataWrapper.DatabasePart);
      }
    }

    /// <summary>
    /// Creates a new <see cref="MSRawItem"/> from a ms raw file.
    /// </summary>
    /// <param name="rawFile">The file, that will be stored in this <see cref="MSRawItem"/>.</param>
    /// <param name="importMetadata">Import metadata for the MS raw file.</param>
    /// <param name="injection">The injection that will own the new <see cref="MSRawItem"/>.</param>
    /// <exception cref="ArgumentNullException">If any argument is <c>null</c>.</exception>
    public MSRawItem(Stream rawFile, MSRawImportMetadata importMetadata, IInjection injection)
      : base(importMetadata == null ? null : importMetadata.Name) {
      if (injection == null) {
        throw new ArgumentNullException("injection");
      } else if (importMetadata == null) {
        throw new ArgumentNullException("importMetadata");
      }

      // init data
      CreateData();
      var metadata = Data.MetadataWrapper;
      metadata.DatabasePart.Name = importMetadata.Name;
      // Finished-file metadata is set before the upload, so the item is never in a recording
      // state. The acquisition constructor instead starts from creation metadata for a file that
      // may still be recorded.
      MSRawItemMapper.InitMetadataForFinishedFile(metadata.DatabasePart);
      MoveToInternal(-1, injection, ParentChildRelationType.SignalCollection);

      // upload file
      UploadMSFile(rawFile);
    }

    /// <summary>
    /// Creates a new local item from an existing one. This is used for copying item or creating a new version of an
    /// existing item.
    /// </summary>
    /// <param name="rawItem">The MS raw item this one should be a copy of.</param>
    /// <param name="name">The name of the new item.</param>
    /// <param name="parent">The parent item.</param>
    public MSRawItem(MSRawItem rawItem, string name, IParentItem parent)
      : base(rawItem, name) {

      using (var sw = new PerformanceTimer("MSRawItem.Copy", rawItem.ToString(), PerformanceLog)) {
        using (var flagScope = new UpdateFlagCopyScope(this, rawItem)) {
          // The source's load state is noted before CloneData, which may load it. If it was not
          // loaded before, its data is released again so the copy leaves the source as it found
          // it.
          bool wasLoaded = rawItem.DataLoaded;
          CloneData(rawItem);
          MoveToInternal(-1, parent, ParentChildRelationType.SignalCollection);
          // The item must be under its new parent before the copy, because the target data source
          // and transaction are found through that parent.
          TryCopyRawData(rawItem);
          if (!wasLoaded)
            rawItem.DisposeData();
        }
      }
    }

    /// <summary>
    /// Copies a <see cref="MSRawItem"/> to a given parent, with a special id and version info.
    /// Used for copies from and to revisions.
    /// </summary>
    /// <param name="rawItem"><see cref="MSRawItem"/> to copy from.</param>
    /// <param name="id">New item id.</param>
    /// <param name="name">New item name.</param>
    /// <param name="parent">New parent item.</param>
    /// <param name="versionInfo">Version info of the new version.</param>
    internal MSRawItem(MSRawItem rawItem, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo)
      : base(rawItem, id, name, versionInfo) {

      using (var sw = new
        PerformanceTimer("MSRawItem.Copy", rawItem.ToString(), PerformanceLog)) {
        using (var flagScope = new UpdateFlagCopyScope(this, rawItem)) {
          bool wasLoaded = rawItem.DataLoaded;
          CloneData(rawItem);
          MoveToInternal(-1, parent, ParentChildRelationType.SignalCollection);
          TryCopyRawData(rawItem);
          if (!wasLoaded)
            rawItem.DisposeData();
        }
      }
    }

    /// <summary>
    /// This copy shares a raw file that already exists instead of copying its bytes, so no raw data
    /// is loaded and the source's load state is left alone.
    /// </summary>
    internal MSRawItem(MSRawItem rawItem, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo, string fileIdToAttach)
      : base(rawItem, id, name, versionInfo) {

      using (var sw = new
        PerformanceTimer("SpectralField.Copy", rawItem.ToString(), PerformanceLog)) {
        using (var flagScope = new UpdateFlagCopyScope(this, rawItem)) {
          CloneData(rawItem);
          MoveToInternal(-1, parent, ParentChildRelationType.SignalCollection);
          var dataSource = GetCurrentRawFileDataSource();
          AttachToFileId(fileIdToAttach, dataSource);
        }
      }
    }

    /// <summary>
    /// Copies a <see cref="MSRawItem"/> to a given parent. Used when copying from version table for restore purposes.
    /// </summary>
    /// <param name="parent">New parent item.</param>
    /// <param name="versionTransactionNumber">Transaction where "copied" item has been written to the database.</param>
    internal MSRawItem(MSRawItem rawItem, long versionTransactionNumber, IParentItem parent)
      : base(rawItem, versionTransactionNumber) {

      using (var sw = new
        PerformanceTimer("SpectralField.Copy", rawItem.ToString(), PerformanceLog)) {
        // Unlike the other copy constructors, this one uses no update flag copy scope.
        var wasLoaded = rawItem.DataLoaded;
        CloneData(rawItem);
        MoveToInternal(-1, parent, ParentChildRelationType.SignalCollection);
        TryCopyRawData(rawItem);
        if (!wasLoaded)
          rawItem.DisposeData();
      }
    }

    /// <summary>
    /// This constructor is used for items loaded from the cache. It creates no data and moves no
    /// raw file.
    /// </summary>
    internal MSRawItem(ItemCache cache, Guid id, Guid copiedId,
                      long versionTransactionNumber, string name,
                      IParentItem parent, int relativeId, ParentChildRelationType relationType)
      : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType) {
    }

    /// <summary>
    /// Initializes an empty MS raw item for wrapping database query results. So basically returns a MSRawItem in its
    /// initial state: not really initialized, no children, no metadata. After <see cref="DataItem.WrapValues"/> is
    /// called we will have the metadata set.
    /// </summary>
    private MSRawItem()
      : base(string.Empty) {

      // Only the data object is created here. The metadata is set later when the query results are
      // wrapped.
      CreateData();
    }

    /// <summary>
    /// Gets the file extension that will be used if a file is exported from the raw item.
    /// </summary>
    public override string Extension { get { return "xraw"; } }

    public override Version MinimumTypeVersion {
      get { return SchemaVersions.VersionWithMSRawItem; }
    }

    internal override void CheckIfOutdatedImplementation() {
      base.CheckIfOutdatedImplementation();

      // if the item is not finished, it might still be recorded, so if it was loaded we must reset metadata.
      if (DataLoaded && !Deleted &&
          IsCurrentVersion && !Metadata.IsFinished) {
        // Only the file part of the metadata is reset. The database part stays, and the file part
        // is read again from the growing file.
        Data.MetadataWrapper.ResetFilePart();
      }
    }

    protected override MSRawItemData NewData() {
      return new MSRawItemData(this);
    }

    protected override void ReloadImplementation(ItemReloadOptions options) {
      // an unfinished file might still be recorded, so its data must be reloaded in any case
      if ((options & ItemReloadOptions.ForceReload) == 0 && IsCurrentVersion && !Metadata.IsFinished) {
        options |= ItemReloadOptions.ForceReload;
      }
      base.ReloadImplementation(options);
      foreach (GhostSignal ghostSignal in GetGhostChildren(options)) {
        ghostSignal.ReloadImplementation(options);
      }
      // On a recursive reload, signals of the injection that were extracted from MS data are
      // reloaded too, because they depend on this raw file.
      if ((options & ItemReloadOptions.Recursive) != 0) {
        var injection = (IInjection)Parent;
        foreach (ISignal signal in injection.Signals) {
          if (signal.Metadata.MSSignalExtractionParameters != null) {
            signal.Reload(options);
          }
        }
      }
    }

    protected override void OnReloaded(ItemList containingList, ItemReloadOptions options) {
      base.OnReloaded(containingList, options);
      foreach (GhostSignal ghostSignal in GetGhostChildren(options)) {
        ghostSignal.OnReloaded();
      }
    }

    internal override void CommitStatus() {
      base.CommitStatus();
      // Status from recording process is now final
      if (DataLoaded) {
        // After commit, the write positions of the recording process are no longer needed, and the
        // current finished state becomes the baseline for the next check. Clearing
        // RawFileDataSource makes later operations look up the data source again.
        Data.FirstWrittenFilePosition = -1;
        Data.LastWrittenFilePosition = -1;
        Data.WasFinishedBefore = Data.MetadataWrapper.IsFinished;
        RawFileDataSource = null;
      }
    }

    internal override void RollbackStatus() {
      base.RollbackStatus();

      // Reset progress information from recording process.
      if (DataLoaded) {
        // Rollback discards the recording progress in the same way as commit, so both paths leave
        // the same reset state.
        Data.FirstWrittenFilePosition = -1;
        Data.LastWrittenFilePosition = -1;
        Data.WasFinishedBefore = Data.MetadataWrapper.IsFinished;
        RawFileDataSource = null;
      }
    }

    internal override DataItem CopyItemNoVersions(IParentItem parent,
                                                   string name,
                                                   Predicate<IDataItem> copyChild,
                                                   CopyProgressCallback progressCallback,
                                                   CopyAborted copyAborted) {
      return new MSRawItem(this, name, parent);
    }

    /// <summary>
    /// Copies the DataItem to a new location but with a different id. Used for copies from and to revisions and for
    /// writing the versioned items.
    /// </summary>
    /// <param name="id">New item id.</param>
    /// <param name="parent">New parent item.</param>
    /// <param name="name">New item name.</param>
    /// <param name="versionInfo">Version info of the new version.</param>
    /// <returns>A new MSRawItem.</returns>
    protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo) {
      return new MSRawItem(this, id, name, parent, versionInfo);
    }

    protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name,
                       IDataItemVersionInfo versionInfo, string fileIdToAttach) {
      return new MSRawItem(this, id, name, parent, versionInfo, fileIdToAttach);
    }

    protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent) {
      return new MSRawItem(this, versionTransactionNumber, parent);
    }

    internal override void WriteDataToHashStream(IHashWriter writer) {
      base.WriteDataToHashStream(writer);
      // write metadata to syncronized hash
      writer.WriteObject(Data);
      // The raw file hash can only be added through the data source adapter. Without one, the item
      // cannot be hashed at all, because metadata alone would not cover the file.
      var adapter = ConnectionAdapter as IDataSourceAdapter;
      if (adapter == null) {
        throw new InvalidOperationException();
      }
      // write xraw file hash to syncronized hash
      adapter.WriteRawDataHashToHashStream(this, writer);
    }

    internal override IDictionary<CopiedItemPath, IList<string>> GetRawFileIds(CopiedItemPath basePath) {
      var path = new CopiedItemPath(basePath, CopiedId, ParentRelation);

      // An MS raw item has exactly one raw file, so the map holds one path with a single file id.
      // That id is null if no file is attached yet.
      return
        new Dictionary<CopiedItemPath, IList<string>>
        { { path, new List<string> { FileId } } };
    }

    internal override HashSet<CopiedItemPath> GetRawDataItemKeys(CopiedItemPath basePath) {
      var path =
        new CopiedItemPath(basePath, CopiedId, ParentRelation);

      return new HashSet<CopiedItemPath>() { path };
    }

    protected override bool ShowAuditTrailEntriesOnDelete() {
      // When the parent is itself being moved or deleted, entries are shown only if its old parent
      // is valid and not deleted.
      var parentItem = Parent as DataItem;
      if (parentItem != null) {
        var oldParent = parentItem.OldParent;
        return parentItem.OldParentIsValid && oldParent != null && !oldParent.Deleted;
      }
      return base.ShowAuditTrailEntriesOnDelete();
    }

    public IDataSource RawFileDataSource {
      get { return Data.RawFileDataSource; }
      set { Data.RawFileDataSource = value; }
    }

    public string FileId {
      get { return Data.FileId; }
      set { Data.FileId = value; }
    }

    public byte[] RawFileHash {
      get { return Data.RawFileHash; }
      set { Data.RawFileHash = value; }
    }

    public bool SkipIntegrityCheck { get; set; }

    public void WriteBinaryDataTo(BinaryWriter writer) {
      if (writer == null) {
        throw new ArgumentNullException("writer");
      }
      using (new RawFileOperationScope()) {
        using (var stream = DownloadMSFile()) {
          stream.CopyTo(writer.BaseStream);
        }
      }
    }

    public void ReadBinaryDataFrom(BinaryReader reader) {
      if (reader == null) {
        throw new ArgumentNullException("reader");
      }
      var inStream = reader.BaseStream;
      IDataSource rawFileDataSource = GetCurrentRawFileDataSource();
      // The data goes to the store only when a raw file data source and a transaction both exist.
      // Otherwise it goes to a local temporary file that every read method checks first.
      if (rawFileDataSource != null && Transaction != null) {
        MoveRawDataToFile(inStream, rawFileDataSource);
      }
      else {
        MoveRawDataToTempFile(inStream);
      }
    }

    public bool HasMSDetector {
      get { return FileHeader.HasMSDetector; }
    }

    public IMSFileHeader FileHeader {
      get { return Data.MetadataWrapper.FileHeader; }
    }

    public List<double> RetentionTimes {
      get { return FileHeader.RetentionTimes; }
    }

    public bool IsMCA {
      get { return FileHeader.IsMCA; }
    }

    /// <summary>
    /// Retention times are indexed from zero, but scans are numbered from one. For example, if the
    /// index found is 1, the result is scan 2.
    /// </summary>
    public int ScanNumberAtOrBefore(double time) {
      var retentionTimes = RetentionTimes;
      int index = SpectralFieldReader.IndexAtOrBefore(retentionTimes, time);
      // scan numbers are one based
      return index + 1;
    }

    public int ScanNumberAtOrAfter(double time) {
      var retentionTimes = RetentionTimes;
      int index = SpectralFieldReader.IndexAtOrAfter(retentionTimes, time);
      // scan numbers are one based
      return index + 1;
    }

    public IMSRawMetadata Metadata {
      get { return Data.MetadataWrapper; }
    }

    public IList<IMassSpectrum> GetSpectra(string scanFilter) {
      return GetSpectra(scanFilter, ExtractScanOptions.None);
    }

    public IList<IMassSpectrum> GetSpectra(string scanFilter, ExtractScanOptions extractOption) {
      // While a temporary file exists it takes precedence over the data source. Each read opens
      // the file again through the delegate, so no handle is kept between calls.
      if (Data.TempFileInfo != null) {
        string filePath = Data.TempFileInfo.FullName;
        return ClientAccessToMSFile.ExtractScans(FileHeader, scanFilter, extractOption,
                                                 () => RawDataAccess.OpenFile(filePath));
      }
      var adapter = ConnectionAdapter as IDataSourceAdapter;
      return adapter.ExtractScans(this, scanFilter, extractOption);
    }

    public IMassSpectrum GetSpectrum(int scanNumber) {
      return GetSpectrum(scanNumber, ExtractScanOptions.None);
    }

    public IMassSpectrum GetSpectrum(int scanNumber, ExtractScanOptions extractOption) {
      // A single scan number is passed as a one-element list, and the only result is returned.
      return GetSpectraByScanNumber(new[] { scanNumber }, extractOption)[0];
    }

    public IList<IMassSpectrum> GetSpectraByScanNumber(IEnumerable<int> scanNumbers) {
      return GetSpectraByScanNumber(scanNumbers, ExtractScanOptions.None);
    }

    public IMassSpectrum GetAverageSpectrum(Mivotor.Chromeleon.Common.DataTypes.IRange<int> scanNumberRange, string filter, MassOptions massOptions,
                                            double delayTime) {
      if (Data.TempFileInfo != null) {
        string filePath = Data.TempFileInfo.FullName;
        return ClientAccessToMSFile.ExtractAverageScan(FileHeader, scanNumberRange, filter, massOptions, delayTime,
                                                       () => RawDataAccess.OpenFile(filePath));
      }
      var adapter = ConnectionAdapter as IDataSourceAdapter;
      return adapter.ExtractAverageScan(this, scanNumberRange, filter, massOptions, delayTime);
    }

    public IMassSpectrum GetAverageSpectrum(IEnumerable<int> scanNumbers, double delayTime) {
      if (Data.TempFileInfo != null) {
        string filePath = Data.TempFileInfo.FullName;
        return ClientAccessToMSFile.ExtractAverageScan(FileHeader, scanNumbers, delayTime,
                                                       () => RawDataAccess.OpenFile(filePath));
      }
      var adapter = ConnectionAdapter as IDataSourceAdapter;
      return adapter.ExtractAverageScan(this, scanNumbers, delayTime);
    }

    public IList<IMassSpectrum> GetSpectraByScanNumber(IEnumerable<int> scanNumbers, ExtractScanOptions extractOption) {
      if (Data.TempFileInfo != null) {
        string filePath = Data.TempFileInfo.FullName;
        return ClientAccessToMSFile.ExtractScans(FileHeader, scanNumbers, extractOption,
                                                 () => RawDataAccess.OpenFile(filePath));
      }
      var adapter = ConnectionAdapter as IDataSourceAdapter;
      return adapter.ExtractScans(this, scanNumbers, extractOption);
    }

    public IMassSpectrum GetNearestSpectrum(string scanFilter, double time, double lowerLimit, double upperLimit,
                                            ExtractScanOptions options) {
      if (Data.TempFileInfo != null) {
        string filePath = Data.TempFileInfo.FullName;
        return ClientAccessToMSFile.ExtractNearestScan(FileHeader, scanFilter, time, lowerLimit, upperLimit, options,
                                                       () => RawDataAccess.OpenFile(filePath));
      }
      var adapter = ConnectionAdapter as IDataSourceAdapter;
      return adapter.ExtractNearestScan(this, scanFilter, time, lowerLimit, upperLimit, options);
    }

    public ISignal TryGetSignal(string channelName) {
      return Cache.MSAccessor.TryGetSignal(this, channelName);
    }

    public ISignal TryGetSignal(IMSSignalExtractionParameters parameters) {
      return Cache.MSAccessor.TryGetSignal(this, parameters);
    }

    public ISignal TryGetSignal(IMSSignalExtractionParameters parameters, ISmoothingParameters smoothingParameters) {
      return Cache.MSAccessor.TryGetSignal(this, parameters, smoothingParameters);
    }

    public ISignal GetOrCreateSignal(string channelName, IMSSignalExtractionParameters parameters,
                                     ISmoothingParameters smoothing) {
      return Cache.MSAccessor.GetOrCreateSignal(this, channelName, parameters, smoothing);
    }

    public ISignal GetOrCreateSignal(string channelName, IMSSignalExtractionParameters parameters,
                                     ISmoothingParameters smoothing, MatchMode matchMode) {
      return Cache.MSAccessor.GetOrCreateSignal(this, channelName, parameters, smoothing, matchMode);
    }

    public ISignal GetOrCreateSignal(IMSSignalExtractionParameters parameters, ISmoothingParameters smoothing) {
      return Cache.MSAccessor.GetOrCreateSignal(this, parameters, smoothing);
    }

    public ISignal GetOrCreateSignal(Guid componentCopiedId, Guid traceId, IMSSignalExtractionParameters parameters,
                                     ISmoothingParameters smoothing) {
      return Cache.MSAccessor.GetOrCreateSignal(this, componentCopiedId, traceId, parameters, smoothing);
    }

    public void PreloadXicSignals(IEnumerable<IChannel> channelList, bool loadOnlyIfChromatogramRequiresSignal = false) {
      Cache.MSAccessor.PreloadXicSignals(this, channelList, loadOnlyIfChromatogramRequiresSignal);
    }

    public IStatusLog GetStatusLog() {
      if (Data.TempFileInfo != null) {
        string filePath = Data.TempFileInfo.FullName;
        return ClientAccessToMSFile.GetStatusLog(FileHeader, () => RawDataAccess.OpenFile(filePath));
      }
      var adapter = ConnectionAdapter as IDataSourceAdapter;
      return adapter.GetStatusLog(this);
    }

    public ITuneData GetTuneData() {
      if (Data.TempFileInfo != null) {
        string filePath = Data.TempFileInfo.FullName;
        return ClientAccessToMSFile.GetTuneData(FileHeader, () => RawDataAccess.OpenFile(filePath));
      }
      var adapter = ConnectionAdapter as IDataSourceAdapter;
      return adapter.GetTuneData(this);
    }

    public IList<string> GetInstrumentMethods() {
      if (Data.TempFileInfo != null) {
        string filePath = Data.TempFileInfo.FullName;
        return ClientAccessToMSFile.GetInstrumentMethods(FileHeader, () => RawDataAccess.OpenFile(filePath));
      }
      var adapter = ConnectionAdapter as IDataSourceAdapter;
      return adapter.GetInstrumentMethods(this);
    }

    public IList<ScanStatistics> GetScanStatistics(IEnumerable<int> scanNumbers) {
      if (Data.TempFileInfo != null) {
        string filePath = Data.TempFileInfo.FullName;
        return ClientAccessToMSFile.ExtractScanStatistics(FileHeader, scanNumbers,
                                                          () => RawDataAccess.OpenFile(filePath));
      }
      var adapter = ConnectionAdapter as IDataSourceAdapter;
      return adapter.ExtractScanStatistics(this, scanNumbers);
    }

    private IEnumerable<GhostSignal> GetGhostChildren(ItemReloadOptions options) {
      // Ghost signals are only visited on recursive reloads. Otherwise an empty sequence is
      // returned.
      if ((options & ItemReloadOptions.Recursive) == 0) {
        return Enumerable.Empty<GhostSignal>();
      }
      return Cache.MSAccessor.GetLoadedSignalsOf(this);
    }

    private void UploadMSFile(Stream inputStream) {
      IDataSource rawFileDataSource = GetCurrentRawFileDataSource();
      // The same rule applies here: both a data source and a transaction are needed to write to
      // the store, or else a temporary file is used.
      if (rawFileDataSource != null && Transaction != null) {
        MoveRawDataToFile(inputStream, rawFileDataSource);
      }
      else {
        MoveRawDataToTempFile(inputStream);
      }
    }

    internal Stream DownloadMSFile() {
      // there could be still a temp file. Return that one then.
      if (Data.TempFileInfo != null) {
        // The temporary file is opened with wide sharing so that other readers, and a later writer
        // or delete, are not blocked while this stream is open.
        return Data.TempFileInfo.Open(FileMode.Open,
                                      FileAccess.Read,
                                      FileShare.Read | FileShare.Write | FileShare.Delete);
      }

      var dataSource = GetCurrentRawFileDataSource() as DataSource;
      if (dataSource == null) {
        throw new InvalidOperationException("the item is not attached to a datasource");
      }
      var dataSourceAdapter = dataSource.ConnectionAdapter as IDataSourceAdapter;
      return dataSourceAdapter.LoadMSRawData(this);
    }

    private void TryCopyRawData(MSRawItem sourceItem) {
      var dataSource = sourceItem.GetCurrentRawFileDataSource() as DataSource;
      if (dataSource == null) {
        throw new InvalidOperationException(string.Format("the item '{0}' is not attached to a datasource", sourceItem));
      }
      using (new RawFileOperationScope()) {
        try {
          // The source file is read only to be copied, so its integrity check is skipped for this
          // read. The finally block turns the check back on even if loading or uploading throws.
          sourceItem.SkipIntegrityCheck = true;
          var dataSourceAdapter = dataSource.ConnectionAdapter as IDataSourceAdapter;
          using (var stream = dataSourceAdapter.LoadMSRawData(sourceItem)) {
          var rawFileDataSource = GetCurrentRawFileDataSource();
          if (rawFileDataSource != null && Transaction != null) {
            MoveRawDataToFile(stream, rawFileDataSource);
            // The hash is taken over only when the data went to the store. A temporary file copy
            // keeps no hash.
            RawFileHash = sourceItem.RawFileHash;
          }
          else {
            MoveRawDataToTempFile(stream);
          }
          }
        }
        finally {
          sourceItem.SkipIntegrityCheck = false;
        }
      }
    }

    /// <summary>
    /// Attach spectral field file from server file system.
    /// </summary>
    private void AttachToFileId(string fileId, IDataSource rawFileDataSource) {
      RawFileDataSource = rawFileDataSource;
      FileId = fileId;
    }

    private void MoveRawDataToFile(Stream inStream, IDataSource rawFileDataSource) {
      using (new RawFileOperationScope()) {
        // This is set before any upload so that later reads and hashing of this item use the same
        // data source.
        RawFileDataSource = rawFileDataSource;

        // here we have to get the data source via the parameter, because it is still not attached to database
        // and GetCurrentDataSource cannot be used
        var dataSource = rawFileDataSource as DataItem;
        // The item is not yet attached to the database at this point, so the adapter comes from
        // the data source passed in, not from the item itself.
        var db = dataSource.ConnectionAdapter as DbConnectionAdapter;
        db.CheckWriteCompatibility(this);

        var redirectionType = RedirectionExtensions.GetRedirectionType(this);
        // Replicated items are not written to the raw file directly. The data goes into the
        // replication queue with the redirected item id and the current transaction id. A
        // replicated original item is also uploaded to the data vault its redirect info points to.
        if (redirectionType == RedirectionType.ReplicatedOriginalItem ||
            redirectionType == RedirectionType.ReplicatedRemoteXVaultItem) {
          // first, upload to original sequence content in the replication queue
          var transaction = CacheTransaction;
          // first test if a valid redirect info is present
          if (Sequence == null || Sequence.RedirectInfo == null) {
            // Replicated uploads need the sequence's redirect info to find the target item id.
            // Without it there is nowhere to send the data.
            throw new InvalidOperationException();
          }
          var redirectInfo = Sequence.RedirectInfo;
          // at server the temp mark can be set unconditionally
          // this value causes also the server BusinessTransaction to execute the appropriate Rollback
          var rawFileServerClient = db.RawFileServerClient;
          // This flag is set before any upload starts, so a failure part way through still leaves
          // the transaction marked as holding sent temporary raw data.
          transaction.ContainsSentTempRawData = true;
          if (redirectionType == RedirectionType.ReplicatedOriginalItem) {
            // remote item
            var redirectUrl = redirectInfo.RedirectUrl.GetDataVaultUrl();
            var redirectedDataSource = ItemCache.GetItem(redirectUrl) as DataSource;
            var redirectDb = redirectedDataSource.DataSourceAdapter as DbConnectionAdapter;
            redirectDb.CheckWriteCompatibility(this);
            var redirectedRawFileServerClient = redirectDb.RawFileServerClient;
            redirectDb.InsertTempMSRawData(redirectedRawFileServerClient,
                                           redirectedDataSource.Name,
                                           this,
                                           inStream,
                                           redirectInfo.RedirectedItemId,
                                           transaction.Id);
            // The same stream has just been read to its end by the upload to the redirected data
            // vault, so it is rewound to send the whole file again to the local replication queue.
            // Without the rewind, the second upload would send nothing.
            inStream.Seek(0, SeekOrigin.Begin);
          }

          // now upload to replication queue
          db.InsertTempMSRawData(rawFileServerClient,
                                 DataSource.Name,
                                 this,
                                 inStream,
                                 redirectInfo.RedirectedItemId,
                                 transaction.Id);
        }
        else {
          // if there is no file id, a new raw file will be created. Otherwise the raw file will be overwritten
          if (Data.FileId == null) {
            Data.FileId = db.CreateRawDataFile(this);
          }
          db.InsertMSRawData(this, inStream);
        }
      }
    }

    private void MoveRawDataToTempFile(Stream inStream) {
      string tempFileName;
      try {
        // GetTempFileName creates an empty file, so the file is opened with Open, not Create. IO
        // failures from creating or filling it are wrapped in a DataException.
        tempFileName = System.IO.Path.GetTempFileName();
        using (var fileStream = new FileStream(tempFileName, FileMode.Open, FileAccess.Write, FileShare.ReadWrite)) {
          inStream.CopyTo(fileStream);
        }
      }
      catch (IOException e) {
        throw new DataException(ErrorMessages.CannotCreateTempFile, e);
      }
      // The file info is only stored once the copy has finished, so a failed copy never leaves a
      // half-written temporary file set on the item.
      Data.TempFileInfo = new FileInfo(tempFileName);
    }

    internal MSFileHeader LoadFileHeader() {
      if (Data.TempFileInfo != null) {
        string filePath = Data.TempFileInfo.FullName;
        return ClientAccessToMSFile.LoadFileHeader(() => RawDataAccess.OpenFile(filePath));
      }

      IDataSourceAdapter adapter = ConnectionAdapter as IDataSourceAdapter;
      return adapter.LoadFileHeader(this);
    }
  }
}
