/*
 * Maps spectral fields between database rows and the raw file service. Scalar metadata travels
 * through column bindings and an XML metadata column. Spectra and retention times live in a raw
 * file reached through the connection adapter's raw file client. Reading happens in two stages:
 * first all retention times with empty spectrum slots, then blocks of spectra on demand. Writing
 * sends only the spectra from the field's first unwritten index to its end, carries the file
 * transaction id forward and refreshes the stored file hash. The temporary-storage path sends the
 * same range but does not mark it as written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// A CacheItemDataMapper for spectral fields. The metadata comes from the item version row;
  /// the spectra and their retention times are read from and written to the field's raw file
  /// through the raw file service.
  /// </summary>
  internal class SpectralFieldMapper : CacheItemMapper
  {
    /// <summary>
    /// Spectra loaded in one block when the field's file settings name no other number.
    /// </summary>
    internal const int DefaultSpectraPerLoadOperation = 100;

    public SpectralFieldMapper(DbConnectionAdapter connectionAdapter)
      : base(connectionAdapter, typeof(ISpectralField))
    {
      // Each binding maps a column to a property path. SetItemData passes a fresh
      // SpectralFieldMetadata to the base, so paths such as TimeAxis.Min are resolved against that
      // metadata object.
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldTimeAxisMinColumn, "TimeAxis.Min"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldTimeAxisMaxColumn, "TimeAxis.Max"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldTimeAxisUnitColumn, "TimeAxis.Unit"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldTimeAxisQuantityColumn, "TimeAxis.Quantity"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldScanAxisMinColumn, "ScanAxis.Min"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldScanAxisMaxColumn, "ScanAxis.Max"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldScanAxisUnitColumn, "ScanAxis.Unit"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldScanAxisQuantityColumn, "ScanAxis.Quantity"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldSignalAxisMinColumn, "SignalAxis.Min"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldSignalAxisMaxColumn, "SignalAxis.Max"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldSignalAxisUnitColumn, "SignalAxis.Unit"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldSignalAxisQuantityColumn, "SignalAxis.Quantity"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldStepMinColumn, "StepMin"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldStepMaxColumn, "StepMax"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldRawSpectraKindColumn, "RawSpectraKind"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldDetectorDeviceColumn, "DetectorDevice"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldDetectorTypeColumn, "DetectorType"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldDriverIdColumn, "DriverId"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldIsFinishedColumn, "IsFinished"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldIsTimeContinuousColumn, "IsTimeContinuous"));
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldDetectorSerialNumberColumn, "DetectorSerialNumber"));
    }

    #region Overrides
    protected override FileIdentification.FileType RawFileType
    {
      get { return FileIdentification.FileType.SpectraField; }
    }

    protected override FileIdentification.FileTypeEx RawFileTypeEx
    {
      get { return FileIdentification.FileTypeEx.SpectraField; }
    }

    protected override DataColumn FileIdColumn
    {
      get { return DatabaseSchema.SpectralFieldFileIdColumn; }
    }

    protected override IEnumerable<DataColumn> DataColumns
    {
      get
      {
        // The metadata and file id columns are always added. The hash column is added only when
        // the schema has it, the same condition under which SetItemData reads it, so the row
        // always holds every key read there.
        List<DataColumn> columns = base.DataColumns.ToList();
        columns.Add(DatabaseSchema.SpectralFieldMetaDataColumn);
        columns.Add(DatabaseSchema.SpectralFieldFileIdColumn);
        if (SchemaSupportsRawFileHashing)
        {
          columns.Add(DatabaseSchema.SpectralFieldFileHashColumn);
        }
        return columns;
      }
    }

    /// <summary>
    /// The scalar metadata comes from the bound columns. The metadata column holds the whole
    /// metadata (stored under "Metadata") or, in older data vaults, only the hold periods.
    /// </summary>
    protected override void SetItemData(object data, IDictionary<DataColumn, object> resultRow)
    {
      SpectralFieldData fieldData = (SpectralFieldData)data;

      SpectralFieldMetadata metadata = new SpectralFieldMetadata();
      // The bound columns fill this object first. It is kept only when the XML holds no whole
      // Metadata object.
      base.SetItemData(metadata, resultRow);

      string xml = resultRow[DatabaseSchema.SpectralFieldMetaDataColumn] as string;
      if (!string.IsNullOrEmpty(xml))
      {
        XmlDocument document = new XmlDocument();
        document.LoadXml(xml);
        CmDataReader reader = new CmDataReader(document, new[] { typeof(SpectralFieldMetadata), typeof(HoldPeriod) });
        SpectralFieldMetadata stored = reader.Source.ReadKnownObject<SpectralFieldMetadata>("Metadata", false);
        if (stored != null)
        {
          // The stored object replaces the one filled from columns, so the bound column values are
          // not used in this case.
          metadata = stored;
        }
        else
        {
          // Older data stores only the hold periods, and these are added one by one to the
          // metadata filled from the columns.
          List<HoldPeriod> holdPeriods = reader.Source.ReadKnownObject<List<HoldPeriod>>("HoldPeriods", false);
          if (holdPeriods != null)
          {
            foreach (HoldPeriod holdPeriod in holdPeriods)
            {
              metadata.AddHoldPeriod(holdPeriod);
            }
          }
        }
      }
      // The name always comes from the field, whichever source the metadata had.
      metadata.Name = fieldData.SpectralField.Name;
      fieldData.Metadata = metadata;

      fieldData.FileSettings.FileId = resultRow[DatabaseSchema.SpectralFieldFileIdColumn] as string;
      if (SchemaSupportsRawFileHashing)
      {
        fieldData.FileSettings.RawFileHash = resultRow[DatabaseSchema.SpectralFieldFileHashColumn] as byte[];
      }
    }

    public override RawDataRange InsertFileData(IRawDataItem item, string fileId)
    {
      // Insert and update work the same way: only spectra not yet written are appended to the file
      // with the given id.
      return WriteUnsavedSpectra((SpectralField)item, fileId);
    }

    public override RawDataRange UpdateFileData(IRawDataItem item, string fileId)
    {
      return WriteUnsavedSpectra((SpectralField)item, fileId);
    }

    /// <summary>
    /// Sends the spectra that are not in a file yet to the temporary storage of each client.
    /// </summary>
    protected override RawDataRange InsertTempFileData(IRawFileClient fileClient, string dataVaultName, bool redirected, IRawDataItem item, Guid seqId, Guid txnId)
    {
      SpectralField field = (SpectralField)item;
      SpectralFieldData data = PrepareUnsavedSpectra(field);
      // Example: with 40 spectra already written and 55 in memory, spectra 40 to 54 are sent and
      // the range (40, 15) is returned. FirstUnwrittenSpectrum is not moved, so a later file write
      // still sends those spectra.
      int first = data.FirstUnwrittenSpectrum;
      int next = data.SpectraData.Count;
      // When there is nothing new to send, the client is not called at all.
      if (first >= next)
      {
        return RawDataRange.Unspecified;
      }
      fileClient.AddTempSpectra(dataVaultName, seqId, txnId, item.Id, first, GetFileSpectra(data, first, next));
      return new RawDataRange(first, next - first);
    }

    public override void WriteRawDataHashToHashStream(IRawDataItem item, IHashWriter writer)
    {
      if (item == null)
        throw new ArgumentNullException("item");
      if (writer == null)
        throw new ArgumentNullException("writer");

      SpectralField field = (SpectralField)item;
      string fileId = field.FileId;
      // The file id is looked up once and kept in the field's file settings, so later calls find
      // it there.
      if (string.IsNullOrEmpty(fileId))
      {
        fileId = GetRawFileId(item);
        field.Data.FileSettings.FileId = fileId;
      }
      if (string.IsNullOrEmpty(fileId))
      {
        // Without a file there is no raw data to hash.
        throw new NotSupportedException();
      }

      using (new RawFileOperationScope())
      {
        byte[] hash;
        ItemHashMethod neededVersion;
        // The raw file server computes the hash of the file named by the data source and file id,
        // using the writer's algorithm, method and options.
        ConnectionAdapter.RawFileServerClient.GetDataHash(
          new FileIdentification(ConnectionAdapter.DataSourceInfo.Name, fileId, null, RawFileTypeEx),
          writer.Algorithm,
          writer.Method,
          writer.Options,
          writer.SubmitServerVersion,
          writer.IsVerifying,
          RawFileContentType.Default,
          out hash,
          out neededVersion);
        writer.WriteBytes(hash);
        // When verifying, the needed version reported by the server is not passed on to the
        // writer.
        if (!writer.IsVerifying)
        {
          writer.NeedAtLeast(neededVersion);
        }
      }
    }
    #endregion

    #region Loading spectra
    /// <summary>
    /// Reads the retention times of all spectra in the raw file; the spectra themselves are read
    /// later, in blocks. All spectra in the file count as written and committed.
    /// </summary>
    public void LoadRetentionTimes(ISpectralField field)
    {
      SpectralField spectralField = (SpectralField)field;
      SpectralFieldData data = spectralField.Data;
      using (new RawFileOperationScope())
      {
        IRawFileClient client = ConnectionAdapter.RawFileServerClient;
        FileIdentification file = GetFileIdentification(spectralField);
        Guid transactionId = spectralField.FileTransactionId;
        int count = client.GetSpectraCount(file, transactionId);
        // The last index is count - 1, and an empty file skips the call and yields no retention
        // times.
        double[] retentionTimes = count > 0
          ? client.GetSpectraRetentionTimes(file, 0, count - 1, transactionId)
          : new double[0];

        data.InitializeRetentionTimes();
        data.RetentionTimes.AddRange(retentionTimes);
        // One null slot per retention time keeps SpectraData index-aligned with RetentionTimes. A
        // null slot marks a spectrum that is not loaded yet, which is what LoadFieldSpectra looks
        // for.
        data.SpectraData.AddRange(new byte[retentionTimes.Length][]);
        // Everything read from the file counts as already committed and written, so a later write
        // starts after these spectra.
        data.FirstUncommittedSpectrum = retentionTimes.Length;
        data.FirstUnwrittenSpectrum = retentionTimes.Length;
        data.RecentlyUsedRanges.Clear();
      }
    }

    /// <summary>
    /// Loads a block of spectra that holds the required one: it starts at most a fifth of a block
    /// before it and covers the following spectra not loaded yet.
    /// </summary>
    /// <returns>The first and the next-after-last index of the loaded block.</returns>
    public ValuePair<int> LoadFieldSpectra(SpectralField field, int required)
    {
      SpectralFieldData data = field.Data;
      // A setting of zero or less falls back to the default of 100.
      int blockSize = data.FileSettings.SpectraPerLoadOperation > 0
        ? data.FileSettings.SpectraPerLoadOperation
        : DefaultSpectraPerLoadOperation;

      int start = required;
      // Walks back over unloaded spectra, at most blockSize / 5 positions (integer division).
      // Example: with blockSize 100, required 50 and nothing loaded, start ends at 30. A loaded
      // spectrum before required stops the walk earlier.
      while (start > 0 && data.SpectraData[start - 1] == null && required - (start - 1) <= blockSize / 5)
      {
        start--;
      }
      int end = required;
      // Walks forward over unloaded spectra until the block holds blockSize spectra or the list
      // ends. In the example, end reaches 130 if that many spectra exist, giving 100 spectra from
      // 30 to 129.
      while (end < data.SpectraData.Count && data.SpectraData[end] == null && end - start < blockSize)
      {
        end++;
      }

      using (new RawFileOperationScope())
      {
        FileSpectrumData[] spectra = ConnectionAdapter.RawFileServerClient.GetSpectraByIndexRange(
          GetFileIdentification(field), start, end - 1, field.FileTransactionId, true);
        // If the server returns fewer spectra than requested, the remaining slots stay null and
        // still count as not loaded.
        for (int i = 0; i < spectra.Length && start + i < end; i++)
        {
          data.SpectraData[start + i] = spectra[i].Data;
        }
      }
      return new ValuePair<int>(start, end);
    }

    /// <summary>
    /// Loads the spectra of the given indices, in the order given.
    /// </summary>
    public IEnumerable<byte[]> LoadFieldSpectraByIndices(SpectralField field, IEnumerable<int> indices)
    {
      using (new RawFileOperationScope())
      {
        // The indices are materialized once and sent in a single call. The result is built as a
        // list, so enumerating it does not call the server again.
        FileSpectrumData[] spectra = ConnectionAdapter.RawFileServerClient.GetSpectraByIndexes(
          GetFileIdentification(field), indices.ToArray(), field.FileTransactionId, true);
        return spectra.Select(spectrum => spectrum.Data).ToList();
      }
    }
    #endregion

    #region Writing spectra
    /// <summary>
    /// Appends the unwritten spectra to the raw file and moves FirstUnwrittenSpectrum past them.
    /// Returns the range written, or Unspecified when nothing was new.
    /// </summary>
    private RawDataRange WriteUnsavedSpectra(SpectralField field, string fileId)
    {
      SpectralFieldData data = PrepareUnsavedSpectra(field);
      int first = data.FirstUnwrittenSpectrum;
      int next = data.SpectraData.Count;
      if (first >= next)
      {
        return RawDataRange.Unspecified;
      }

      using (new RawFileOperationScope())
      {
        IRawFileClient client = ConnectionAdapter.RawFileServerClient;
        // The file id is stored before the file identification is built from the field.
        field.Data.FileSettings.FileId = fileId;
        FileIdentification file = GetFileIdentification(field);
        Guid transactionId = field.FileTransactionId;
        // The transaction id is passed by reference and written back to the field, so later writes
        // and spectrum reads use the id the server returned.
        client.AddSpectra(file, GetFileSpectra(data, first, next), ref transactionId);
        field.FileTransactionId = transactionId;
        // This advances only after AddSpectra returns; if AddSpectra throws, the same spectra are
        // sent again on the next write.
        data.FirstUnwrittenSpectrum = next;
        // The hash is read back after writing because the file's content has changed.
        data.FileSettings.RawFileHash = client.GetRawFileHash(file);
      }
      return new RawDataRange(first, next - first);
    }

    /// <summary>
    /// Takes over the spectra of a running acquisition and makes sure all spectra to be written
    /// are in memory.
    /// </summary>
    private static SpectralFieldData PrepareUnsavedSpectra(SpectralField field)
    {
      // Copying from the writer first brings the spectra of a running acquisition into
      // SpectraData, so the count the callers take includes them.
      field.CopySpectraFromWriter();
      SpectralFieldData data = field.Data;
      if (data.RetentionTimes == null)
      {
        data.InitializeRetentionTimes();
      }
      return data;
    }

    private static FileSpectrumData[] GetFileSpectra(SpectralFieldData data, int first, int next)
    {
      // Example: first 40 and next 55 give an array of 15, where element 0 pairs retention time 40
      // with spectrum 40. Both lists must hold at least next entries.
      FileSpectrumData[] spectra = new FileSpectrumData[next - first];
      for (int i = first; i < next; i++)
      {
        spectra[i - first] = new FileSpectrumData(data.RetentionTimes[i], data.SpectraData[i]);
      }
      return spectra;
    }

    private FileIdentification GetFileIdentification(SpectralField field)
    {
      return new FileIdentification(ConnectionAdapter.DataSourceInfo.Name, field.FileId, field.RawFileHash, RawFileTypeEx);
    }
    #endregion
  }
}
