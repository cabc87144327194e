namespace Mivotor.Chromeleon.Data
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using Mivotor.Chromeleon.Common;
	using Mivotor.Chromeleon.Data.Common;
	using Mivotor.Chromeleon.RawData;
	using Mivotor.Common.Serialization;

	/// <summary>
	/// A spectral field (3D field) of an injection: a series of encoded spectra, each with its
	/// retention time. The metadata is stored with the item version, the spectra in the item's raw
	/// file. Spectra are loaded from the raw file in blocks when they are first read; while an
	/// acquisition runs they come from the field's writer. Only the spectra not yet written to the
	/// raw file are sent when the field is saved.
	/// </summary>
	[CmDataContract]
	public partial class SpectralField : DataItem<SpectralFieldData>, ISpectralField, IRawDataItem
	{
		/// <summary>
		/// The number of recently loaded spectra blocks kept in memory; older blocks are released
		/// again (they can be reloaded from the raw file).
		/// </summary>
		internal const int MaxLoadedRanges = 4;

		private SpectralFieldWriter m_Writer;

		/// <summary>
		/// Creates the spectral field that an acquisition writes into.
		/// </summary>
		/// <param name="writer">The writer that receives the acquired spectra.</param>
		/// <param name="injection">The injection.</param>
		public SpectralField(SpectralFieldWriter writer, IInjection injection)
			: base(writer == null ? null : writer.Metadata.Name)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			m_Writer = writer;
			CreateData();
			// Every appended spectrum and every flush marks the field as changed, so that the
			// next save sends the new spectra.
			writer.SpectrumAppended += WriterSpectrumAppended;
			writer.Flushed += WriterFlushed;
			MoveToInternal(-1, injection, ParentChildRelationType.Child);
		}

		/// <summary>
		/// Copies a spectral field with its spectra under a new parent.
		/// </summary>
		public SpectralField(SpectralField field, string name, IParentItem parent)
			: base(field, name)
		{
			using (new PerformanceTimer("SpectralField.Copy", field.ToString(), PerformanceLog))
			using (new UpdateFlagCopyScope(this, field))
			{
				bool wasLoaded = field.DataLoaded;
				CloneData(field);
				CopySpectraFrom(field);
				MoveToInternal(-1, parent, ParentChildRelationType.Child);
				if (!wasLoaded)
				{
					field.DisposeData();
				}
			}
		}

		internal SpectralField(SpectralField field, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo)
			: base(field, id, name, versionInfo)
		{
			using (new PerformanceTimer("SpectralField.Copy", field.ToString(), PerformanceLog))
			using (new UpdateFlagCopyScope(this, field))
			{
				bool wasLoaded = field.DataLoaded;
				CloneData(field);
				CopySpectraFrom(field);
				MoveToInternal(-1, parent, ParentChildRelationType.Child);
				if (!wasLoaded)
				{
					field.DisposeData();
				}
			}
		}

		/// <summary>
		/// Copies the metadata only and attaches the copy to an existing raw file.
		/// </summary>
		internal SpectralField(SpectralField field, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo, string fileIdToAttach)
			: base(field, id, name, versionInfo)
		{
			using (new PerformanceTimer("SpectralField.Copy", field.ToString(), PerformanceLog))
			using (new UpdateFlagCopyScope(this, field))
			{
				CloneData(field);
				MoveToInternal(-1, parent, ParentChildRelationType.Child);
				RawFileDataSource = GetCurrentRawFileDataSource();
				Data.FileSettings.FileId = fileIdToAttach;
				Data.FileSettings.RawFileHash = field.RawFileHash;
			}
		}

		/// <summary>
		/// A version of the field that has never been stored; no data is cloned.
		/// </summary>
		internal SpectralField(SpectralField field, long versionTransactionNumber, IParentItem parent)
			: base(field, versionTransactionNumber)
		{
			using (new PerformanceTimer("SpectralField.Copy", field.ToString(), PerformanceLog))
			{
				MoveToInternal(-1, parent, ParentChildRelationType.Child);
			}
		}

		internal SpectralField(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber, string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
			: base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
		{
		}

		private SpectralField()
			: base(string.Empty)
		{
			CreateData();
		}

		public override string Extension
		{
			get { return "3dfield"; }
		}

		#region ISpectralField
		public ISpectralFieldMetadata Metadata
		{
			get { return Data.Metadata; }
		}

		/// <summary>
		/// The retention times of all spectra (loaded from the raw file when first read).
		/// </summary>
		public List<double> RetentionTimes
		{
			get
			{
				AssureRetentionTimesLoaded();
				return Data.RetentionTimes;
			}
		}

		public byte[] GetSpectrum(int index)
		{
			AssureRetentionTimesLoaded();
			SpectralFieldData data = Data;
			if (index < 0 || index >= data.SpectraData.Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			if (data.SpectraData[index] == null)
			{
				IDataSourceAdapter adapter = RawFileAdapter;
				ValuePair<int> range = adapter.LoadFieldSpectra(this, index);
				RememberLoadedRange(data, range);
			}
			return data.SpectraData[index];
		}

		public IEnumerable<byte[]> GetSpectra(IEnumerable<int> indexes)
		{
			if (indexes == null)
			{
				throw new ArgumentNullException("indexes");
			}

			AssureRetentionTimesLoaded();
			SpectralFieldData data = Data;
			int[] wanted = indexes.ToArray();
			foreach (int index in wanted)
			{
				if (index < 0 || index >= data.SpectraData.Count)
				{
					throw new ArgumentOutOfRangeException("indexes");
				}
			}

			int[] missing = wanted.Where(index => data.SpectraData[index] == null).Distinct().ToArray();
			if (missing.Length > 0)
			{
				DbConnectionAdapter adapter = RawFileAdapter as DbConnectionAdapter;
				if (adapter == null)
				{
					throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadFieldSpectra, this, GetType()));
				}
				int i = 0;
				foreach (byte[] spectrum in adapter.LoadFieldSpectraByIndices(this, missing))
				{
					data.SpectraData[missing[i++]] = spectrum;
				}
			}
			return wanted.Select(index => data.SpectraData[index]).ToList();
		}

		/// <summary>
		/// Appends a spectrum; it is written to the raw file with the next save.
		/// </summary>
		public void AddSpectrum(byte[] data, double retentionTime)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			AssureRetentionTimesLoaded();
			SpectralFieldData fieldData = Data;
			int count = fieldData.RetentionTimes.Count;
			if (count > 0 && retentionTime < fieldData.RetentionTimes[count - 1])
			{
				throw new ArgumentException(ErrorMessages.SpectraRetentionTimesMustBeSortedAscending, "retentionTime");
			}
			fieldData.RetentionTimes.Add(retentionTime);
			fieldData.SpectraData.Add(data);
			SetChanged();
		}

		public ISpectralFieldReader SpectralFieldReader
		{
			get
			{
				SpectralFieldData data = Data;
				if (data.Reader == null)
				{
					data.Reader = SpectralFieldReaderFactory.CreateReader(this);
				}
				return data.Reader;
			}
		}
		#endregion

		#region IRawDataItem
		public IDataSource RawFileDataSource
		{
			get { return Data.RawFileDataSource; }
			set { Data.RawFileDataSource = value; }
		}

		public string FileId
		{
			get { return Data.FileSettings.FileId; }
			set
			{
				if (!string.Equals(value, Data.FileSettings.FileId))
				{
					SetChanged();
					Data.FileSettings.FileId = value;
					OnPropertyChanged("FileId");
				}
			}
		}

		public byte[] RawFileHash
		{
			get { return Data.FileSettings.RawFileHash; }
			set { Data.FileSettings.RawFileHash = value; }
		}

		public bool SkipIntegrityCheck { get; set; }
		#endregion

		#region ISerializableBinaryData
		/// <summary>
		/// Writes all spectra: their count, then each retention time with the length-prefixed
		/// encoded spectrum.
		/// </summary>
		public void WriteBinaryDataTo(BinaryWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			List<double> retentionTimes = RetentionTimes;
			byte[][] spectra = GetSpectra(Enumerable.Range(0, retentionTimes.Count)).ToArray();
			writer.Write(retentionTimes.Count);
			for (int i = 0; i < retentionTimes.Count; i++)
			{
				writer.Write(retentionTimes[i]);
				writer.Write(spectra[i].Length);
				writer.Write(spectra[i]);
			}
		}

		/// <summary>
		/// Replaces the spectra by those written with <see cref="WriteBinaryDataTo"/>; they are
		/// stored in a new raw file with the next save.
		/// </summary>
		public void ReadBinaryDataFrom(BinaryReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			SpectralFieldData data = Data;
			data.InitializeRetentionTimes();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				data.RetentionTimes.Add(reader.ReadDouble());
				int length = reader.ReadInt32();
				data.SpectraData.Add(reader.ReadBytes(length));
			}
			StartNewRawFile(data);
		}
		#endregion

		#region DataItem overrides
		internal override bool CanReload(bool checkRemoteChanges = true)
		{
			// The spectra of a running acquisition exist only in the writer.
			if (m_Writer != null && !Data.Metadata.IsFinished)
			{
				return false;
			}
			return base.CanReload(checkRemoteChanges);
		}

		internal override bool CanUnloadDataAndChildren
		{
			get
			{
				if (m_Writer != null && DataLoaded && !Data.Metadata.IsFinished)
				{
					return false;
				}
				return base.CanUnloadDataAndChildren;
			}
		}

		protected override SpectralFieldData NewData()
		{
			return m_Writer != null ? new SpectralFieldData(m_Writer, this) : new SpectralFieldData(this);
		}

		/// <summary>
		/// The spectra written in the committed transaction stay written.
		/// </summary>
		internal override void CommitStatus()
		{
			base.CommitStatus();
			if (DataLoaded)
			{
				Data.FirstUncommittedSpectrum = Data.FirstUnwrittenSpectrum;
				RawFileDataSource = null;
				if (m_Writer != null && Data.Metadata.IsFinished)
				{
					m_Writer.SpectrumAppended -= WriterSpectrumAppended;
					m_Writer.Flushed -= WriterFlushed;
					m_Writer = null;
				}
			}
		}

		/// <summary>
		/// The spectra written in the rolled back transaction must be written again.
		/// </summary>
		internal override void RollbackStatus()
		{
			bool isReallyNew = Inserted;
			base.RollbackStatus();
			if (DataLoaded)
			{
				Data.FirstUnwrittenSpectrum = Data.FirstUncommittedSpectrum;
				RawFileDataSource = null;
				if (isReallyNew)
				{
					Data.FileSettings.FileId = null;
				}
			}
		}

		internal override DataItem CopyItemNoVersions(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, CopyAborted copyAborted)
		{
			return new SpectralField(this, name, parent);
		}

		protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
		{
			return new SpectralField(this, id, name, parent, versionInfo);
		}

		protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo, string fileIdToAttach)
		{
			return new SpectralField(this, id, name, parent, versionInfo, fileIdToAttach);
		}

		protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
		{
			return new SpectralField(this, versionTransactionNumber, parent);
		}

		/// <summary>
		/// The metadata and the hash of the raw file go into the item hash.
		/// </summary>
		internal override void WriteDataToHashStream(IHashWriter writer)
		{
			base.WriteDataToHashStream(writer);
			writer.WriteObject(Data);

			IDataSourceAdapter adapter = ConnectionAdapter as IDataSourceAdapter;
			if (adapter == null)
			{
				throw new InvalidOperationException();
			}
			adapter.WriteRawDataHashToHashStream(this, writer);
		}

		internal override IDictionary<CopiedItemPath, IList<string>> GetRawFileIds(CopiedItemPath basePath)
		{
			CopiedItemPath path = new CopiedItemPath(basePath, CopiedId, ParentRelation);
			return new Dictionary<CopiedItemPath, IList<string>> { { path, new List<string> { FileId } } };
		}

		internal override HashSet<CopiedItemPath> GetRawDataItemKeys(CopiedItemPath basePath)
		{
			return new HashSet<CopiedItemPath> { new CopiedItemPath(basePath, CopiedId, ParentRelation) };
		}

		protected override bool ShowAuditTrailEntriesOnDelete()
		{
			DataItem parent = Parent as DataItem;
			if (parent != null)
			{
				var oldParent = parent.OldParent;
				return parent.OldParentIsValid && oldParent != null && !oldParent.Deleted;
			}
			return base.ShowAuditTrailEntriesOnDelete();
		}
		#endregion

		#region Writer and raw file
		/// <summary>
		/// The writer of a running acquisition, null otherwise.
		/// </summary>
		internal SpectralFieldWriter Writer
		{
			get { return m_Writer; }
		}

		/// <summary>
		/// Takes the spectra the writer appended since the last call into the data.
		/// </summary>
		internal void CopySpectraFromWriter()
		{
			if (m_Writer == null)
			{
				return;
			}
			SpectralFieldData data = Data;
			lock (m_Writer)
			{
				if (data.RetentionTimes == null)
				{
					data.InitializeRetentionTimes();
				}
				data.CopySpectraFromWriter(m_Writer);
			}
		}

		private IDataSourceAdapter RawFileAdapter
		{
			get
			{
				DataItem rawFileDataSource = (RawFileDataSource ?? GetCurrentRawFileDataSource()) as DataItem;
				IDataSourceAdapter adapter = (rawFileDataSource == null ? ConnectionAdapter : rawFileDataSource.ConnectionAdapter) as IDataSourceAdapter;
				if (adapter == null)
				{
					throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadFieldSpectra, this, GetType()));
				}
				return adapter;
			}
		}

		/// <summary>
		/// Makes sure the retention times (and the slots of the spectra) exist: from the writer
		/// during an acquisition, from the raw file of a stored field, else empty.
		/// </summary>
		private void AssureRetentionTimesLoaded()
		{
			SpectralFieldData data = Data;
			if (m_Writer != null)
			{
				CopySpectraFromWriter();
			}
			else if (data.RetentionTimes == null)
			{
				if (string.IsNullOrEmpty(FileId))
				{
					data.InitializeRetentionTimes();
				}
				else
				{
					RawFileAdapter.LoadSpectraRetentionTimes(this);
				}
			}
		}

		/// <summary>
		/// Keeps the loaded block; the oldest blocks beyond <see cref="MaxLoadedRanges"/> are
		/// released, except spectra that are not in the raw file yet.
		/// </summary>
		private static void RememberLoadedRange(SpectralFieldData data, ValuePair<int> range)
		{
			data.RecentlyUsedRanges.Enqueue(range);
			while (data.RecentlyUsedRanges.Count > MaxLoadedRanges)
			{
				ValuePair<int> oldest = data.RecentlyUsedRanges.Dequeue();
				int end = Math.Min(oldest.Second, data.FirstUnwrittenSpectrum);
				for (int i = oldest.First; i < end; i++)
				{
					data.SpectraData[i] = null;
				}
			}
		}

		private void CopySpectraFrom(SpectralField field)
		{
			List<double> retentionTimes = field.RetentionTimes;
			List<byte[]> spectra = field.GetSpectra(Enumerable.Range(0, retentionTimes.Count)).ToList();
			SpectralFieldData data = Data;
			data.InitializeRetentionTimes();
			data.RetentionTimes.AddRange(retentionTimes);
			data.SpectraData.AddRange(spectra);
			StartNewRawFile(data);
		}

		/// <summary>
		/// The spectra held in the data go into a new raw file with the next save.
		/// </summary>
		private static void StartNewRawFile(SpectralFieldData data)
		{
			data.FileSettings.FileId = null;
			data.FileSettings.RawFileHash = null;
			data.FirstUncommittedSpectrum = 0;
			data.FirstUnwrittenSpectrum = 0;
			data.RecentlyUsedRanges.Clear();
		}

		private void WriterSpectrumAppended(object sender, SpectrumAppendedEventArgs e)
		{
			SetChanged();
		}

		private void WriterFlushed(object sender, EventArgs e)
		{
			SetChanged();
			OnPropertyChanged("Metadata");
		}
		#endregion
	}
}
