namespace Mivotor.Chromeleon.Data
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using Mivotor.Chromeleon.Common;
	using Mivotor.Chromeleon.Common.UserManagement.Data;
	using Mivotor.Chromeleon.Common.UserManagement.Logon;
	using Mivotor.Chromeleon.Data.Common;
	using Mivotor.Chromeleon.RawData;
	using Mivotor.Common.Serialization;

	#region Public API

	/// <summary>
	/// Signal module that implements the ISignal data contract.
	/// </summary>
	[CmDataContract]
	public class Signal : ParentItem<SignalData>, ISignal, IChromatogramContext, IRawDataItem
	{
		/// <summary>
		/// Serialization condition used when whole signal data have to be serialized
		/// (for example for exchange between data vaults).
		/// </summary>
		public const string SerializeWholeSignal = "SerializeWholeSignal";

		/// <summary>
		/// The Signal type version written to the database if additional data is available.
		/// </summary>
		internal static readonly Version TypeVersionWithAdditionalData = SchemaVersions.VersionWithSignalAdditionalData;

		/// <summary>
		/// Initializes a new instance of the <see cref="Signal"/> class.
		/// Used to save original signal data from MS legacy instruments before processing.
		/// </summary>
		/// <param name="injection">The injection.</param>
		/// <param name="ghostSignal">The source signal.</param>
		internal Signal(IInjection injection, GhostSignal ghostSignal)
			: base(ghostSignal.Name)
		{
			// The reader's metadata is copied so that the user name can be stamped on the copy.
			// The reader is then pointed at that same copy, so reader and signal share one
			// metadata object.
			CreateData();
			// This constructor expects an MS reader. With any other reader type the cast gives
			// null and the next line throws.
			var reader = ghostSignal.SignalReader as MSSignalReader;
			Data.MetaData = new Mivotor.Chromeleon.RawData.SignalMetadata(reader.Metadata);
			if (LogonData.IsLoggedOn)
			{
				Data.MetaData.User = LogonData.LoggedOnUser.Name;
			}

			// The ghost's chromatogram is moved to this signal and detached from the ghost. This
			// keeps the one-chromatogram rule without creating a second child.
			Data.VolatileSignalReader = reader;
			reader.Metadata = Data.MetaData;
			((IChromatogramInternal)ghostSignal.Chromatogram).Context = null;
			ghostSignal.Chromatogram.Parent = this;
			ghostSignal.Chromatogram = null;
			this.MoveToInternal(-1, injection, ParentChildRelationType.Child);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Signal"/> class.
		/// </summary>
		/// <param name="reader">A signal reader instance from which the new signal gets its data.</param>
		/// <param name="injection">The parent injection.</param>
		public Signal(ISignalReader reader, IInjection injection)
			: base(reader == null ? null : reader.ChannelName)
		{
			this.InitWithReader(reader, injection);
			// A new signal creates its chromatogram right away. The remaining
			// chromatogram-creation path is LoadChildren, which handles signals read back from the
			// cache.
			ItemCache.CreateItem(
				typeof(IChromatogram),
				reader.ChannelName,
				this);

			this.MoveToInternal(-1, injection, ParentChildRelationType.Child);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Signal"/> class.
		/// </summary>
		/// <param name="writer">Signal writer that receives the acquired data after acquisition.</param>
		/// <param name="injection">The injection.</param>
		public Signal(SignalWriterBase writer, IInjection injection)
			: base(writer == null ? null : writer.ChannelName)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// A null injection skips this check. A non-null injection must have the id the writer
			// was opened for.
			if (injection != null && injection.Id != writer.InjectionId)
			{
				throw new ArgumentException(
					ErrorMessages.SignalWriterInjectionIdMismatch,
					"injection");
			}

			this.CreateData();
			this.Data.SignalWriter = writer;
			// The stored type version follows the writer's point encoding, so the saved format
			// matches the bytes being written.
			this.Data.StoredTypeVersion = DataPointCodecFactory.GetInitialVersion(writer.PointEncoding);
			// This subscription is what marks the signal as changed for each finished block during
			// acquisition.
			writer.FinishedDataBlock += this.DataPointsAppendedHandler;
			ItemCache.CreateItem(
				typeof(IChromatogram),
				writer.ChannelName,
				this);

			this.MoveToInternal(-1, injection, ParentChildRelationType.Child);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Signal"/> class.
		/// </summary>
		/// <param name="signal">The signal.</param>
		/// <param name="name">The name.</param>
		/// <param name="parent">The parent.</param>
		public Signal(Signal signal, string name, IParentItem parent)
			: this(signal, name, parent, new Predicate<IDataItem>(child => true))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Signal"/> class.
		/// </summary>
		/// <param name="signal">The signal.</param>
		/// <param name="name">The name.</param>
		/// <param name="parent">The parent.</param>
		/// <param name="copyChild">The copy child filter.</param>
		public Signal(
			Signal signal,
			string name,
			IParentItem parent,
			Predicate<IDataItem> copyChild)
			: this(
				signal,
				name,
				parent,
				copyChild,
				new CopyProgressCallback(item => true),
				new CopyAborted())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Signal"/> class.
		/// </summary>
		/// <param name="signal">The signal.</param>
		/// <param name="name">The name.</param>
		/// <param name="parent">The parent.</param>
		/// <param name="copyChild">The copy child filter.</param>
		/// <param name="progressCallback">The progress callback.</param>
		/// <param name="copyAborted">The hint telling if copying has been attempted but rolled back.</param>
		private Signal(
			Signal signal,
			string name,
			IParentItem parent,
			Predicate<IDataItem> copyChild,
			CopyProgressCallback progressCallback,
			CopyAborted copyAborted)
			: base(signal, name)
		{
			using (new PerformanceTimer(
				"Signal.Copy",
				signal.ToString(),
				PerformanceLog))
			{
				// Make sure the update flag is not set for this item until whole copy operation may be aborted
				using (new UpdateFlagCopyScope(this, signal))
				{
					// The load state is captured before CloneData, because cloning loads the
					// source data. Data loaded only for the copy is released again at the end, and
					// data the caller had loaded stays loaded.
					bool isLoaded = signal.DataLoaded;

					// Set target update and raw data validation states before copying of data
					this.CloneData(signal);
					// Children are copied before the move into the parent, so the new item arrives
					// complete.
					this.CopyChildren(signal, copyChild, progressCallback, copyAborted);
					this.MoveToInternal(-1, parent, ParentChildRelationType.Child);

					// Inside a transaction, with raw file support, the copied points go straight
					// into the file store. The hash is taken from the source because the bytes are
					// the same.
					if (Transaction != null && this.AdapterSupportsRawFileService)
					{
						this.MoveRawDataToFile();
						this.RawFileHash = signal.RawFileHash;
					}

					if (!isLoaded)
					{
						signal.DisposeData();
					}
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Signal"/> class.
		/// </summary>
		/// <param name="signal">The signal.</param>
		/// <param name="id">The id.</param>
		/// <param name="name">The name.</param>
		/// <param name="parent">The parent.</param>
		/// <param name="versionInfo">The version info.</param>
		internal Signal(
			Signal signal,
			Guid id,
			string name,
			IParentItem parent,
			IDataItemVersionInfo versionInfo)
			: base(signal, id, name, versionInfo)
		{
			using (
				new PerformanceTimer(
					"Signal.Copy",
					signal.ToString(),
					PerformanceLog))
			{
				// Make sure the update flag is not set for this item until whole copy operation may be aborted
				using (new UpdateFlagCopyScope(this, signal))
				{
					bool isLoaded = signal.DataLoaded;

					// Set target update and raw data validation states before copying of data
					this.CloneData(signal);

					this.MoveToInternal(-1, parent, ParentChildRelationType.Child);

					if (Transaction != null && this.AdapterSupportsRawFileService)
					{
						this.MoveRawDataToFile();
						this.RawFileHash = signal.RawFileHash;
					}

					if (!isLoaded)
					{
						signal.DisposeData();
					}
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Signal"/> class.
		/// </summary>
		/// <param name="signal">The signal.</param>
		/// <param name="id">The id.</param>
		/// <param name="name">The name.</param>
		/// <param name="parent">The parent.</param>
		/// <param name="versionInfo">The version info.</param>
		/// <param name="fileIdToAttach">The file id to attach to the created signal.</param>
		internal Signal(
			Signal signal,
			Guid id,
			string name,
			IParentItem parent,
			IDataItemVersionInfo versionInfo,
			string fileIdToAttach)
			: base(signal, id, name, versionInfo)
		{
			using (
				new PerformanceTimer(
					"Signal.Copy",
					signal.ToString(),
					PerformanceLog))
			{
				// Make sure the update flag is not set for this item until whole copy operation may be aborted
				using (new UpdateFlagCopyScope(this, signal))
				{
					// Set target update and raw data validation states before copying of data
					this.CloneData(signal, (s, t) => new SignalData(s, t, fileIdToAttach));

					this.MoveToInternal(-1, parent, ParentChildRelationType.Child);

					// Set the signal data source and original data source state. The RawFileDataSource needs
					// to be set for signal to get reloaded AFTER being fully initialized
					var dataSource = this.GetCurrentRawFileDataSource();
					this.RawFileDataSource = dataSource;
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Signal" /> class. This constructor is
		/// used when this item is copied to a version of itself that has never been part
		/// of a data source.
		/// </summary>
		/// <param name="signal">The source whose data is to be used for cloning.</param>
		/// <param name="versionTransactionNumber">The version transaction number.</param>
		/// <param name="parent">The parent for which to create a version.</param>
		internal Signal(Signal signal, long versionTransactionNumber, IParentItem parent)
			: base(signal, versionTransactionNumber)
		{
			// This version has never been in a data source, so it only needs a parent. No data is
			// cloned here.
			using (new PerformanceTimer("Signal.Copy", signal.ToString(), PerformanceLog))
			{
				this.MoveToInternal(-1, parent, ParentChildRelationType.Child);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Signal"/> class.
		/// </summary>
		/// <param name="cache">The cache into which to add this item.</param>
		/// <param name="id">The id.</param>
		/// <param name="copiedId">The copied id.</param>
		/// <param name="versionTransactionNumber">The version transaction number.</param>
		/// <param name="name">The name.</param>
		/// <param name="parent">The parent.</param>
		/// <param name="relativeId">The relative id.</param>
		/// <param name="relationType">Type of the relation.</param>
		internal Signal(
			ItemCache cache,
			Guid id,
			Guid copiedId,
			long versionTransactionNumber,
			string name,
			IParentItem parent,
			int relativeId,
			ParentChildRelationType relationType)
			: base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Signal"/> class with an empty name.
		/// </summary>
		private Signal()
			: base(string.Empty)
		{
			this.CreateData();
			ItemCache.CreateItem(
				typeof(IChromatogram),
				this.Name,
				this);
		}

		/// <summary>
		/// Gets the name of the signal.
		/// </summary>
		public override string Name
		{
			get 
			{
				return base.Name;
			}

			set
			{
				base.Name = value;

				// Update the chromatogram name without triggering an update
				var chromatogram = this.Chromatogram as IChromatogramInternal;
				// The name goes to the chromatogram directly, so the two names stay equal without
				// marking the chromatogram as updated.
				chromatogram.SetName(value);
			}
		}

		/// <summary>
		/// Gets the name of the active file extension.
		/// </summary>
		public override string Extension
		{
			get { return "channel"; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance can be reloaded.
		/// </summary>
		/// <param name="checkRemoteChanges">If set to <c>true</c> changes in remote data source will be checked.</param>
		/// <returns>
		/// <c>true</c> if this instance can be reloaded; otherwise, <c>false</c>.
		/// </returns>
		internal override bool CanReload(bool checkRemoteChanges = true)
		{
			// An open writer still appends blocks. Reloading would replace the data under it, so
			// the points written so far would be lost.
			if (DataLoaded && Data.SignalWriter != null && Data.SignalWriter.IsOpen)
			{
				// Important: Never reload signal while writer is in open state
				return false;
			}

			return base.CanReload(checkRemoteChanges);
		}

		/// <summary>
		/// Gets the expected data format type version for the current serialization version.
		/// </summary>
		public override Version CurrentTypeVersion
		{
			get
			{
				// The check order matters. An explicitly stored newer version wins. Next comes
				// pending additional item data. Only after that do the optional metadata fields
				// raise the version to TypeVersionWithAdditionalData.
				if (BaseData.StoredTypeVersion > TypeVersionWithUnversionedAdditionalItemData)
				{
					// Always store newer versions explicitly if available
					return BaseData.StoredTypeVersion;
				}

				if (Data.AdditionalItemData != null && Data.AdditionalItemData.IsSerializationToDatabaseRequired)
				{
					return TypeVersionWithUnversionedAdditionalItemData;
				}

				if (Metadata.ComponentCopiedId != null
					|| Metadata.TraceId != null
					|| Metadata.MSSignalExtractionParameters != null
					|| Metadata.SmoothingParameters != null
					|| Metadata.MetadataItems.Count > 0
					|| Metadata.SignalEvents != null)
				{
					// New properties in signal metadata only need a new serialization version
					// if they are actually set
					return TypeVersionWithAdditionalData;
				}

				return BaseData.StoredTypeVersion;
			}
		}

		/// <summary>
		/// Gets the signal reader.
		/// </summary>
		public ISignalReader SignalReader
		{
			get
			{
				// If the MS extraction parameters are available, most likely the signal
				// needs to be re-extracted from a legacy raw file
				if (Data.MetaData != null
					&& Data.MetaData.WriteableMSSignalExtractionParameters != null
					&& String.IsNullOrEmpty(Data.FileId))
				{
					if (Data.VolatileSignalReader == null)
					{
						this.LoadMSRawData();
					}

					return Data.VolatileSignalReader;
				}

				if (this.Data.SignalReader == null)
				{
					if (this.Data.SignalWriter != null)
					{
						// While acquisition is running, the reader works on a snapshot of the
						// written bytes and a metadata clone. A new data block clears the reader
						// so that it is rebuilt with the new points.
						this.Data.SignalReader = Mivotor.Chromeleon.RawData.NativeSignalReader.Create(
							new MemoryStream(this.Data.SignalWriter.DataPointStreamByteArray()),
							this.Data.SignalWriter.MetadataClone(),
							false);
					}
					else if (this.Data.RawData != null)
					{
						// Only the header is read first. The encoding it names decides whether the
						// native reader can decode the bytes or whether the data source adapter
						// has to load them.
						SignalHeader header = SignalHeader.ReadFrom(new MemoryStream(this.Data.RawData));
						int encoding = (int)header.DataPointEncoding;
						if (NativeSignalReader.SupportedFormats.Encodings.Contains(encoding))
						{
							this.Data.SignalReader = Mivotor.Chromeleon.RawData.NativeSignalReader.Create(
							new MemoryStream(this.Data.RawData),
							this.Data.MetaData,
							false);
						}
						else if (this.ConnectionAdapter != null)
						{
							// Try reading a non-native format
							LoadRawData(true);
						}
						else
						{
							string info = String.Format(
								CultureInfo.CurrentCulture,
								Mivotor.Chromeleon.RawData.Properties.Resources.ErrorUnknownDataPointEncodingFormat,
								encoding);
							throw new RawDataException(info);
						}
					}
					else
					{
						LoadRawData(true);
					}

					// Remove duplicate data item data if original stream is available as well
					if (this.Data.OriginalStreamAvailable)
					{
						this.Data.RawData = null;
					}

					// If the original stream is available and the signal did not exist in the data source before,
					// remove the standard metadata item as well
					if (this.Data.OriginalStreamAvailable && !Inserted)
					{
						this.Data.MetaData = null;
					}
				}

				return this.Data.SignalReader;
			}
		}

		/// <summary>
		/// Gets the metadata.
		/// </summary>
		public ISignalMetadata Metadata
		{
			get
			{
				if (this.Data.MetaData != null)
				{
					return this.Data.MetaData;
				}

				if (this.Data.SignalReader != null)
				{
					return this.Data.SignalReader.Metadata;
				}

				if (this.Data.SignalWriter != null)
				{
					return this.Data.SignalWriter.Metadata;
				}

				return null;
			}
		}

		/// <summary>
		/// Gets the chromatogram.
		/// </summary>
		/// <value>The chromatogram.</value>
		/// <exception cref="InvalidOperationException">if there is not exactly one chromatogram child.</exception>
		public IChromatogram Chromatogram
		{
			get
			{
				var chromatograms = this.Children.Chromatograms;
				if (chromatograms.Count != 1)
				{
					throw new InvalidOperationException(
						String.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidNumberOfChromatograms, chromatograms.Count));
				}

				return chromatograms[0];
			}
		}

		#region ISignal Members

		/// <summary>
		/// Makes the item and all its children persistent.
		/// </summary>
		/// <returns>
		/// This item.
		/// </returns>
		public new ISignal MakePersistent()
		{
			return this;
		}

		/// <summary>
		/// Gets or sets the original DataSource that contains the original raw data.
		/// </summary>
		public IDataSource RawFileDataSource
		{
			get
			{
				return this.Data.RawFileDataSource;
			}

			set
			{
				this.Data.RawFileDataSource = value;
			}
		}

		/// <summary>
		/// Gets or sets the id under which the original signal data is located.
		/// </summary>
		public string FileId
		{
			get
			{
				return this.Data.FileId;
			}

			set
			{
				this.Data.FileId = value;
			}
		}

		/// <summary>
		/// Gets or sets the hash of the original raw data block.
		/// </summary>
		public byte[] RawFileHash
		{
			get
			{
				return this.Data.RawFileHash;
			}

			set
			{
				this.Data.RawFileHash = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is to skip integrity check.
		/// Set to true for cases where signal is corrupted and open even if there is checksum mismatch.  
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is to skip integrity check; otherwise, <c>false</c>.
		/// </value>
		public bool SkipIntegrityCheck { get; set; }

		#endregion

		/// <summary>
		/// Writes the binary data to a stream using the specified binary writer.
		/// </summary>
		/// <param name="writer">The writer.</param>
		public void WriteBinaryDataTo(BinaryWriter writer)
		{
			this.Data.WriteBinaryDataTo(writer);
		}

		/// <summary>
		/// Reads the binary data from a stream using the specified binary reader.
		/// </summary>
		/// <param name="reader">The reader.</param>
		public void ReadBinaryDataFrom(BinaryReader reader)
		{
			// Streamed bytes are moved out of memory right away. Both raw data and metadata must
			// be present, and a transaction must be active.
			this.Data.ReadBinaryDataFrom(reader);

			// Move streamed raw data into separate file to avoid massive memory consumption
			// in ADO.NET if physical storage fails due to lack of available disk space.
			if (Transaction != null && this.Data.RawData != null && this.Data.MetaData != null)
			{
				this.MoveRawDataToFile();
			}
		}

		#endregion

		/// <summary>
		/// Loads this item from the specified serialization source.
		/// </summary>
		/// <param name="source">The serialization source from which to do the loading.</param>
		public override void ReadFrom(ICmSerializationSource source)
		{
			base.ReadFrom(source);

			// Update the chromatogram name without triggering an update
			var chromatogram = this.Chromatogram as IChromatogramInternal;
			chromatogram.SetName(this.Name);
		}

		/// <summary>
		/// Stores this instance into the specified serialization target.
		/// </summary>
		/// <param name="target">The serialization target into which the data is stored.</param>
		public override void WriteTo(ICmSerializationTarget target)
		{
			// Specifying the whole signal serialization condition ensures initial validity of signal,
			// for example for transfer across datavaults.
			target.Conditions.AddDefine(SerializeWholeSignal, SerializeWholeSignal);
			base.WriteTo(target);
		}

		/// <summary>
		/// Loads the data.
		/// </summary>
		protected override void LoadData()
		{
			base.LoadData();

			// Consider the data as unmodified if a data name is available
			// (lower bound - may actually be empty even if set)
			this.Data.OriginalStreamAvailable = !String.IsNullOrEmpty(this.Data.FileId);
		}

		/// <summary>
		/// Gets the flag value indicating whether this instance can unload its data and children  given the load
		/// behavior currently in effect.
		/// </summary>
		internal override bool CanUnloadDataAndChildren
		{
			get
			{
				// Important: Never unload signal if writer is open
				if (DataLoaded && Data.SignalWriter != null && Data.SignalWriter.IsOpen)
				{
					return false;
				}

				return base.CanUnloadDataAndChildren;
			}
		}

		internal KeyValuePair<byte[], SignalMetadata> GetOriginalStreamAndMetadata()
		{
			// Without an original stream in the file store there is nothing to fetch from it.
			if (!this.Data.OriginalStreamAvailable)
			{
				throw new InvalidOperationException();
			}

			// The stored stream can only be fetched into empty data. If raw bytes or metadata are
			// already in memory, they would clash with the freshly loaded copy.
			if (Data.RawData != null || Data.MetaData != null)
			{
				throw new InvalidOperationException();
			}

			// Setting Data to null and reading it back gives a fresh data object. LoadRawData then
			// fills that fresh object instead of the current one. The current data is put back
			// afterwards, so the cached reader and metadata stay as they were.
			SignalData dataBefore = this.Data;
			this.Data = null;
			SignalData dataAfter = this.Data;
			LoadRawData(false);
			this.Data = dataBefore;

			byte[] bytes = dataAfter.RawData;
			SignalMetadata metadata = dataAfter.MetaData;
			return new KeyValuePair<byte[], SignalMetadata>(bytes, metadata);
		}

		/// <summary>
		/// This handler is required to know if the signal changed while recording data.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		private void DataPointsAppendedHandler(object sender, EventArgs e)
		{
			// The signal is marked as changed first. The reader is then cleared, and consumers are
			// told to fetch it again.
			this.SetChanged();

			// Make sure the reader object is generated once again after new data
			// has been appended to the signal.
			this.Data.SignalReader = null;

			// Notify consumers about the property change
			this.OnPropertyChanged("SignalReader");
		}

		/// <summary>
		/// Loads the children from the cache. Called by the item manager if it needs to be loaded.
		/// </summary>
		protected override void LoadChildren()
		{
			// Load regular children first
			base.LoadChildren();

			var children = this.ChildrenInternal;
			var chromatograms = children.Chromatograms;
			if (chromatograms.Count > 1)
			{
				throw new InvalidOperationException(
					String.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidNumberOfChromatograms, chromatograms.Count));
			}

			// Signal-specific children (implicitly added children)
			if (chromatograms.Count == 0)
			{
				Guid id;
				Guid copiedId;
				// For a past version, the chromatogram ids are taken from the current version.
				// This keeps a stable id across reverts instead of minting a new one.
				if (this.VersionTransactionNumber != CurrentVersionTransactionNumber)
				{
					// In the past, chromatograms were counted in global transaction number history,
					// meaning that after a revert the signal would get a new history chromatogram
					// with the transaction number of the revert, and therefore also a new id.
					// We do not want to use the item cache here because that may provide a wrong chromatogram
					// that is already in cache while the following code tries to load the saved database version.
					var signal = this.GetCurrentVersion() as ISignal;
					var currentChromatogram = signal.Chromatogram;
					id = currentChromatogram.Id;
					copiedId = currentChromatogram.CopiedId;
				}
				else
				{
					// For the current version, a missing chromatogram gets new ids.
					id = Guid.NewGuid();
					copiedId = Guid.NewGuid();
				}

				var newChromatogram = (IChromatogram)this.Cache.GetItem(
					id,
					copiedId,
					this.VersionTransactionNumber,
					Name,
					this,
					typeof(IChromatogram),
					10000,
					ParentChildRelationType.Child);
				children.AddInternal(newChromatogram);

				var chromatogram = this.Chromatogram as IChromatogramInternal;
				chromatogram.CreateChromatogramData();
			}
		}

		/// <summary>
		/// Called after item has been committed to the data source
		/// while potentially holding reconstructed raw data.
		/// </summary>
		internal override void OnCommitted()
		{
			// Make sure new length is visible
			bool hadData = DataLoaded;
			if (hadData)
			{
				// After a commit, the written length becomes the committed length. A later
				// rollback returns to this value.
				Data.CommittedLength = Data.WrittenLength;
				Data.WrittenLengthRedirected = Data.WrittenLength;

				// Data has just been committed -> the signal reader must then be the original one.
				// This special case is necessary since committing happens before calling OnCommitted.
				if (Data.SignalReader != null)
				{
					// The commit runs before this method, so an existing reader now reads the
					// stored original stream.
					Data.OriginalStreamAvailable = true;
				}

				Data.AdditionalData.IsDirty = false;
			}

			base.OnCommitted();
		}

		/// <summary>
		/// Called after item has been rolled back to restore state as it was
		/// after the previous commit while potentially holding raw data.
		/// </summary>
		internal override void OnRolledBack()
		{
			base.OnRolledBack();
			if (DataLoaded)
			{
				// A rollback drops points written since the last commit by resetting the lengths
				// to the committed one.
				this.Data.WrittenLength = this.Data.CommittedLength;
				this.Data.WrittenLengthRedirected = this.Data.CommittedLength;
			}
		}

		/// <summary>
		/// Create an obect holding the data proper.
		/// </summary>
		/// <returns>Data object.</returns>
		protected override SignalData NewData()
		{
			return new SignalData(this);
		}

		/// <summary>
		/// Restore any backups and releases backup data. Called after transaction commit.
		/// </summary>
		internal override void CommitStatus()
		{
			base.CommitStatus();
			if (DataLoaded)
			{
				this.RawFileDataSource = null;
			}
		}

		/// <summary>
		/// Restore backed up data as it has been before transaction start. Called after transaction rollback.
		/// </summary>
		internal override void RollbackStatus()
		{
			// Inserted is read before the base rollback resets it. A signal that was never stored
			// loses the file id it was given during the failed transaction.
			bool isReallyNew = Inserted;
			base.RollbackStatus();
			if (DataLoaded)
			{
				this.RawFileDataSource = null;
				if (isReallyNew)
				{
					Data.FileId = null;
				}
			}
		}

		/// <summary>
		/// Copies the item without copying versions.
		/// </summary>
		/// <param name="parent">The target parent.</param>
		/// <param name="name">The target name.</param>
		/// <param name="copyChild">The copy child filter.</param>
		/// <param name="progressCallback">The progress callback.</param>
		/// <param name="copyAborted">The hint telling if copying has been attempted but rolled back.</param>
		/// <returns>New item.</returns>
		internal override DataItem CopyItemNoVersions(
			IParentItem parent,
			string name,
			Predicate<IDataItem> copyChild,
			CopyProgressCallback progressCallback,
			CopyAborted copyAborted)
		{
			// The caller's child filter is ignored on purpose: all children are always copied, so
			// the copy keeps its chromatogram.
			return new Signal(this, name, parent, child => true, progressCallback, copyAborted);
		}

		/// <summary>
		/// Creates a specific version of this.
		/// </summary>
		/// <param name="id">The id for the new version.</param>
		/// <param name="parent">The parent of the new version.</param>
		/// <param name="name">The name of the new version.</param>
		/// <param name="versionInfo">The version info.</param>
		/// <returns>The new version.</returns>
		protected override IDataItem CopyVersion(
			Guid id,
			IParentItem parent,
			string name,
			IDataItemVersionInfo versionInfo)
		{
			return new Signal(this, id, name, parent, versionInfo);
		}

		/// <summary>
		/// Creates a specific version of this.
		/// </summary>
		/// <param name="id">The id for the new version.</param>
		/// <param name="parent">The parent of the new version.</param>
		/// <param name="name">The name of the new version.</param>
		/// <param name="versionInfo">The version info.</param>
		/// <param name="fileIdToAttach">The file id to attach to the created signal.</param>
		/// <returns>The new version.</returns>
		protected override IDataItem CopyVersion(
			Guid id,
			IParentItem parent,
			string name,
			IDataItemVersionInfo versionInfo,
			string fileIdToAttach)
		{
			return new Signal(this, id, name, parent, versionInfo, fileIdToAttach);
		}

		/// <summary>
		/// Creates a specific version of this that has never actually been committed to the data source.
		/// </summary>
		/// <param name="versionTransactionNumber">The version transaction number of the new version.</param>
		/// <param name="parent">The parent of the new version.</param>
		/// <returns>The new version.</returns>
		protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
		{
			return new Signal(this, versionTransactionNumber, parent);
		}

		/// <summary>
		/// Returns the child items to be included in computing the hash code of this item.
		/// </summary>
		internal override IEnumerable<DataItem> EnumerateChildrenForHash()
		{
			// No children go into the hash. The signal data written in WriteDataToHashStream is
			// what counts.
			return new List<DataItem>();
		}

		/// <summary>
		/// Writes this item's data to a stream that is only used to create a hash code value of this item.
		/// </summary>
		/// <param name="writer">The target to receive the relevant data.</param>
		internal override void WriteDataToHashStream(IHashWriter writer)
		{
			base.WriteDataToHashStream(writer);

			// Write the data to the hash stream
			writer.WriteObject(this.Data);
		}

		/// <summary>
		/// Loads necessary physical data from the database.
		/// </summary>
		/// <param name="deserialize">if set to <c>true</c> deserialize.</param>
		internal void LoadRawData(bool deserialize)
		{
			IDataSourceAdapter connectionAdapter = ConnectionAdapter as IDataSourceAdapter;
			connectionAdapter.LoadSignalData(this, deserialize);
		}

		/// <summary>
		/// Initializes the signal data from a signal reader and selects the data point encoding
		/// supported by the target data source.
		/// </summary>
		/// <param name="reader">The signal reader.</param>
		/// <param name="injection">The parent injection.</param>
		private void InitWithReader(ISignalReader reader, IInjection injection)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			this.CreateData();
			this.Data.SignalReader = reader;

			IRedirectInfo redirectInfo = null;
			if (injection.Sequence != null)
			{
				redirectInfo = injection.Sequence.RedirectInfo;
			}

			// Use an uncompressed encoding if the target data vault does not support compressed data points
			if (injection.DataSource == null
				|| injection.DataSource.PresentSchemaVersion < SchemaVersions.VersionWithCompressedPointEncoding
				|| (redirectInfo != null
					&& redirectInfo.OriginalUrl != null
					&& (redirectInfo.OriginalDataVaultSchemaVersion == null
						|| redirectInfo.OriginalDataVaultSchemaVersion < SchemaVersions.VersionWithCompressedPointEncoding)))
			{
				// For uncompressed storage, equidistant encoding is used only when the minimum and
				// maximum steps are equal. Otherwise explicit Int32 points are stored.
				this.Data.EncodingForReader = reader.StepMin == reader.StepMax
					? DataPointEncoding.EquidistantInt32
					: DataPointEncoding.Int32;
			}
			else
			{
				this.Data.EncodingForReader = DataPointEncoding.Compressed;
			}

			this.Data.StoredTypeVersion = DataPointCodecFactory.GetInitialVersion(this.Data.EncodingForReader.Value);
		}

		/// <summary>
		/// Loads an MS signal from a raw file according to the extraction parameters.
		/// </summary>
		private void LoadMSRawData()
		{
			IDataSourceAdapter connectionAdapter = ConnectionAdapter as IDataSourceAdapter;

			var injection = this.Parent;
			// Only the first MS raw file of the injection is used for extraction.
			IMSRawItem rawFile = injection.Children.MSRawItems.FirstOrDefault<IMSRawItem>();
			if (rawFile == null)
			{
				throw new DataAdapterException("MS signal has no raw file");
			}

			// Extract MS signal
			Mivotor.Chromeleon.Data.Common.RawFileService.MSSignal msSignal = connectionAdapter.ExtractMSSignal(rawFile, Metadata.MSSignalExtractionParameters);

			// Create signal reader object from extracted data
			MSSignalReader signalReader = new MSSignalReader(msSignal, Data.MetaData);

			Data.VolatileSignalReader = signalReader;
		}

		/// <summary>
		/// Gets the raw data item's ids.
		/// </summary>
		/// <param name="basePath">The base path.</param>
		/// <returns>The RawDataItemIds.</returns>
		internal override IDictionary<CopiedItemPath, IList<string>> GetRawFileIds(CopiedItemPath basePath)
		{
			CopiedItemPath path = new CopiedItemPath(basePath, this.CopiedId, this.ParentRelation);

			return new Dictionary<CopiedItemPath, IList<string>>
				{
					{
						path,
						new List<string>
							{
								this.FileId
							}
					}
				};
		}

		/// <summary>
		/// Gets the raw data item keys.
		/// </summary>
		/// <param name="basePath">The base path.</param>
		/// <returns>The raw data item keys.</returns>
		internal override HashSet<CopiedItemPath> GetRawDataItemKeys(CopiedItemPath basePath)
		{
			CopiedItemPath path = new CopiedItemPath(basePath, this.CopiedId, this.ParentRelation);
			return new HashSet<CopiedItemPath> { path };
		}

		/// <summary>
		/// Gets the item audit trail meta data.
		/// </summary>
		/// <returns>The ItemAuditTrailMetaData or null.</returns>
		protected override Utilities.ItemAuditTrailMetaData GetItemAuditTrailMetaData()
		{
			Utilities.ItemAuditTrailMetaData metaData = null;
			var componentCopiedId = Metadata.ComponentCopiedId;
			var traceId = Metadata.TraceId;

			// A trace name is built only for extracted MS signals that have both a component and a
			// trace id, and whose parent is an injection. Otherwise the result is null.
			if (Metadata.MSSignalExtractionParameters != null && componentCopiedId != null && traceId != null)
			{
				var injection = Parent as IInjection;
				if (injection != null)
				{
					string traceName = Utilities.ItemAuditTrailMetaData.CreateComponentTraceName(injection, componentCopiedId.Value, traceId.Value);
					metaData = new Utilities.ItemAuditTrailMetaData(traceName, injection, true);
				}
			}

			return metaData;
		}

		/// <summary>
		/// Gets a value indicating whether to show audit trail entries on delete.
		/// </summary>
		/// <returns>True if to show.</returns>
		protected override bool ShowAuditTrailEntriesOnDelete()
		{
			DataItem parent = Parent as DataItem;

			if (parent != null)
			{
				var oldParent = parent.OldParent;

				// Entries are shown only when the parent's old parent is known, is not null, and
				// is not deleted.
				return parent.OldParentIsValid && oldParent != null && !oldParent.Deleted;
			}

			return base.ShowAuditTrailEntriesOnDelete();
		}

		/// <summary>
		/// Copies physical raw data to a file into the file store to avoid massive memory consumption during inserts
		/// in case the physical storage fails.
		/// </summary>
		private void MoveRawDataToFile()
		{
			// Without a writer, reader or raw bytes there is nothing to move.
			if (this.Data.SignalWriter == null && this.Data.SignalReader == null && this.Data.RawData == null)
			{
				return;
			}

			var currentlyReferencedDataSource = this.GetCurrentRawFileDataSource();

			if (currentlyReferencedDataSource == null)
			{
				// Nothing to do
				return;
			}

			using (new RawFileOperationScope())
			{
				this.RawFileDataSource = currentlyReferencedDataSource;
				var raw = currentlyReferencedDataSource as DataItem;
				var c = raw.ConnectionAdapter as DbConnectionAdapter;
				c.CheckWriteCompatibility(this);
				// Conversion to stream and metadata must happen before any insert, because all
				// inserts below send this form.
				this.Data.ConvertToStreamAndMetadata();

				RedirectionType redirectionType = this.GetRedirectionType();
				if (redirectionType == RedirectionType.ReplicatedOriginalItem
					|| redirectionType == RedirectionType.ReplicatedRemoteXVaultItem)
				{
					CacheTransaction cacheTransaction = this.CacheTransaction;
					// Replicated items need the sequence redirect info for the redirected item id.
					if (this.Sequence == null || this.Sequence.RedirectInfo == null)
					{
						throw new InvalidOperationException();
					}

					// Send signal data to remote file server
					IRedirectInfo redirectInfo = this.Sequence.RedirectInfo;
					var remoteFileServerClient = c.RawFileServerClient;
					// The transaction is flagged because temporary raw data now exists on a file
					// server.
					cacheTransaction.ContainsSentTempRawData = true;

					// Now also send to datavault file server if we are part of a sequence run
					if (redirectionType == RedirectionType.ReplicatedOriginalItem)
					{
						var dataVaultUrl = redirectInfo.RedirectUrl.GetDataVaultUrl();
						var dataVault = ItemCache.GetItem(dataVaultUrl) as DataSource;
						var rc = dataVault.DataSourceAdapter as DbConnectionAdapter;
						rc.CheckWriteCompatibility(this);
						var dataVaultFileServerClient = rc.RawFileServerClient;
						rc.InsertTempRawData(dataVaultFileServerClient, dataVault.Name, true, this, redirectInfo.RedirectedItemId, cacheTransaction.Id);
					}

					c.InsertTempRawData(remoteFileServerClient, this.DataSource.Name, false, this, redirectInfo.RedirectedItemId, cacheTransaction.Id);
				}
				else
				{
					// Locally stored data gets a new file id. The in-memory bytes are then
					// dropped, and the stored file counts as the original stream.
					this.Data.FileId = c.CreateRawDataFile(this);
					c.InsertRawData(this, this.Data.FileId);
					this.Data.RemoveRawData();
					this.Data.OriginalStreamAvailable = true;
				}
			}
		}

		/// <summary>
		/// Gets the chromatogram's injection.
		/// </summary>
		IInjection IChromatogramContext.Injection
		{
			get
			{
				return this.Parent as IInjection;
			}
		}

	   /// <summary>
		/// Gets the chromatogram's signal reader object.
		/// </summary>
		ISignalReader IChromatogramContext.SignalReader
		{
			get
			{
				return this.SignalReader;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the chromatogram can be made persistent.
		/// </summary>
		bool IChromatogramContext.ChromatogramCanBeMadePersistent
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Makes the chromatogram persistent.
		/// </summary>
		void IChromatogramContext.MakeChromatogramPersistent()
		{
		}
	}
}
