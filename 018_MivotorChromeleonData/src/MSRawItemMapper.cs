/*
 * Maps MS raw-data items between database rows and a raw file server, where the spectra themselves
 * live. The constructor's column bindings and the DataColumns/SetItemData pair move the metadata
 * database part in and out of rows as an XML blob, a file id and, on newer schemas, a file hash.
 * Insert and update upload the acquired stream in chunks and return the byte range that changed.
 * Most other public methods follow one pattern: gate on server version, check the header for an MS
 * detector, build a FileIdentification from the data vault name, the item's FileId and hash, then
 * call the file client and convert its result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;

using Mivotor.Common;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.RawData.MS;
using Mivotor.Chromeleon.Data.Common.Caching;
using Mivotor.Chromeleon.Data.Common.Caching.Keys;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.RawFileService.Replication;

using log4net;

using Wintellect.PowerCollections;

using Mivotor.Chromeleon.Data.Common;

using System.Configuration;

using BrimerelFisher.CommonCore.Data.Business;
using Mivotor.Chromeleon.Common.DataTypes;
using System.IO;
using System.IO.Compression;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Interfaces;

using ExtractScanOptions = Mivotor.Chromeleon.Data.Interfaces.ExtractScanOptions;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Mapper for RawDataItem objects for MS spectra.
	/// </summary>

	class MSRawItemMapper : CacheItemMapper
	{
		#region fields

		/// <summary>
		/// Loggers are shared by all instances; the performance logger receives the timings that
		/// the PerformanceTimer blocks around server calls record.
		/// </summary>
		private static readonly ILog s_Log = LogManager.GetLogger( LogNames.ShortName() );                          // log
		private static readonly ILog s_PerfLog = LogManager.GetLogger( LogNames.PerformanceName<MSRawItemMapper>() );

		/// <summary>
		/// Element name under which SetItemData looks up the stored metadata object inside the
		/// metadata XML column.
		/// </summary>
		private const string METADATA_NAME = "Metadata";

		#endregion fields

		#region constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="connectionAdapter">connection adapter</param>

		public MSRawItemMapper( DbConnectionAdapter connectionAdapter )
			: base( connectionAdapter, typeof( IMSRawItem ) )
		{
			// Each binding ties a spectral-field column to a property path on the metadata
			// database part, so these six values are written and read as ordinary columns next to
			// the full metadata XML that DataColumns adds.
			ColumnBindings.Add( new SimpleColumnBinding( DatabaseSchema.SpectralFieldRawSpectraKindColumn, "MetadataWrapper.DatabasePart.RawSpectraKind" ) );
			ColumnBindings.Add( new SimpleColumnBinding( DatabaseSchema.SpectralFieldDetectorDeviceColumn, "MetadataWrapper.DatabasePart.DetectorDevice" ) );
			ColumnBindings.Add( new SimpleColumnBinding( DatabaseSchema.SpectralFieldDetectorTypeColumn, "MetadataWrapper.DatabasePart.DetectorTypeSerializationAdapter" ) );
			ColumnBindings.Add( new SimpleColumnBinding( DatabaseSchema.SpectralFieldDriverIdColumn, "MetadataWrapper.DatabasePart.DriverId" ) );
			ColumnBindings.Add( new SimpleColumnBinding( DatabaseSchema.SpectralFieldIsFinishedColumn, "MetadataWrapper.DatabasePart.IsFinished" ) );
			ColumnBindings.Add( new SimpleColumnBinding( DatabaseSchema.SpectralFieldIsTimeContinuousColumn, "MetadataWrapper.DatabasePart.IsTimeContinuous" ) );
		}
		#endregion constructor

		#region LoadData

		/// <summary>
		/// Ensures the file header has been set up, and the attributes are 
		/// loaded (e.g. IsFinished).
		/// </summary>
		/// <param name="item">MS item to load</param>

		public override void LoadData( IDataItem item )
		{
			// The base call fills the item data first, so the metadata wrapper read below already
			// holds the values stored in the database.
			base.LoadData( item );
			MSRawItem rawItem = item as MSRawItem;
			MSRawItemData itemData = rawItem.Data;
			// Snapshots whether the item was already finished when loaded; UpdateFileData compares
			// this with the current IsFinished to detect the transition from acquiring to finished
			// and only then asks the server for the full file size.
			itemData.MetadataWrapper.DatabasePart.Name = item.Name;

			// populate database-related properties
			itemData.WasFinishedBefore = itemData.MetadataWrapper.IsFinished;
		}

		/// <summary>
		/// Fills the file-derived part of the metadata from a parsed header. With an MS detector it
		/// derives the step range from the retention times, a mass scan axis from LowMass to
		/// HighMass in daltons, a signal axis from zero to the maximum integrated intensity in
		/// counts, and a time axis between the retention times of the first and last spectrum.
		/// Without one it writes placeholder values and default axes.
		/// </summary>
		internal static void InitMetadataFilePartFromFileHeader( MSFileHeader fileHeader, MSRawMetadataFilePart metadataFilePart )
		{
			double stepMin,
				stepMax;

			metadataFilePart.DetectorSerialNumber = fileHeader.SerialNumber;

			if ( fileHeader.HasMSDetector )
			{
				// ComputeStep works over the whole retention time list and reports the smallest
				// and largest step through the out parameters.
				MSRawMetadataFilePart.ComputeStep( fileHeader.RetentionTimes, out stepMin, out stepMax );

				metadataFilePart.StepMin = stepMin;
				metadataFilePart.StepMax = stepMax;

				string scanAxisUnit = PhysicalUnits.GetNonLocalizedName( PhysicalUnits.Unit.Dalton );
				metadataFilePart.ScanAxis = new RawData.Axis( fileHeader.LowMass,
												fileHeader.HighMass,
												scanAxisUnit,
												RawData.Properties.Resources.MSScanAxisQuantity
											);

				string signalAxisUnit = PhysicalUnits.GetNonLocalizedName( PhysicalUnits.Unit.Counts );
				metadataFilePart.SignalAxis = new RawData.Axis( 0,
												fileHeader.MaxIntegratedIntensity,
												signalAxisUnit,
												RawData.Properties.Resources.MSSignalAxisQuantity
											);

				double firstRetentionTime;
				// A first or last spectrum number outside the retention time list falls back to
				// zero minutes instead of failing, so a header with a bad or missing list still
				// produces an axis.
				if ( !TryGetRetentionTime( fileHeader, fileHeader.FirstSpectrum, out firstRetentionTime ) )
					firstRetentionTime = 0;

				double lastRetentionTime;
				if ( !TryGetRetentionTime( fileHeader, fileHeader.LastSpectrum, out lastRetentionTime ) )
					lastRetentionTime = 0;

				string timeAxisUnit = PhysicalUnits.GetNonLocalizedName( PhysicalUnits.Unit.Minute );
				metadataFilePart.TimeAxis = new RawData.Axis( firstRetentionTime,
												lastRetentionTime,
												timeAxisUnit,
												RawData.Properties.Resources.TimeAxisQuantity
											);
			}
			else
			{
				// Dummy values for any mode without MS module.
				metadataFilePart.StepMin = Double.MaxValue;
				// Placeholder step range has StepMin at Double.MaxValue and StepMax at zero, so
				// the minimum is larger than the maximum.
				metadataFilePart.StepMax = 0;

				metadataFilePart.ScanAxis = new RawData.Axis();
				metadataFilePart.SignalAxis = new RawData.Axis();
				metadataFilePart.TimeAxis = new RawData.Axis();
			}
		}

		/// <summary>
		/// Database metadata for a file that is complete when stored: finished, not time
		/// continuous, MS scan detector, and a fixed driver id because no acquisition client
		/// supplied one.
		/// </summary>
		internal static void InitMetadataForFinishedFile( MSRawMetadataDatabasePart metadataDatabasePart )
		{
			metadataDatabasePart.IsFinished = true;
			metadataDatabasePart.IsTimeContinuous = false;
			metadataDatabasePart.DetectorType = DetectorType.MSScan;
			metadataDatabasePart.DriverId = "unknown";
			metadataDatabasePart.RawSpectraKind = RawSpectraKind.MS;
			metadataDatabasePart.DetectorDevice = "MS";
		}

		/// <summary>
		/// Database metadata for a file that is still being acquired; the finished flag starts
		/// false so that a later update that sets it can be detected through WasFinishedBefore.
		/// </summary>
		internal static void InitMetadataForAcquisition( MSRawCreationMetadata creationMetadata, MSRawMetadataDatabasePart msRawMetadata )
		{
			//Default values for acquisition
			msRawMetadata.IsFinished = false;
			msRawMetadata.IsTimeContinuous = false;
			msRawMetadata.DetectorType = DetectorType.MSScan;
			msRawMetadata.RawSpectraKind = RawSpectraKind.MS;

			//Expected values from client
			msRawMetadata.DetectorDevice = creationMetadata.DetectorDevice;
			msRawMetadata.DriverId = creationMetadata.DriverId;
		}

		/// <summary>
		/// Scan numbers are one-based while RetentionTimes is zero-based. For example scan 1 reads
		/// index 0, and with 100 retention times scan 101 gives index 100, which is out of range,
		/// so the method returns false with a time of zero. A null header, a null list or scan 0
		/// also return false.
		/// </summary>
		private static bool TryGetRetentionTime( MSFileHeader fileHeader, int scanNumber, out double retentionTime )
		{
			int index = scanNumber - 1;
			if ( ( fileHeader == null ) || ( fileHeader.RetentionTimes == null ) || ( index < 0 ) || ( index >= fileHeader.RetentionTimes.Count ) )
			{
				retentionTime = 0;
				return false;
			}

			retentionTime = fileHeader.RetentionTimes[ index ];
			return true;
		}

		#endregion LoadData

		#region DataColumns

		/// <summary>
		/// Adds the MS-specific columns to the base set. SetItemData reads back exactly these
		/// columns, so the two must stay in step; the hash column appears in both only when the
		/// schema supports raw file hashing.
		/// </summary>
		protected override IEnumerable<DataColumn> DataColumns
		{
			get
			{
				var allColumns = new List<DataColumn>( base.DataColumns );

				// The metadata is stored in the control file, but this is the only
				// way to get it to the client, and to update it. We store not only
				// the database part, but the whole metadata, so that in the future
				// we can easily add new fields to the wrapper object.

				allColumns.Add( DatabaseSchema.SpectralFieldMetaDataColumn );

				// We also store the id of the MS file, if we already know it. This will
				// be the common case, since we usually load the metadata after the file content
				// has been inserted.

				allColumns.Add( DatabaseSchema.SpectralFieldFileIdColumn );

				if ( SchemaSupportsRawFileHashing )
					allColumns.Add( DatabaseSchema.SpectralFieldFileHashColumn );

				return allColumns;
			}
		}

		/// <summary>
		/// Reads the MS-specific columns of a loaded row into the item data after the base class
		/// has handled its own columns.
		/// </summary>
		protected override void SetItemData( Object data, IDictionary<DataColumn, Object> resultRow )
		{
			MSRawItemData itemData = data as MSRawItemData;
			base.SetItemData( data, resultRow );

			// finish setting up metadata object (from wrapper)
			string metaDataXmlString = resultRow[ DatabaseSchema.SpectralFieldMetaDataColumn ] as String;
			XmlDocument metaDataXmlDocument = new XmlDocument();
			// With no resolver the XML parser does not fetch external entities or DTDs while
			// loading the stored metadata.
			metaDataXmlDocument.XmlResolver = null;
			metaDataXmlDocument.LoadXml( metaDataXmlString );
			CmDataReader reader = new CmDataReader( metaDataXmlDocument, Type.EmptyTypes );
			// The define switches the reader to the same conditional serialization that was used
			// when the metadata was written for the database, so only the database-part fields are
			// expected.
			reader.Source.Conditions.AddDefine( "SerializeForDatabase", "SerializeForDatabase" );
			MSRawMetadataDatabasePart msRawMetadata;

			// read in the stored metadata into the current instance
			reader.Source.ReadObject( METADATA_NAME, itemData.MetadataWrapper.DatabasePart, false, out msRawMetadata );

			// update the file ID (which we already have)
			itemData.FileId = resultRow[ DatabaseSchema.SpectralFieldFileIdColumn ] as String;
			if ( SchemaSupportsRawFileHashing )
				itemData.RawFileHash = resultRow[ DatabaseSchema.SpectralFieldFileHashColumn ] as byte[];
		}

		#endregion DataColumns

		#region RawFileId and FileIdColumn and RawFile type

		/// <summary>
		/// File type the base class passes to the raw file server for this item kind; RawFileTypeEx
		/// below is what GetRawDataHashFromFile uses when building its file identification.
		/// </summary>
		override protected FileIdentification.FileType RawFileType
		{
			get { return FileIdentification.FileType.RawFile; }
		}

		override protected FileIdentification.FileTypeEx RawFileTypeEx
		{
			get { return FileIdentification.FileTypeEx.MSSource; }
		}

		#endregion RawFileId and FileIdColumn and RawFile type

		#region file data

		#region insertion

		/// <summary>
		/// Stores the server file id on the item, then uploads any pending temporary file directly
		/// into that file, not a server-side temp file.
		/// </summary>
		public override RawDataRange InsertFileData( IRawDataItem item, string fileId )
		{
			MSRawItem rawItem = item as MSRawItem;
			rawItem.FileId = fileId;
			return InsertFileDataImpl(
				ConnectionAdapter.RawFileServerClient,
				ConnectionAdapter.DataSourceInfo.Name,
				item,
				false,
				false,
				Guid.Empty,
				Guid.Empty );
		}

		/// <summary>
		/// Variant used when the upload goes into a server-side temporary file keyed by sequence
		/// and transaction id; the redirected flag is passed through so the local temp file is
		/// kept.
		/// </summary>
		protected override RawDataRange InsertTempFileData( IRawFileClient fileClient, string dataVaultName, bool redirected, IRawDataItem item, Guid seqId, Guid txnId )
		{
			return InsertFileDataImpl( fileClient, dataVaultName, item, true, redirected, seqId, txnId );
		}

		/// <summary>
		/// Uploads the local temporary acquisition file, if there is one, and reports the written
		/// range. FirstWrittenFilePosition of -1 means nothing was written. Otherwise the range
		/// runs from the first position with length Last minus First, which after SaveStreamToFile
		/// is the whole stream, for example (0, 5000) for a 5000-byte file. With nothing written,
		/// an item without an original URL yields an empty range (0, 0) and one with an original
		/// URL yields Unspecified.
		/// </summary>
		private RawDataRange InsertFileDataImpl(
			IRawFileClient fileClient,
			string dataVaultName,
			IRawDataItem item,
			bool useTempFile,
			bool redirected,
			Guid seqId,
			Guid txnId )
		{
			MSRawItem msItem = item as MSRawItem;
			MSRawItemData itemData = msItem.Data;
			if ( itemData.TempFileInfo != null )
			{
				// The share flags let other handles keep writing to or delete the file while it is
				// being read for upload.
				using ( FileStream msStream =
					itemData.TempFileInfo.Open( FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete ) )
				{
					SaveStreamToFile( fileClient, dataVaultName, msItem, new UploadState( msStream ), useTempFile, seqId, txnId );
				}
				// The delete runs only after the stream is disposed, since an open handle could
				// block deletion. A failed delete is only logged so that a completed upload is not
				// reported as failed.
				try
				{
					try
					{
						// Don't delete the temporary file if it was redirected, so that an external source is able to replay the acquired data without going through Chromeleon
						if ( !redirected )
						{
							itemData.TempFileInfo.Delete();
						}
					}
					catch ( Exception ex )
					{
						s_Log.Warn( "could not delete temp file " + itemData.TempFileInfo.FullName, ex );
					}
				}
				finally
				{
					// Cleared in the finally block so a later insert does not upload the same file
					// again, even when deletion failed or was skipped.
					itemData.TempFileInfo = null;
				}
			}

			if ( itemData.FirstWrittenFilePosition != ( -1 ) )
				return new RawDataRange( itemData.FirstWrittenFilePosition, itemData.LastWrittenFilePosition - itemData.FirstWrittenFilePosition );
			else
			{
				if ( msItem.OriginalUrl == null )
					return new RawDataRange( 0, 0L );
				else
					return RawDataRange.Unspecified;
			}
		}

		#endregion insertion

		#region update

		/// <summary>
		/// Returns the range to update in three cases: bytes written in this session give their own
		/// range; an item that became finished since it was loaded gets the whole file from offset
		/// zero to the server-reported size, with its hash refreshed from the server; anything else
		/// is Unspecified.
		/// </summary>
		public override RawDataRange UpdateFileData( IRawDataItem item, string fileId )
		{
			MSRawItem msItem = item as MSRawItem;
			MSRawItemData itemData = msItem.Data;
			itemData.FileId = fileId;

			if ( itemData.FirstWrittenFilePosition != ( -1 ) )
			{
				RawDataRange updateRange = new RawDataRange( itemData.FirstWrittenFilePosition, itemData.LastWrittenFilePosition - itemData.FirstWrittenFilePosition );
				return updateRange;
			}
			else if ( !itemData.WasFinishedBefore && itemData.MetadataWrapper.IsFinished )
			{
				var fileClient = ConnectionAdapter.RawFileServerClient;
				var dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
				var fileIdent = new FileIdentification( dataVaultName, fileId, msItem.RawFileHash, FileIdentification.FileTypeEx.MSSource );
				var txnId = msItem.FileTransactionId;

				// The server's current size is taken as the length because this path has no
				// locally written positions to derive a range from.
				var fileInfo = fileClient.GetFileInfo( fileIdent, txnId, true, item.SkipIntegrityCheck );
				itemData.RawFileHash = fileClient.GetRawFileHash( fileIdent );
				return new RawDataRange( 0, fileInfo.Size );
			}

			return RawDataRange.Unspecified;
		}

		#endregion update

		#region hash values

		/// <summary>
		/// Writes the raw file's hash into the item hash stream. A missing FileId is looked up once
		/// through GetRawFileId and cached on the item data; an empty id cannot be hashed and
		/// raises NotSupportedException.
		/// </summary>
		public override void WriteRawDataHashToHashStream( IRawDataItem item, IHashWriter writer )
		{
			if ( item == null )
				throw new ArgumentNullException( "item" );
			if ( writer == null )
				throw new ArgumentNullException( "writer" );
			MSRawItem msItem = item as MSRawItem;
			MSRawItemData msItemData = msItem.Data;
			string spectrumFileId = msItemData.FileId;
			if ( spectrumFileId == null )
			{
				spectrumFileId = GetRawFileId( item );
				msItemData.FileId = spectrumFileId;
			}

			if ( spectrumFileId.Length == 0 )
				throw new NotSupportedException();

			AssertServerIs7_2( item );

			byte[] hash;
			ItemHashMethod version;
			// The server computes the hash with the writer's method, algorithm and options and
			// also reports the lowest hash method version able to reproduce it.
			GetRawDataHashFromFile( spectrumFileId, writer.Method, writer.Algorithm, writer.Options, writer.SubmitServerVersion, writer.IsVerifying, out hash, out version );

			writer.WriteBytes( hash );

			// The minimum version is demanded only when writing a new hash; when verifying, the
			// stored hash already fixes the method.
			if ( !writer.IsVerifying )
				writer.NeedAtLeast( version );
		}

		/// <summary>
		/// Get the value of the FileId column for MS items
		/// </summary>
		/// <returns>The DataColumn that can be used to find the value</returns>
		protected override DataColumn FileIdColumn
		{
			get { return DatabaseSchema.SpectralFieldFileIdColumn; }
		}
		#endregion hash values

		#region raw file check exists

		/// <summary>
		/// Checks existence of raw data file on file server.
		/// </summary>
		/// <param name="item">item whose raw file to check</param>
		/// <returns>true if file exists, false if it does not exist</returns>
		public bool CheckExists( MSRawItem item )
		{
			// Asks the raw file server whether a file with this item's id and hash exists; the
			// item must already have a FileId.
			AssertServerIs7_2( item );

			var fileClient = ConnectionAdapter.RawFileServerClient;
			string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
			string spectrumFileId = item.Data.FileId;
			if ( spectrumFileId == null )
			{
				throw new ArgumentException( "ItemData.FileId must not be null" );
			}

			FileIdentification fileIdentification = new FileIdentification( dataVaultName, spectrumFileId, item.RawFileHash, FileIdentification.FileTypeEx.MSSource );
			return fileClient.FileExists( fileIdentification, true );
		}

		#endregion raw file check exists

		#region raw file streaming (internal use only)

		/// <summary>
		/// Equivalent of GetRawData for UV items, but returns a 
		/// stream instead of a byte array.
		/// </summary>
		/// <param name="item">Item whose raw data is requested</param>
		/// <returns>Stream that points to the beginning of the raw data</returns>

		public Stream GetStreamFromFile( MSRawItem item )
		{
			// The returned stream reads from the server lazily, so an operation context must
			// already be open on this thread; this method does not open its own scope.
			if ( RawFileOperationContext.Current == null )
				throw new InvalidOperationException( "cannot provide stream without open connection" );

			AssertServerIs7_2( item );

			var fileClient = ConnectionAdapter.RawFileServerClient;
			string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
			if ( string.IsNullOrEmpty( item.FileId ) )
			{
				// A missing or empty FileId is first refreshed from the database metadata; only a
				// still-null id is rejected.
				item.Reload( ItemReloadOptions.MetadataReload );
			}
			if ( item.FileId == null )
			{
				throw new ArgumentException( "item.FileId must not be null" );
			}
			FileIdentification fileIdentification = new FileIdentification( dataVaultName, item.FileId, item.RawFileHash, FileIdentification.FileTypeEx.MSSource );
			var txnId = item.FileTransactionId;

			// The size comes from the server so the DownloadState knows how many bytes to fetch
			// through the file client within the same transaction.
			var fileInfo = fileClient.GetFileInfo( fileIdentification, txnId, true, item.SkipIntegrityCheck );
			long fileSize = fileInfo.Size;
			var result = new DownloadState( fileSize, fileIdentification, fileClient, txnId );

			return result;
		}

		/// <summary>
		/// Equivalent of SetRawData for UV items, but accepts a stream
		/// instead of a byte array.
		/// </summary>
		/// <param name="item">Item whose raw data is to be stored.</param>
		/// <param name="uploadState">The stream that will enable the data to be stored.</param>
		public void SaveStreamToFile( IRawFileClient fileClient, string dataVaultName, MSRawItem item, UploadState uploadState, bool useTempFile, Guid seqId, Guid txnId )
		{
			// Uploads a stream in blocks of the client's MaxDataChunkSize, either into a server
			// temp file or into the item's file. Before sending, the target's current length must
			// equal the length the upload state says is already written, otherwise a
			// DataAdapterException is raised; for example, a state reporting 0 written bytes
			// requires an empty target.
			AssertServerIs7_2( item );

			MSRawItemData itemData = item.Data;
			Guid ftxnId = item.FileTransactionId;

			using ( RawFileOperationScope scope = new RawFileOperationScope() )
			{
				FileIdentification fileId = null;
				if ( useTempFile )
				{
					var tempFileInfo = fileClient.GetTempFileInformation( dataVaultName, seqId, txnId, item.Id );
					if ( tempFileInfo.FileLength != uploadState.WrittenLength )
					{
						throw new DataAdapterException(
							string.Format(
								System.Globalization.CultureInfo.CurrentCulture,
								ErrorMessages.RawFileAlreadyExists,
								item.Id ) );
					}
				}
				else
				{
					string originalFileId = itemData.FileId;
					if ( originalFileId == null )
						throw new ArgumentException( "item.Data.FileId" );
					fileId = new FileIdentification( dataVaultName, originalFileId, itemData.RawFileHash, FileIdentification.FileTypeEx.MSSource );
					var fileInfo = fileClient.GetFileInfo( fileId, ftxnId, true, item.SkipIntegrityCheck );
					if ( fileInfo.Size != uploadState.WrittenLength )
					{
						throw new DataAdapterException(
							string.Format(
								System.Globalization.CultureInfo.CurrentCulture,
								ErrorMessages.RawFileAlreadyExists,
								originalFileId ) );
					}
				}

				byte[] chunk = null;
				Stream fileStream = uploadState.Stream;
				// The written range is the whole stream. DeflateStream does not support Length, so
				// the length of its underlying stream is used instead.
				itemData.FirstWrittenFilePosition = 0;
				itemData.LastWrittenFilePosition = fileStream is DeflateStream
												? ( fileStream as DeflateStream ).BaseStream.Length
												: fileStream.Length;

				// Send-then-read loop with MaxDataChunkSize 4 and a 10-byte stream: the first pass
				// reads 4 bytes; the second sends them and reads 4; the third sends (8 written)
				// and reads 2 into a trimmed copy; the fourth sends (10 written) and reads 0,
				// which ends the loop.
				do
				{
					// Currently used protocol: We send the block which is already loaded and 
					// afterwards read the next block locally. So at any time we have at most 2
					// blocks in memory.
					if ( uploadState.NextUnsentBlock != null )
					{
						if ( useTempFile )
						{
							fileClient.AddTempFileData( dataVaultName, seqId, txnId, item.Id, uploadState.WrittenLength, uploadState.NextUnsentBlock );
						}
						else
						{
							// AddFileData can change the file transaction id, so the new id is
							// stored on the item right away for later calls in the same
							// transaction.
							fileClient.AddFileData( fileId, uploadState.NextUnsentBlock, ref ftxnId );
							item.FileTransactionId = ftxnId;
						}
						uploadState.WrittenLength += uploadState.NextUnsentBlock.LongLength;
						uploadState.NextUnsentBlock = null;
					}

					// read the next (not yet loaded) part of the file
					if ( chunk == null )
						chunk = new Byte[ fileClient.MaxDataChunkSize ];
					// Reusing the full-size chunk buffer is fine because the block that points to
					// it is always sent at the top of the next pass, before this Read overwrites
					// it.
					int bytesRead = fileStream.Read( chunk, 0, chunk.Length );
					if ( bytesRead > 0 )
					{
						if ( bytesRead < chunk.Length )
						{
							// generate a trimmed block
							byte[] trimmedBlock = new Byte[ bytesRead ];
							Array.Copy( chunk, trimmedBlock, bytesRead );
							uploadState.NextUnsentBlock = trimmedBlock;
						}
						else
						{
							// use chunk
							uploadState.NextUnsentBlock = chunk;
						}
					}
					else
					{
						uploadState.NextUnsentBlock = null;
						chunk = null;
					}
				} while ( uploadState.NextUnsentBlock != null );

				// Only the final file gets its hash refreshed; temp-file uploads have no
				// FileIdentification here and leave the hash untouched.
				if ( !useTempFile )
					itemData.RawFileHash = fileClient.GetRawFileHash( fileId );
			}
		}

		/// <summary>
		/// Fetches the full MS file information from the server and converts device and sample
		/// information into a local file header.
		/// </summary>
		public MSFileHeader LoadFileHeader ( MSRawItem item )
		{
			AssertServerIs7_2( item );

			MSRawItemData itemData = item.Data;

			var fileClient = ConnectionAdapter.RawFileServerClient;
			string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
			string spectrumFileId = itemData.FileId;
			if ( spectrumFileId == null )
			{
				throw new ArgumentNullException( "ItemData.FileId" );
			}

			FileIdentification fileIdentification = new FileIdentification( dataVaultName, spectrumFileId, itemData.RawFileHash, FileIdentification.FileTypeEx.MSSource );
			var result = fileClient.GetMSFileInformation( fileIdentification, false );

			return MSConvertHelper.ConvertOutput( result.MSDeviceInformation, result.SampleInformation );
		}

		#endregion raw file streaming (internal use only)

		#region extraction

		#region offline extraction

		/// <summary>
		/// Offline single-signal extraction; it differs from ExtractOnlineMSSignal only by first
		/// requiring the item's own header to report an MS detector.
		/// </summary>
		public MSSignal ExtractMSSignal( MSRawItem item, IMSSignalExtractionParameters parameters )
		{
			MSFileHeader header = item.FileHeader as MSFileHeader;
			if ( !header.HasMSDetector )
				throw new RawDataException( ErrorMessages.MS_NoMSData );

			MSSignal result = ExtractOnlineMSSignal( item, parameters, header );

			return result;
		}

		/// <summary>
		/// Batch signal extraction is available from VersionWithExtractMSSignals73 upward, or on
		/// the older line below Version73Base from VersionWithExtractMSSignals upward. Other
		/// servers get an empty sequence instead of an exception.
		/// </summary>
		public IEnumerable<MSSignal> ExtractMSSignals( MSRawItem item, IEnumerable<IMSSignalExtractionParameters> parameters )
		{
			var serverVersion = GetServerVersion( item );
			bool isAvailable = serverVersion >= SchemaVersions.VersionWithExtractMSSignals73
				|| ( serverVersion < SchemaVersions.Version73Base && serverVersion >= SchemaVersions.VersionWithExtractMSSignals );
			if ( !isAvailable )
				return Enumerable.Empty<MSSignal>();
			MSRawItemData itemData = item.Data;

			using ( RawFileOperationScope scope = new RawFileOperationScope() )
			{
				MSFileHeader header = item.FileHeader as MSFileHeader;
				if ( !header.HasMSDetector )
					throw new RawDataException( ErrorMessages.MS_NoMSData );

				var fileClient = ConnectionAdapter.RawFileServerClient;
				string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
				string spectrumFileId = itemData.FileId;
				if ( spectrumFileId == null )
				{
					throw new ArgumentNullException( "ItemData.FileId" );
				}
				FileIdentification fileIdentification
					= new FileIdentification( dataVaultName, spectrumFileId, itemData.RawFileHash, FileIdentification.FileTypeEx.MSSource );

				// The parameters are converted lazily, as the server client enumerates them.
				var serverParameters = parameters.Select( param => MSConvertHelper.ConvertInput( param ) );

				using ( var perfTimer = new PerformanceTimer( "ExtractMSSignals", item.Url.ToString(), s_PerfLog ) )
				{
					var result = fileClient.ExtractMSSignals(
						fileIdentification,
						header.MSDeviceIdentification,
						serverParameters,
						null );

					return result;
				}
			}
		}

		/// <summary>
		/// Uses the same two-range version gate as ExtractMSSignals, but an unsupported server
		/// gives null. A supported server returning null is treated as an error.
		/// </summary>
		public IMassSpectrum ExtractAverageScan( MSRawItem item, IRange<int> scanNumberRange, String filter, MassOptions massOptions, Double delayTime )
		{
			var serverVersion = GetServerVersion( item );
			bool isAvailable = serverVersion >= SchemaVersions.VersionWithExtractAverageScan73
				|| ( serverVersion < SchemaVersions.Version73Base && serverVersion >= SchemaVersions.VersionWithExtractAverageScan );
			if ( !isAvailable )
				return null;
			MSRawItemData itemData = item.Data;
			MSFileHeader header = item.FileHeader as MSFileHeader;
			if ( !header.HasMSDetector )
				throw new RawDataException( ErrorMessages.MS_NoMSData );

			var fileClient = ConnectionAdapter.RawFileServerClient;
			string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
			string spectrumFileId = itemData.FileId;
			if ( spectrumFileId == null )
			{
				throw new ArgumentNullException( "ItemData.FileId" );
			}
			FileIdentification fileIdentification
				= new FileIdentification( dataVaultName, spectrumFileId, itemData.RawFileHash, FileIdentification.FileTypeEx.MSSource );
			CmScan rawResult = fileClient.ExtractAverageScan( fileIdentification, header.MSDeviceIdentification, scanNumberRange, filter, MSConvertHelper.ConvertInput( massOptions ), delayTime );
			if ( rawResult == null )
				throw new RawDataException( ErrorMessages.MS_InvalidResultFromServer );

			return new MSScanWrapper( MSConvertHelper.ConvertOutput( rawResult ) );
		}

		/// <summary>
		/// Same gate and error handling as the range overload, averaging an explicit list of scan
		/// numbers instead of a range with filter and mass options.
		/// </summary>
		public IMassSpectrum ExtractAverageScan( MSRawItem item, IEnumerable<Int32> scanNumbers, Double delayTime )
		{
			var serverVersion = GetServerVersion( item );
			bool isAvailable = serverVersion >= SchemaVersions.VersionWithExtractAverageScan73
				|| ( serverVersion < SchemaVersions.Version73Base && serverVersion >= SchemaVersions.VersionWithExtractAverageScan );
			if ( !isAvailable )
				return null;
			MSRawItemData itemData = item.Data;
			MSFileHeader header = item.FileHeader as MSFileHeader;
			if ( !header.HasMSDetector )
				throw new RawDataException( ErrorMessages.MS_NoMSData );

			var fileClient = ConnectionAdapter.RawFileServerClient;
			string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
			string spectrumFileId = itemData.FileId;
			if ( spectrumFileId == null )
			{
				throw new ArgumentNullException( "ItemData.FileId" );
			}
			FileIdentification fileIdentification
				= new FileIdentification( dataVaultName, spectrumFileId, itemData.RawFileHash, FileIdentification.FileTypeEx.MSSource );
			CmScan rawResult = fileClient.ExtractAverageScan( fileIdentification, header.MSDeviceIdentification, scanNumbers, delayTime );
			if ( rawResult == null )
				throw new RawDataException( ErrorMessages.MS_InvalidResultFromServer );

			return new MSScanWrapper( MSConvertHelper.ConvertOutput( rawResult ) );
		}

		/// <summary>
		/// No version gate here; a null list from the server raises an error and any other result
		/// is converted scan by scan.
		/// </summary>
		public IList<IMassSpectrum> ExtractScans( MSRawItem item, IEnumerable<Int32> scanNumbers, ExtractScanOptions extractOption )
		{
			MSRawItemData itemData = item.Data;
			MSFileHeader header = item.FileHeader as MSFileHeader;
			if ( !header.HasMSDetector )
				throw new RawDataException( ErrorMessages.MS_NoMSData );

			var fileClient = ConnectionAdapter.RawFileServerClient;
			string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
			string spectrumFileId = itemData.FileId;
			if ( spectrumFileId == null )
			{
				throw new ArgumentNullException( "ItemData.FileId" );
			}
			FileIdentification fileIdentification
				= new FileIdentification( dataVaultName, spectrumFileId, itemData.RawFileHash, FileIdentification.FileTypeEx.MSSource );
			List<CmScan> rawResults
				= fileClient.ExtractScans( fileIdentification, header.MSDeviceIdentification, scanNumbers, MSConvertHelper.ConvertInput( extractOption ) );
			if ( rawResults == null )
				throw new RawDataException( ErrorMessages.MS_InvalidResultFromServer );
			return MSConvertHelper.ConvertOutput( rawResults );
		}

		/// <summary>
		/// Like the scan-number overload but selects scans by a filter string.
		/// </summary>
		public IList<IMassSpectrum> ExtractScans( MSRawItem item, string scanFilter, ExtractScanOptions extractOption )
		{
			MSRawItemData itemData = item.Data;
			MSFileHeader header = item.FileHeader as MSFileHeader;
			if ( !header.HasMSDetector )
				throw new RawDataException( ErrorMessages.MS_NoMSData );

			var fileClient = ConnectionAdapter.RawFileServerClient;
			string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
			string spectrumFileId = itemData.FileId;
			if ( spectrumFileId == null )
			{
				throw new ArgumentNullException( "ItemData.FileId" );
			}
			FileIdentification fileIdentification
				= new FileIdentification( dataVaultName, spectrumFileId, itemData.RawFileHash, FileIdentification.FileTypeEx.MSSource );
			var extractOptions = MSConvertHelper.ConvertInput( extractOption );
			List<CmScan> rawResults
				= fileClient.ExtractScans( fileIdentification, header.MSDeviceIdentification, scanFilter, extractOptions );
			if ( rawResults == null )
				throw new RawDataException( ErrorMessages.MS_InvalidResultFromServer );
			return MSConvertHelper.ConvertOutput( rawResults );
		}

		/// <summary>
		/// Unlike ExtractScans, a null server result means no scan matched within the limits and is
		/// returned as null, not raised as an error.
		/// </summary>
		public IMassSpectrum ExtractNearestScan( MSRawItem item, string scanFilter, double time, double lowerLimit, double upperLimit, ExtractScanOptions options )
		{
			MSRawItemData itemData = item.Data;
			MSFileHeader header = item.FileHeader as MSFileHeader;
			if ( !header.HasMSDetector )
				throw new RawDataException( ErrorMessages.MS_NoMSData );

			var fileClient = ConnectionAdapter.RawFileServerClient;
			string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
			string spectrumFileId = itemData.FileId;
			if ( spectrumFileId == null )
			{
				throw new ArgumentNullException( "ItemData.FileId" );
			}
			FileIdentification fileIdentification
				= new FileIdentification( dataVaultName, spectrumFileId, itemData.RawFileHash, FileIdentification.FileTypeEx.MSSource );
			var extractOptions = MSConvertHelper.ConvertInput( options );
			CmScan rawResult
				= fileClient.ExtractNearestScan( fileIdentification, header.MSDeviceIdentification, scanFilter, time, lowerLimit, upperLimit, extractOptions );
			if ( rawResult == null )
				return null;
			return new MSScanWrapper( MSConvertHelper.ConvertOutput( rawResult ) );
		}

		/// <summary>
		/// Converts the status log's header and entries into one client-side log object.
		/// </summary>
		public IStatusLog GetStatusLog( MSRawItem item )
		{
			MSRawItemData itemData = item.Data;
			MSFileHeader header = item.FileHeader as MSFileHeader;
			if ( !header.HasMSDetector )
				throw new RawDataException( ErrorMessages.MS_NoMSData );

			var fileClient = ConnectionAdapter.RawFileServerClient;
			string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
			string spectrumFileId = itemData.FileId;
			if ( spectrumFileId == null )
			{
				throw new ArgumentNullException( "ItemData.FileId" );
			}
			FileIdentification fileIdentification
				= new FileIdentification( dataVaultName, spectrumFileId, itemData.RawFileHash, FileIdentification.FileTypeEx.MSSource );
			GetStatusLogResult statusLogInformation
				= fileClient.GetStatusLog( fileIdentification, header.MSDeviceIdentification );

			return MSConvertHelper.ConvertOutput( statusLogInformation.HeaderInformation, statusLogInformation.Entries );
		}

		/// <summary>
		/// Same pattern as GetStatusLog, for the tune data header and entries.
		/// </summary>
		public ITuneData GetTuneData( MSRawItem item )
		{
			MSRawItemData itemData = item.Data;
			MSFileHeader header = item.FileHeader as MSFileHeader;
			if ( !header.HasMSDetector )
				throw new RawDataException( ErrorMessages.MS_NoMSData );

			var fileClient = ConnectionAdapter.RawFileServerClient;
			string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
			string spectrumFileId = itemData.FileId;
			if ( spectrumFileId == null )
			{
				throw new ArgumentNullException( "ItemData.FileId" );
			}
			FileIdentification fileIdentification
				= new FileIdentification( dataVaultName, spectrumFileId, itemData.RawFileHash, FileIdentification.FileTypeEx.MSSource );
			var result = fileClient.GetTuneData( fileIdentification, header.MSDeviceIdentification );

			return MSConvertHelper.ConvertOutput( result.HeaderInformation, result.Entries );
		}

		/// <summary>
		/// Returns the server's strings unchanged, with no conversion step.
		/// </summary>
		public IList<String> GetInstrumentMethods( MSRawItem item )
		{
			MSRawItemData itemData = item.Data;
			MSFileHeader header = item.FileHeader as MSFileHeader;
			if ( !header.HasMSDetector )
				throw new RawDataException( ErrorMessages.MS_NoMSData );

			var fileClient = ConnectionAdapter.RawFileServerClient;
			string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
			string spectrumFileId = itemData.FileId;
			if ( spectrumFileId == null )
			{
				throw new ArgumentNullException( "ItemData.FileId" );
			}
			FileIdentification fileIdentification
				= new FileIdentification( dataVaultName, spectrumFileId, itemData.RawFileHash, FileIdentification.FileTypeEx.MSSource );
			return fileClient.GetInstrumentMethods( fileIdentification, header.MSDeviceIdentification );
		}

		#endregion offline extraction

		#region online extraction

		/// <summary>
		/// Builds a minimal header that holds only the device identification from the slim server
		/// call; the online methods below need nothing more. Returns null when the server has no
		/// device information yet.
		/// </summary>
		public MSFileHeader LoadOnlineFileHeader( MSRawItem item )
		{
			AssertServerIs7_2( item );

			MSRawItemData itemData = item.Data;

			var fileClient = ConnectionAdapter.RawFileServerClient;
			string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
			string spectrumFileId = itemData.FileId;
			if ( spectrumFileId == null )
			{
				throw new ArgumentNullException( "ItemData.FileId" );
			}
			FileIdentification fileIdentification =
				new FileIdentification( dataVaultName, spectrumFileId, itemData.RawFileHash, FileIdentification.FileTypeEx.MSSource );
			DeviceIdentification result;
			using ( var perfTimer = new PerformanceTimer( "LoadOnlineFileHeader", item.Url.ToString(), s_PerfLog ) )
			{
				result = fileClient.GetSlimMSFileInformation( fileIdentification );
			}
			if ( result == null )
				return null;

			MSFileHeader fileHeader = new MSFileHeader
									  {
										  MSDeviceIdentification = result
									  };
			return fileHeader;
		}

		/// <summary>
		/// Returns the server's instrument information strings for the device in the given header;
		/// the header must come from LoadOnlineFileHeader or a full load so its device
		/// identification is set.
		/// </summary>
		public String[] LoadOnlineFilters( MSRawItem item, MSFileHeader fileHeader )
		{
			AssertServerIs7_2( item );

			MSRawItemData itemData = item.Data;

			var fileClient = ConnectionAdapter.RawFileServerClient;
			string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
			string spectrumFileId = itemData.FileId;
			if ( spectrumFileId == null )
			{
				throw new ArgumentNullException( "ItemData.FileId" );
			}
			FileIdentification fileIdentification
				= new FileIdentification( dataVaultName, spectrumFileId, itemData.RawFileHash, FileIdentification.FileTypeEx.MSSource );
			string[] instrumentInformations;
			using ( var perfTimer = new PerformanceTimer( "LoadOnlineFilters", item.Url.ToString(), s_PerfLog ) )
			{
				instrumentInformations = fileClient.GetSlimInstrumentInformation( fileIdentification, fileHeader.MSDeviceIdentification );
			}
			return instrumentInformations;
		}

		/// <summary>
		/// Performs the actual server call for one signal inside its own operation scope. Mass
		/// options are always passed as null, so the server applies its own handling.
		/// </summary>
		private MSSignal LoadMSDataHelper( MSRawItem item, IMSSignalExtractionParameters parameters, MSFileHeader header )
		{
			MSRawItemData itemData = item.Data;

			using ( RawFileOperationScope scope = new RawFileOperationScope() )
			{
				var fileClient = ConnectionAdapter.RawFileServerClient;
				string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
				string spectrumFileId = itemData.FileId;
				if ( spectrumFileId == null )
				{
					throw new ArgumentNullException( "ItemData.FileId" );
				}
				FileIdentification fileIdentification
					= new FileIdentification( dataVaultName, spectrumFileId, itemData.RawFileHash, FileIdentification.FileTypeEx.MSSource );
				CmMassOptions massOptions = null;

				var serverSettings = MSConvertHelper.ConvertInput( parameters );

				using ( var perfTimer = new PerformanceTimer( "LoadMSDataHelper", item.Url.ToString(), s_PerfLog ) )
				{

					MSSignal result
						= fileClient.ExtractMSSignal( fileIdentification, header.MSDeviceIdentification, serverSettings, massOptions );

					return result;
				}
			}
		}

		/// <summary>
		/// Decides whether to go through the shared signal cache or straight to the server. The
		/// cache is used only when the data source host is remote, the item's parent is an
		/// Injection, and its status value is 3.
		/// </summary>
		public MSSignal ExtractOnlineMSSignal( MSRawItem item, IMSSignalExtractionParameters parameters, MSFileHeader header )
		{
			Injection rawDataItemSource = item.Parent as Injection;
			bool useCacheForOnlineAcquisitions =
					!item.DataSource.Host.IsLocalHost &&
					rawDataItemSource != null &&
					rawDataItemSource.Status.Value == 3; // acquiring

			bool devCacheEnabled = true;
			// A missing app setting leaves the cache enabled. A present value enables it only when
			// it equals "true" ignoring case, so "TRUE" enables it and "yes" or "1" disables it.
			string enableCache = ConfigurationManager.AppSettings[ "UseSharedRawDataCache" ];
			if ( enableCache != null )
			{
				devCacheEnabled = enableCache.Equals( "true", StringComparison.InvariantCultureIgnoreCase );
			}

			var result = default( MSSignal );
			using ( var perfTimer = new PerformanceTimer( "ExtractOnlineMSSignal", item.Url.ToString(), s_PerfLog ) )
			{
				if ( useCacheForOnlineAcquisitions && devCacheEnabled )
				{
					// The key combines file id, data source and extraction parameters, so
					// different parameters on the same file are cached separately; the loader runs
					// only when the key is absent.
					result = SignalCache.GetOrAddMSData(
						new SignalCacheKeyMS( item.Data.FileId, item.DataSource.ToString(), parameters ),
						() => LoadMSDataHelper( item, parameters, header ) );
				}
				else
				{
					result = LoadMSDataHelper( item, parameters, header );
				}
			}

			return result;
		}

		/// <summary>
		/// Asks for the latest scan matching the filter within searchRange; a null result means
		/// none yet and is returned as null.
		/// </summary>
		public IMassSpectrum ExtractOnlineLatestScan( MSRawItem item, MSFileHeader header, string scanFilter, double searchRange, ExtractScanOptions options )
		{
			MSRawItemData itemData = item.Data;

			var fileClient = ConnectionAdapter.RawFileServerClient;
			string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
			string spectrumFileId = itemData.FileId;
			if ( spectrumFileId == null )
			{
				throw new ArgumentNullException( "ItemData.FileId" );
			}
			FileIdentification fileIdentification
				= new FileIdentification( dataVaultName, spectrumFileId, itemData.RawFileHash, FileIdentification.FileTypeEx.MSSource );
			var extractOptions = MSConvertHelper.ConvertInput( options );
			CmScan rawResult;
			using ( var perfTimer = new PerformanceTimer( "ExtractOnlineLatestScan", item.Url.ToString(), s_PerfLog ) )
			{
				rawResult
					= fileClient.ExtractLatestScan( fileIdentification, header.MSDeviceIdentification, scanFilter, searchRange, extractOptions );
			}
			if ( rawResult != null )
				return new MSScanWrapper( MSConvertHelper.ConvertOutput( rawResult ) );
			else
				return null;
		}

		/// <summary>
		/// Servers older than AssemblyVersionWithExtractScanStatistics get an empty list rather
		/// than an exception.
		/// </summary>
		public IList<ScanStatistics> ExtractScanStatistics( MSRawItem item, IEnumerable<Int32> scanNumbers )
		{
			var serverVersion = GetServerVersion( item );
			if ( serverVersion < SchemaVersions.AssemblyVersionWithExtractScanStatistics )
			{
				return new List<ScanStatistics>();
			}

			MSRawItemData itemData = item.Data;
			MSFileHeader header = item.FileHeader as MSFileHeader;
			if ( !header.HasMSDetector )
			{
				throw new RawDataException( ErrorMessages.MS_NoMSData );
			}

			var fileClient = ConnectionAdapter.RawFileServerClient;
			string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;
			string spectrumFileId = itemData.FileId;
			// This method rejects an empty FileId as well as a null one.
			if ( string.IsNullOrEmpty( spectrumFileId ) )
			{
				throw new ArgumentNullException( "ItemData.FileId" );
			}
			FileIdentification fileIdentification
				= new FileIdentification( dataVaultName, spectrumFileId, itemData.RawFileHash, FileIdentification.FileTypeEx.MSSource );
			List<CmScanStatistics> rawResults
				= fileClient.ExtractScanStatistics( fileIdentification, header.MSDeviceIdentification, scanNumbers );
			if ( rawResults == null )
			{
				throw new RawDataException( ErrorMessages.MS_InvalidResultFromServer );
			}
			return rawResults.Select( stats => MSConvertHelper.ConvertOutput( stats ) ).ToList();
		}

		#endregion online extraction
		#endregion extraction

		#region private: server communication


		/// <summary>
		/// Opens its own operation scope and identifies the file by id and RawFileTypeEx only, with
		/// no hash. The hash and needed method version come back through the out parameters.
		/// </summary>
		private void GetRawDataHashFromFile( String fileId, ItemHashMethod method, ItemHashAlgorithm algorithm, ItemHashOptions options, Version serverVersion, Boolean isVerifying, out Byte[] hash, out ItemHashMethod neededVersion )
		{
			using ( RawFileOperationScope scope = new RawFileOperationScope() )
			{
				var fileClient = ConnectionAdapter.RawFileServerClient;
				string dataVaultName = ConnectionAdapter.DataSourceInfo.Name;

				FileIdentification fileIdentification = new FileIdentification( dataVaultName, fileId, null, RawFileTypeEx );
				fileClient.GetDataHash( fileIdentification, algorithm, method, options, serverVersion, isVerifying, RawFileContentType.Data, out hash, out neededVersion );
			}
		}
		#endregion private: server communication

		/// <summary>
		/// Guard used before the raw file operations: it throws DataCompatibilityException, whose
		/// message gives both the required and the actual server version, when the item's server is
		/// older than AssemblyVersionWithMSCommands.
		/// </summary>
		private void AssertServerIs7_2( IDataItem item )
		{
			var serverVersion = GetServerVersion( item );
			if ( serverVersion < SchemaVersions.AssemblyVersionWithMSCommands )
			{
				throw new DataCompatibilityException(
					String.Format(
						System.Globalization.CultureInfo.CurrentCulture,
						ErrorMessages.OldDataVaultServer,
						SchemaVersions.AssemblyVersionWithMSCommands,
						serverVersion ) );
			}
		}
	}
	#endregion
}
