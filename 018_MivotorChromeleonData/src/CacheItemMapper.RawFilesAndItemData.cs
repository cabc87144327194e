/*
 * Reads custom field definitions and their distinct values from the type definition and custom
 * value tables, creates and deletes raw data files through the connection's raw file server
 * client, and checks item versions against reference versions before reads and writes. It also
 * fills ItemData from a result row, choosing columns by the present schema version. Display
 * settings and extensible data are stored as GZip-compressed text, and additional item data as an
 * LZMA payload behind a header. Whether a type has raw data depends only on a subclass overriding
 * FileIdColumn to return a column. The base raw file members return Unspecified, Undefined or null
 * until a subclass overrides them.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;
using System.Text;
using System.Security;
using System.Data;
using System.IO.Compression;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Collections.Generic;
using System.ServiceProcess;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data.Properties;
using ErrorMessages = Mivotor.Chromeleon.Data.Common.ErrorMessages;
using DatabaseSchema = Mivotor.Chromeleon.Data.Server.DatabaseSchema;
using RawFileService = Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Common.Serialization;
using Brimerel.Chromeleon;

namespace Mivotor.Chromeleon.Data
{
    internal abstract partial class CacheItemMapper : ItemMapper, IItemAdapter
	{
        #region Protected Methods

        /// <summary>
        /// Returns one entry per distinct value row of the custom field with this short name in
        /// this collection, pairing the typed value with its string form. The string column is
        /// always selected. A numeric or date column is added only for Double or DateTime, so the
        /// column list and the result column text stay in step. Example: for DateTime the statement
        /// selects the string and date-time columns, and each row yields (dateValue, stringValue).
        /// </summary>
        protected IEnumerable<ICustomFieldValueInfo> GetCustomFieldValueInfos(string shortName, ValueTypeId dataType, string collection)
        {
            IList<ICustomFieldValueInfo> customFieldValueInfos = new List<ICustomFieldValueInfo>();
            IList<DataColumn> columns = new List<DataColumn>();
            columns.Add(DatabaseSchema.CustomValueStringValueColumn);
            string resultColumns = SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.CustomValueStringValueColumn);
            switch (dataType)
            {
                case ValueTypeId.Double:
                    columns.Add(DatabaseSchema.CustomValueNumericValueColumn);
                    resultColumns += ", " + SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.CustomValueNumericValueColumn);
                    break;

                case ValueTypeId.DateTime:
                    columns.Add(DatabaseSchema.CustomValueDateTimeValueColumn);
                    resultColumns += ", " + SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.CustomValueDateTimeValueColumn);
                    break;
            }

            // The inner query finds the mapping names of the type definitions that match the short
            // name and collection. The outer query then selects the distinct value columns of
            // custom values with those mapping names. Doubled braces survive formatting as {0} and
            // {1}, which become parameter placeholders.
            string sqlStatement = string.Format(
                CultureInfo.InvariantCulture,
                "SELECT DISTINCT {6} FROM {0} WHERE {2} IN (SELECT DISTINCT {3} FROM {1} WHERE {4} = {{0}} AND {5} = {{1}})",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.CustomValueTable),
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.TypeDefinitionTable),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.CustomValueMappingNameColumn),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TypeDefinitionMappingNameColumn),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TypeDefinitionShortNameColumn),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TypeDefinitionTypeCollectionColumn),
                resultColumns
            );

            // The parameters are added in the same order as the placeholders: short name for {0},
            // collection for {1}.
            List<CommandParameter> parameters = new List<CommandParameter>();
            parameters.Add(new CommandParameter(CommandManager.TypeConverters, "SHORT_NAME", shortName));
            parameters.Add(new CommandParameter(CommandManager.TypeConverters, "FIELD_COLLECTION", collection));

            var fieldValueRows = CommandManager.Select(sqlStatement, parameters, columns);

            foreach (var row in fieldValueRows)
            {
                string stringValue = (string)row[DatabaseSchema.CustomValueStringValueColumn];

                object value;
                // Types other than Double, DateTime and String throw NotSupportedException, but
                // only when a row is read, so an empty result still returns an empty list.
                switch (dataType)
                {
                    case ValueTypeId.DateTime:
                        value = row[DatabaseSchema.CustomValueDateTimeValueColumn];
                        break;

                    case ValueTypeId.Double:
                        value = row[DatabaseSchema.CustomValueNumericValueColumn];
                        break;

                    case ValueTypeId.String:
                        value = stringValue;
                        break;

                    default:
                        throw new NotSupportedException();
                }

                var valueRow = new CustomFieldValueInfo(value, stringValue);
                customFieldValueInfos.Add(valueRow);
            }

            return customFieldValueInfos;
        }

        /// <summary>
        /// Loads the custom field definitions of a collection (mapping name, short name, long name
        /// and data type) and keeps at most one definition per mapping name. Rows for which
        /// LoadCustomFieldInfo returns null are skipped. When several rows share a mapping name,
        /// the first one loaded is kept. The duplicate check scans the list once per row, so the
        /// cost grows with the square of the number of fields.
        /// </summary>
        protected IEnumerable<ICustomFieldInfo> GetCustomFieldInfos(string collection)
        {
            IList<ICustomFieldInfo> customFieldInfos = 
                new List<ICustomFieldInfo>();

            StringBuilder sqlStatementBuilder = new StringBuilder();
            IList<DataColumn> columns = new List<DataColumn>();

            columns.Add(DatabaseSchema.TypeDefinitionMappingNameColumn);
            columns.Add(DatabaseSchema.TypeDefinitionShortNameColumn);
            columns.Add(DatabaseSchema.TypeDefinitionLongNameColumn);
            columns.Add(DatabaseSchema.TypeDefinitionDataTypeColumn);

            sqlStatementBuilder.AppendFormat(CultureInfo.InvariantCulture, "SELECT DISTINCT {0} FROM ",
                CreateResultColumnText(columns));
            sqlStatementBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} WHERE {1} = {{0}}",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.TypeDefinitionTable),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TypeDefinitionTypeCollectionColumn));


            // Supplies the collection as parameter 0 for the {0} placeholder in the statement
            // above.
            QueryExpression collectionCheck =
                new ColumnEqualsValueExpression(CommandManager.ConnectionMetadata,
                    DatabaseSchema.TypeDefinitionTypeCollectionColumn,
                    collection, 0);

            string sqlStatement = sqlStatementBuilder.ToString();
            var rows = CommandManager.Select(sqlStatement, collectionCheck.GetCommandParameters(), columns);
            foreach (var row in rows)
            {
                var fieldInfo = LoadCustomFieldInfo(row, collection);
                if (fieldInfo != null)
                {
                    // Mapping name is the uniqueness key here; rows that differ only in short
                    // name, long name or data type still count as duplicates.
                    var duplicatedCustomFieldInfo = customFieldInfos.FirstOrDefault(s => s.MappingName == fieldInfo.MappingName);

                    if (duplicatedCustomFieldInfo == null)
                    {
                        customFieldInfos.Add(fieldInfo);
                    }
                }
            }

            return customFieldInfos;
        }

        /// <summary>
        /// Gets the short name and data type of every custom field
        /// defined for the given collection.
        /// </summary>
        /// <param name="collection">The name of the collection to look for.</param>
        protected IEnumerable<KeyValuePair<string, ValueTypeId>> GetCustomFields(string collection)
        {
            // Unlike the other custom field queries, a null collection is refused before any SQL
            // is built.
            if (collection == null)
                throw new ArgumentNullException("collection");
            IList<KeyValuePair<string, ValueTypeId>> customFields = new List<KeyValuePair<string, ValueTypeId>>();

            StringBuilder sqlStatementBuilder = new StringBuilder();
            IList<DataColumn> columns = new List<DataColumn>();

            columns.Add(DatabaseSchema.TypeDefinitionShortNameColumn);
            columns.Add(DatabaseSchema.TypeDefinitionDataTypeColumn);

            sqlStatementBuilder.AppendFormat(CultureInfo.InvariantCulture, "SELECT DISTINCT {0} FROM ",
                CreateResultColumnText(columns));
            sqlStatementBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} WHERE {1} = {{0}}",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.TypeDefinitionTable),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TypeDefinitionTypeCollectionColumn));


            QueryExpression collectionCheck =
                new ColumnEqualsValueExpression(CommandManager.ConnectionMetadata,
                    DatabaseSchema.TypeDefinitionTypeCollectionColumn,
                    collection, 0);

            string sqlStatement = sqlStatementBuilder.ToString();
            var rows = CommandManager.Select(sqlStatement, collectionCheck.GetCommandParameters(), columns);
            // No de-duplication beyond the DISTINCT in the query is done, so a short name stored
            // with two data types yields two entries.
            foreach (var row in rows)
            {
                string shortName = (string)row[DatabaseSchema.TypeDefinitionShortNameColumn];
                ValueTypeId dataType = (ValueTypeId)row[DatabaseSchema.TypeDefinitionDataTypeColumn];
                customFields.Add(new KeyValuePair<string, ValueTypeId>(shortName, dataType));
            }
            return customFields;
        }

        /// <summary>
        /// Asks the raw file server to create a file for the item in this data source and returns
        /// the new file id. The file type comes from RawFileType and RawFileTypeEx, and the item's
        /// copied id is passed along. The item is expected to be a DataItem, since its
        /// FileTransactionId is read and written. The transaction id goes in by reference, and the
        /// value the server leaves in it is stored back on the item.
        /// </summary>
        public string CreateRawFile(IRawDataItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			DataItem dataItem = item as DataItem;
			// The server call runs inside the scope, which is disposed when the method leaves,
			// including when CreateFile throws.
			using (RawFileOperationScope scope = new RawFileOperationScope())
			{
				Guid transactionId = dataItem.FileTransactionId;
				var fileIdent = ConnectionAdapter.RawFileServerClient.CreateFile(ConnectionAdapter.DataSourceInfo.Name, ref transactionId, RawFileType, RawFileTypeEx, item.CopiedId);
				dataItem.FileTransactionId = transactionId;
				return fileIdent.FileId;
			}
		}
		
		/// <summary>
		/// Deletes the item's raw file on the server under the item's file transaction id. An item
		/// with a null or empty file id causes no server call at all. The file is identified by
		/// data source name, file id, the item's raw file hash and the extended file type. The
		/// transaction id is passed by reference from a local copy, so the item's FileTransactionId
		/// is not updated here.
		/// </summary>
		public void DeleteIntermediateRawFile(IRawDataItem rawDataItem)
		{
			if (rawDataItem == null)
				throw new ArgumentNullException("rawDataItem");

			string fileId = rawDataItem.FileId;
			if (!string.IsNullOrEmpty(fileId))
			{
				DataItem dataItem = rawDataItem as DataItem;
				Guid txnId = dataItem.FileTransactionId;

				using (RawFileOperationScope scope = new RawFileOperationScope())
				{
					var fileServerClient = ConnectionAdapter.RawFileServerClient;
					// A connection without a raw file server client keeps no raw data files, so
					// deletion is refused with InvalidOperationException.
					if (fileServerClient == null)
						throw new InvalidOperationException("This data vault does not use raw data files.");
					var dataSourceName = ConnectionAdapter.DataSourceInfo.Name;
					var fileIdent = new RawFileService.FileIdentification(dataSourceName, fileId, rawDataItem.RawFileHash, RawFileTypeEx);

					fileServerClient.DeleteFile(fileIdent, ref txnId, rawDataItem.CopiedId);
				}
			}
		}

		#endregion Protected Methods

		#region Virtual Prototypes
		/// <summary>
		/// The file type sent to the server by CreateRawFile; subclasses override it, and the base
		/// reports Undefined.
		/// </summary>
		protected virtual RawFileService.FileIdentification.FileType RawFileType
		{
			get { return RawFileService.FileIdentification.FileType.Undefined; }
		}

		/// <summary>
		/// The extended file type used in every file identification in this file, including
		/// creation, both deletions and the existence check.
		/// </summary>
		protected virtual RawFileService.FileIdentification.FileTypeEx RawFileTypeEx
		{
			get { return RawFileService.FileIdentification.FileTypeEx.Chromeleon; }
		}

		/// <summary>
		/// The base insert and update members write nothing and report Unspecified. Only overrides
		/// transfer file data.
		/// </summary>
		public virtual RawDataRange InsertFileData(IRawDataItem item, string fileId)
		{
			return RawDataRange.Unspecified;
		}

		protected virtual RawDataRange InsertTempFileData(RawFileService.IRawFileClient fileClient, string dataVaultName, bool redirected, IRawDataItem item, Guid seqId, Guid txnId)
		{
			return RawDataRange.Unspecified;
		}

		/// <summary>
		/// Sends the same item to each raw file client in order and returns the range reported by
		/// the first client. Ranges from later clients are discarded, but their inserts still run.
		/// Example: with clients A and B returning rA and rB, both inserts happen and rA is
		/// returned. With no clients nothing is written and Unspecified is returned.
		/// </summary>
		public virtual RawDataRange InsertTempFileData(IEnumerable<RawFileClientIdent> rawFileClients, IRawDataItem item, Guid seqId, Guid txnId)
		{
			RawDataRange rawDataRange = RawDataRange.Unspecified;
			bool gotRawDataRangeFromFirstClient = false;
			foreach (RawFileClientIdent ident in rawFileClients)
			{
				RawDataRange receivedRange = InsertTempFileData(ident.Client, ident.DataVaultName, ident.Redirected, item, seqId, txnId);
				if (!gotRawDataRangeFromFirstClient)
					rawDataRange = receivedRange; // First client is the master to return the raw data range
				// Set after the first iteration, so every later client's range is ignored.
				gotRawDataRangeFromFirstClient = true;
			}
			return rawDataRange;
		}

		public virtual RawDataRange UpdateFileData(IRawDataItem item, string fileId)
		{
			return RawDataRange.Unspecified;
		}

		/// <summary>
		/// Deletes a raw file by id only if the server reports that it exists. A missing file just
		/// logs a warning, so deleting the same id twice does not throw. The identification carries
		/// no hash, unlike DeleteIntermediateRawFile. The caller's transaction id is passed through
		/// by reference and receives whatever the server leaves in it.
		/// </summary>
		public void DeleteRawFile(string fileId, ref Guid fileTransactionId, Guid copiedId)
		{
			if (fileId == null)
				throw new ArgumentNullException("fileId");

			RawFileService.IRawFileClient fileServerClient = ConnectionAdapter.RawFileServerClient;
			RawFileService.FileIdentification fileIdent = new RawFileService.FileIdentification(ConnectionAdapter.DataSourceInfo.Name, fileId, null, RawFileTypeEx);

			// The existence check is told whether the connection's server supports safe reads.
			bool serverSupportsSafeFileExists = ConnectionAdapter.ServerSupportsSafeReads;
			if (fileServerClient.FileExists(fileIdent, serverSupportsSafeFileExists))
			{
				fileServerClient.DeleteFile(fileIdent, ref fileTransactionId, copiedId);
			}
			else
			{
				Log.WarnFormat("[{0}] DeleteFileData: FileNotFound FileId=\"{1}\"", ConnectionManager.ConnectionId, fileId);
			}
		}
		#endregion Virtual Prototypes
		#region Internal Static Methods
		internal static bool ServerSupportsSafeReads(IDataItem item, out Version serverVersion)
		{
			serverVersion = GetServerVersion(item);
			return (serverVersion >= SchemaVersions.AssemblyVersionWithCompressedAuditTrail &&
			         serverVersion < new Version(7, 2, 0, 0)) ||
			       serverVersion >= SchemaVersions.AssemblyVersionWithCompressedAuditTrail_7_2;
		}

		/// <summary>
		/// Picks a data source in priority order: first the raw file data source of an IRawDataItem
		/// whose data is loaded, then the item's DataSource, then its OldDataSource. If none is set
		/// it returns Version 0.0; otherwise it returns the host's current type version. The first
		/// and third steps cast to DataItem, so an item reaching them must be one.
		/// </summary>
		internal static Version GetServerVersion(IDataItem item)
		{
			IDataSource currentDataSource = null;
			if ((item is IRawDataItem) && ((DataItem)item).DataLoaded)
			{
				currentDataSource = ((IRawDataItem)item).RawFileDataSource;
			}
			if (currentDataSource == null)
			{
				currentDataSource = item.DataSource;
			}
			if (currentDataSource == null)
			{
				currentDataSource = ((DataItem)item).OldDataSource;
			}
			if (currentDataSource == null)
			{
				return new Version();
			}
			return currentDataSource.Host.CurrentTypeVersion;
		}
		#endregion Internal Static Methods
		#region Virtual Methods
		/// <summary>
		/// Does nothing in the base class; overriders add custom property values to the item.
		/// </summary>
		protected virtual void CreateCustomPropertyValues(IDataItem item)
		{
		}
		
		
		#endregion Virtual Methods

		#region Initialization
		/// <summary>
		/// Finds the raw file id stored for one version, filtering the version id column by the
		/// given id.
		/// </summary>
		protected string GetRawFileId(Guid versionId)
		{
			var queryExpressions = new List<QueryExpression>();
			queryExpressions.Add(new ColumnEqualsValueExpression(ConnectionMetadata, DatabaseSchema.VersionIdColumn, versionId, 0));
			return GetRawFileId(queryExpressions);
		}

		/// <summary>
		/// Finds the raw file id for an item, filtering the version item id column by the item's
		/// Id.
		/// </summary>
		protected string GetRawFileId(IDataItem item)
		{
			var queryExpressions = new List<QueryExpression>();
			queryExpressions.Add(new ColumnEqualsValueExpression(ConnectionMetadata, DatabaseSchema.VersionItemIdColumn, item.Id, 0));
			return GetRawFileId(queryExpressions);
		}

		/// <summary>
		/// Selects the FileIdColumn value matching the filters. Any result that is not a string,
		/// including null, comes back as null.
		/// </summary>
		private string GetRawFileId(IEnumerable<QueryExpression> parameters)
		{
			var fileId = CommandManager.SelectScalar(parameters, FileIdColumn) as string;
			return fileId;
		}

		/// <summary>
		/// Null here, which makes TypeHasRawData false. A subclass that returns a column makes its
		/// type count as having raw data and sets which column GetRawFileId reads.
		/// </summary>
		protected virtual DataColumn FileIdColumn
		{
			get { return null; }
		}

		protected bool TypeHasRawData
		{
			get { return FileIdColumn != null; }
		}
		#endregion Initialization

		#region IItemAdapter Members

		/// <summary>
		/// The base answer depends only on the mapper's type, never on the item passed in.
		/// </summary>
		public virtual bool HasRawData(IRawDataItem item)
		{
			return TypeHasRawData;
		}

		#endregion IItemAdapter Members

		#region Protected Methods

		/// <summary>
		/// True for schemas from VersionWithRawFileHashing73 on, or for schemas below Version73Base
		/// that are at least VersionWithRawFileHashing. Schemas from Version73Base up to below
		/// VersionWithRawFileHashing73 are excluded, so each line of schemas has its own threshold.
		/// </summary>
		protected bool SchemaSupportsRawFileHashing
		{
			get { return (PresentSchemaVersion >= SchemaVersions.VersionWithRawFileHashing73 ||
			              (PresentSchemaVersion <  SchemaVersions.Version73Base &&
			               PresentSchemaVersion >= SchemaVersions.VersionWithRawFileHashing)); }
		}

		/// <summary>
		/// Checks that the application may read an item of the given type version.
		/// </summary>
		/// <param name="item">The item to read.</param>
		/// <param name="itemTypeVersion">The format version of the item type and instance
		/// as recorded in the vault's database.</param>
		protected void CheckReadCompatibility(IDataItem item, Version itemTypeVersion)
		{
			Version requiredVersion;
			string message;
			// Reads are checked only against the application's data layer version through the
			// application compatibility manager. When a read is refused, the manager's own message
			// is preferred, and the generic message with the item URL and required version is used
			// only when that message is null or empty.
			if (!IsOperationCompatible(itemTypeVersion, ProductInfo.DataLayerVersion, VersionCompatibilityOperations.Read, ConnectionAdapter.ApplicationCompatibilityManager, out requiredVersion, out message))
			{
				if (string.IsNullOrEmpty(message))
				{
					message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotReadAppIncompatibleItemVersion, item.Url, requiredVersion);
				}
				throw new DataCompatibilityException(message);
			}
		}

		/// <summary>
		/// Checks that the item may be written with respect to this vault's schema version,
		/// the schema version of the original remote vault and the application version.
		/// </summary>
		/// <param name="item">The item to write.</param>
		internal void CheckWriteCompatibility(IDataItem item)
		{
			// The three checks run in this order, and the first failure throws, so the later
			// checks never run for that item.
			CheckWriteCompatibilityWithSchemaVersion(item);
			CheckWriteCompatibilityWithRemoteSchemaVersion(item);
			CheckWriteCompatibilityWithApplicationVersion(item);
		}
		
		/// <summary>
		/// Checks write compatibility against this vault's hosting schema version.
		/// </summary>
		/// <param name="item">The item to write.</param>
		protected virtual void CheckWriteCompatibilityWithSchemaVersion(IDataItem item)
		{
			// Compares the item's current type version with this vault's present schema version
			// using the schema compatibility manager.
			CheckWriteCompatibility(item, ConnectionAdapter.PresentSchemaVersion,
				ConnectionAdapter.SchemaCompatibilityManager,
				ErrorMessages.CannotWriteSchemaIncompatibleItemVersion);
		}
		
		/// <summary>
		/// Checks write compatibility against the remote data source's hosting schema version,
		/// if the item has one.
		/// </summary>
		/// <param name="item">The item to write.</param>
		private void CheckWriteCompatibilityWithRemoteSchemaVersion(IDataItem item)
		{
			// Only items of redirected sequences carry redirect info.
			Version dataVaultSchemaVersion = item.RedirectInfo == null ? null : item.RedirectInfo.OriginalDataVaultSchemaVersion;
			// Items without redirect info, or whose redirect info holds no original schema
			// version, skip this check entirely.
			if (dataVaultSchemaVersion != null)
			{
				CheckWriteCompatibility(item, dataVaultSchemaVersion,
					ConnectionAdapter.SchemaCompatibilityManager,
					ErrorMessages.CannotWriteRemoteSchemaIncompatibleItemVersion);
			}
		}
		
		/// <summary>
		/// Checks write compatibility against the application's data layer version.
		/// </summary>
		/// <param name="item">The item to write.</param>
		protected virtual void CheckWriteCompatibilityWithApplicationVersion(IDataItem item)
		{
			// Compares the item's current type version with the application's data layer version
			// using the application compatibility manager.
			CheckWriteCompatibility(item, ProductInfo.DataLayerVersion,
				                        ConnectionAdapter.ApplicationCompatibilityManager,
				                        ErrorMessages.CannotWriteAppIncompatibleItemVersion);
		}
		
		/// <summary>
		/// Shared write check: compares the item's current type version with the given reference
		/// version through the given manager. When the write is refused and the manager gives no
		/// message, exceptionFormat is filled with the item URL and the required version. Either
		/// way DataCompatibilityException is thrown.
		/// </summary>
		private void CheckWriteCompatibility(IDataItem item, Version referenceVersion, VersionCompatibilityManager compatibilityManager, string exceptionFormat)
		{
			Version requiredVersion;
			string message;
			if (!IsOperationCompatible(item.CurrentTypeVersion, referenceVersion, VersionCompatibilityOperations.Write, compatibilityManager, out requiredVersion, out message))
			{
				if (string.IsNullOrEmpty(message))
				{
					message = string.Format(CultureInfo.CurrentCulture, exceptionFormat, item.Url, requiredVersion);
				}
				throw new DataCompatibilityException(message);
			}
		}

		/// <summary>
		/// Treats the manager's result as flags: the operation passes only when every bit of the
		/// requested operation is set in the returned compatibility. Example: if the result lacks
		/// the Write bit and Write is requested, the masked value differs from Write. The required
		/// version and message are then fetched for the same type and versions, and false is
		/// returned. On success both outputs are null.
		/// </summary>
		private bool IsOperationCompatible(Version itemVersion, Version referenceVersion, VersionCompatibilityOperations operation, VersionCompatibilityManager compatibilityManager, out Version requiredVersion, out string message)
		{
			VersionCompatibilityOperations compatibility = compatibilityManager.GetCompatibility(TypeId, itemVersion, referenceVersion);
			if ((compatibility & operation) != operation)
			{
				requiredVersion = compatibilityManager.GetRequiredReferenceVersion(TypeId, itemVersion, referenceVersion, operation);
				message = compatibilityManager.GetRequiredReferenceVersionMessage(TypeId, itemVersion, referenceVersion, operation);
				return false;
			}
			requiredVersion = null;
			message = null;
			return true;
		}

		/// <summary>
		/// Sets the links of the item data; the base implementation only validates the arguments.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Honouring rule")]
		protected virtual void SetLinks(ItemData data, IDictionary<LinkUsage, IList<ItemLinkTransferData>> links, IDataSource dataSource)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			if (links == null)
				throw new ArgumentNullException("links");
		}

		/// <summary>
		/// Fills ItemData from one result row: transaction number, display settings, optional type
		/// version and hashes, cache data, version hash, extensible data and additional data. It
		/// then passes the row on to the object overload. Columns read with the indexer must be
		/// present in the row, or KeyNotFoundException is thrown. Columns guarded by ContainsKey or
		/// TryGetValue are optional.
		/// </summary>
		protected void SetItemData(ItemData data, IDictionary<DataColumn, object> resultRow)
		{
			long lastTransactionNumber;
			// Schemas from VersionWithRefactoredTransactionColumns on keep the last transaction
			// number in the item-update column; older schemas keep it in the older update column.
			// Either value must be a long.
			if (PresentSchemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
			{
				lastTransactionNumber = (long) resultRow[DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn];
			}
			else
			{
				lastTransactionNumber = (long)resultRow[DatabaseSchema.ItemLastUpdateTransactionNumberColumn];
			}

			data.LastTransactionNumber = lastTransactionNumber;
			// This column must be present in the row. A value that is not a byte array becomes
			// null and is then treated as default settings.
			object raw = resultRow[DatabaseSchema.VersionDisplaySettingsColumn];
			byte[] displaySettingsBlob = raw as byte[];
			string displaySettings = DecodeDisplaySettings(displaySettingsBlob);
			// A null or empty blob, or one that decompresses to empty text, marks the settings as
			// default and stores an empty string rather than null.
			if (string.IsNullOrEmpty(displaySettings))
			{
				data.DisplaySettingsAreDefault = true;
				data.DisplaySettings = string.Empty;
			}
			else
			{
				data.DisplaySettingsAreDefault = false;
				data.DisplaySettings = displaySettings;
			}
			if (resultRow.ContainsKey(DatabaseSchema.VersionTypeVersionColumn))
			{
				string typeVersion = (string)resultRow[DatabaseSchema.VersionTypeVersionColumn];
				// new Version throws on text that is not in major.minor[.build[.revision]] form.
				data.StoredTypeVersion = new Version(typeVersion);
			}
			if (resultRow.ContainsKey(DatabaseSchema.VersionDataHashColumn))
			{
				byte[] dataHash = (byte[])resultRow[DatabaseSchema.VersionDataHashColumn];
				data.DataHash = dataHash;
			}
			if (resultRow.ContainsKey(DatabaseSchema.ItemHashColumn))
			{
				byte[] itemHash = (byte[])resultRow[DatabaseSchema.ItemHashColumn];
				data.ItemHash = itemHash;
			}
			if (resultRow.ContainsKey(DatabaseSchema.CacheDataColumn))
			{
				byte[] cacheDataBlob = (byte[])resultRow[DatabaseSchema.CacheDataColumn];
				data.CacheData.SetStrongReferenceTo(cacheDataBlob);
			}

            // The version hash is set only when both hash columns are present. The two transaction
            // number columns are then read without a check, so they must come with the hashes.
            if (resultRow.ContainsKey(DatabaseSchema.VersionItemHashColumn) &&
                resultRow.ContainsKey(DatabaseSchema.LogicalVersionHashColumn))
            {
                var versionHash = (byte[]) resultRow[DatabaseSchema.VersionItemHashColumn];
                var logicalVersionHash = (byte[]) resultRow[DatabaseSchema.LogicalVersionHashColumn];
                var versionCreateTransactionNumber = (long) resultRow[DatabaseSchema.VersionCreateTransactionNumberColumn];
                var logicalVersionCreateTransactionNumber =
                    (long) resultRow[DatabaseSchema.LogicalVersionCreateTransactionNumberColumn];

                byte[] resultingHash;
                // The hash of whichever record was created by the later transaction wins, and ties
                // go to the version hash. Example: version at 100 and logical version at 120 gives
                // the logical version hash; 120 and 120 gives the version hash.
                if (logicalVersionCreateTransactionNumber > versionCreateTransactionNumber)
                {
                    resultingHash = logicalVersionHash;
                }
                else
                {
                    resultingHash = versionHash;
                }

                data.VersionHash = resultingHash;
            }

            object extensionDataRaw;
            byte[] extensionDataBlob = null;
            // A missing extension column or a non-byte-array value leaves the blob null, which
            // SetExtensibleDataToItemData handles by keeping or defaulting the current data.
            if (resultRow.TryGetValue(DatabaseSchema.VersionExtensionDataColumn,
                                           out extensionDataRaw))
            {
                extensionDataBlob = extensionDataRaw as byte[];
            }
            SetExtensibleDataToItemData(data, extensionDataBlob);

            // Additional data is decoded only when both the present schema and the item's stored
            // type version reach VersionWithUnversionedAdditionalItemData. Otherwise an empty
            // AdditionalItemData is set, so the property is never left null here.
            if (PresentSchemaVersion >= SchemaVersions.VersionWithUnversionedAdditionalItemData &&
                data.StoredTypeVersion >= SchemaVersions.VersionWithUnversionedAdditionalItemData)
            {
                byte[] rawAdditionalData = (byte[])resultRow[DatabaseSchema.ItemUnversionedAdditionalDataColumn];
                AdditionalItemData additionalData = ExtractAdditionalData(rawAdditionalData);
                data.AdditionalItemData = additionalData;
            }
            else
            {
                data.AdditionalItemData = new AdditionalItemData();
            }

            // The cast to object selects the other SetItemData overload, so this call does not
            // recurse into this method.
            SetItemData((object)data, resultRow);
        }

        /// <summary>
        /// Sets (or replaces the current) instance of the ExtensibleData data structure
        /// into the argument ItemData instance.
        /// </summary>
        /// <remarks>
        /// For the deserialization of this, see GetExtensibleDataFromBlob().
        /// </remarks>
        protected void SetExtensibleDataToItemData(ItemData data, 
                                                   byte[] extensibleDataBlob)
        {
            // The blob is always deserialized, even when the result is discarded. ExtensibleData
            // is replaced when a blob exists or when nothing is loaded yet. With a null blob and
            // data already present, the current data stays. Example: a first load with no blob
            // stores CreateDefaultExtensibleData's result, while a reload with no blob keeps what
            // was loaded before.
            ExtensibleItemData extensibleData = GetExtensibleDataFromBlob(extensibleDataBlob);
            // The following condition ensures that currently
            // loaded ExtensibleData can be reloaded
            // with proper default data in case the actual
            // blob may be null.
            if (extensibleDataBlob != null || data.ExtensibleData == null)
            {
                data.ExtensibleData = extensibleData;
            }
        }
        
        /// <summary>
        /// Deserializes the ExtensibleData object from a storable character
        /// stream into its memory representation for API consumption.
        /// </summary>
        /// <param name="extensibleDataBlob">Array of bytes from the column
        /// DatabaseSchema.VersionExtensionDataColumn.
        /// 
        /// May be null, in which case the instance provided by
        /// CreateDefaultExtensibleData() is returned.
        /// 
        /// Valid is a GZip stream encoding the XML text of the extensible data.
        /// </param>
        /// <remarks>
        /// If the stored XML cannot be deserialized, the error is logged and
        /// null is returned.
        /// </remarks>
        protected ExtensibleItemData GetExtensibleDataFromBlob(byte[] extensibleDataBlob)
        {
            if (extensibleDataBlob == null)
            {
                return CreateDefaultExtensibleData();
            }

            // decompression
            MemoryStream memoryStream = new MemoryStream(extensibleDataBlob);
            // The whole GZip payload is decompressed into a string before parsing. Invalid GZip
            // data or malformed XML throws here, outside the try below, which only turns
            // CmSerializationException into a logged null.
            GZipStream stream = new GZipStream(memoryStream, CompressionMode.Decompress);
            StreamReader xmlStreamReader = new StreamReader(stream);
            string s = xmlStreamReader.ReadToEnd();
            // Closing the reader also closes the GZip and memory streams beneath it.
            xmlStreamReader.Close();

            // Build a wrapping XML document to parse from
            XmlDocument document = new XmlDocument();
            document.LoadXml(s);
            CmDataReader reader = new CmDataReader(document, ExtensibleDataKnownTypes);
            reader.Conditions.AddDefine("LoadSaveDataVault", true);
            ExtensibleItemData extensibleItemData = null;
            try
            {
                extensibleItemData = reader.Source.ReadKnownObject<ExtensibleItemData>(ExtensibleDataXmlTag,
                            ExtensibleDataUnknownType, true);
            }
            catch (CmSerializationException ex)
            {
                Log.Error(ex.Message, ex);
            }

            return extensibleItemData;
        }
        
        /// <summary>
        /// Creates the ExtensibleItemData for usage in the ItemData
        /// when no extensible data is stored for a vault item.
        /// </summary>
        /// <remarks>
        /// For usage of this, see the method GetExtensibleDataFromBlob().
        /// </remarks>
        protected virtual ExtensibleItemData CreateDefaultExtensibleData()
        {
            // Null in the base class, so items with no stored blob end up with null ExtensibleData
            // unless a subclass supplies a default.
            return null;
        }

        #endregion Protected Methods

        /// <summary>
        /// Sets prefetched data of the item from the result row.
        /// The base implementation does nothing.
        /// </summary>
        /// <param name="item">The item to load.</param>
        /// <param name="resultRow">The data to use for loading.</param>
        public virtual void SetPrefetchedData(IDataItem item, IDictionary<DataColumn, object> resultRow)
        {
        }
        #region Private Methods

        /// <summary>
        /// A null or empty blob returns an empty string without touching GZip. Otherwise the whole
        /// blob is decompressed and read as text, with StreamReader's default UTF-8 encoding and
        /// byte order mark detection.
        /// </summary>
        private string DecodeDisplaySettings(byte[] displaySettingsBlob)
		{
			if (displaySettingsBlob == null || displaySettingsBlob.Length == 0)
			{
				return string.Empty;
			}

			MemoryStream memoryStream = new MemoryStream(displaySettingsBlob);
			GZipStream stream = new GZipStream(memoryStream, CompressionMode.Decompress);
			StreamReader xmlStreamReader = new StreamReader(stream);
			string displaySettings = xmlStreamReader.ReadToEnd();
			xmlStreamReader.Close();
			return displaySettings;
		}

        /// <summary>
        /// Decodes the additional item data blob. A header gives the sizes, the offset where the
        /// payload starts and the compression method. Only LZMA is accepted; any other method
        /// throws InvalidDataException with the resource message. The LZMA payload is decompressed
        /// into memory, read as an XML fragment, and its first element is deserialized as
        /// AdditionalItemData.
        /// </summary>
        private AdditionalItemData ExtractAdditionalData(byte[] blob)
        {
            // argument possibly null
            if (blob == null)
            {
                return new AdditionalItemData();
            }
            // PreviousBlobSize, BlobSize, CompressionMethod
            int previousBlobSize, blobSize;
            short blobOffset;
            AdditionalDataCompressionMethod compressionMethod;
            AdditionalItemDataCompression.ReadHeader(blob,
                                        out previousBlobSize,
                                        out blobSize,
                                        out blobOffset,
                                        out compressionMethod);
            if (compressionMethod == AdditionalDataCompressionMethod.Lzma)
            {
                MemoryStream memoryStreamIn = new MemoryStream(blob);
                // Decompression starts at the header's offset, so the header bytes are not fed to
                // the decompressor.
                memoryStreamIn.Position = blobOffset;

                MemoryStream memoryStreamOut = new MemoryStream();
                
                Mivotor.Common.CmLzma.LzmaDecompressor lzmaDecompressor 
                    = new Mivotor.Common.CmLzma.LzmaDecompressor();
                lzmaDecompressor.Uncompress(memoryStreamIn, memoryStreamOut);

                // Read XML data from stream
                memoryStreamOut.Seek(0, SeekOrigin.Begin);
                // Fragment conformance accepts content without a document declaration. Turning off
                // character checking lets characters outside the XML range through instead of
                // failing the read.
                XmlReaderSettings readerSettings =
                    new XmlReaderSettings
                        {
                            ConformanceLevel = ConformanceLevel.Fragment,
                            CheckCharacters = false
                        };
                XmlReader xmlReaderRoot = XmlReader.Create(memoryStreamOut, readerSettings);
                xmlReaderRoot.MoveToContent();
                // Empty output, or first content that is not an element, throws
                // InvalidDataException, so the subtree read below always starts at an element.
                if (xmlReaderRoot.EOF)
                {
                    throw new InvalidDataException();
                }

                if (xmlReaderRoot.NodeType != System.Xml.XmlNodeType.Element)
                {
                    throw new InvalidDataException();
                }

                // Only the first element's subtree is loaded; anything after it in the fragment is
                // ignored.
                XmlReader xmlReader = xmlReaderRoot.ReadSubtree();
                XmlDocument doc = new XmlDocument();
                doc.Load(xmlReader);
                CmDataReader reader = new CmDataReader(doc, Enumerable.Empty<Type>());

                var tempData = new AdditionalItemData();
                AdditionalItemData additionalData;
                // tempData is passed in as the starting object, but the instance returned through
                // the out parameter is the one stored on the item.
                reader.Source.ReadObject("AdditionalItemData", tempData,
                                                      true, out additionalData);
                return additionalData;
            }
            else
            {
                throw new InvalidDataException(
                    Resources.ErrorInvalidCompressedAdditionalItemData);
            }
        }

		/// <summary>
		/// True when the server version from GetServerVersion is at least
		/// AssemblyVersionWithRawDataStatistic. The version found is also returned through the out
		/// parameter.
		/// </summary>
		private static bool ServerSupportsGetRawDataStatistic(IDataItem item, out Version rawServerVersion)
		{
			rawServerVersion = GetServerVersion(item);
			return rawServerVersion >= SchemaVersions.AssemblyVersionWithRawDataStatistic;
		}
        #endregion Private Methods
    }
}
