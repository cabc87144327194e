using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Sequences are special containers that support redirects and signed versions
	/// </summary>
	internal partial class SequenceStorage : ContainerStorage
	{
		/// <summary>
		/// For accessing the signature data of the sequence versions
		/// </summary>
		private ElectronicSignatureStorage SignatureStorage { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="commandManager">Encapsulates the database access logic</param>
		/// <param name="generalStorages">Tools for accessing items of type "General"</param>
		/// <param name="itemStorages">Special storages can use this to access the item type-specific storages</param>
		/// <param name="simpleItemStorages">Storages that access versioned tables that are not items (like reporting format X values)</param>
		/// <param name="compatibility">Provides support for various schema versions</param>
		public SequenceStorage(CommandManager commandManager, GeneralStorages generalStorages,
			DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages,
			VersionCompatibility compatibility)
			: base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
		{
			// Signature rows are handled by this separate storage, so inserts, logical updates and
			// deletes of versions must also go through it.
			SignatureStorage = new ElectronicSignatureStorage(commandManager);

			// These bindings extend the version columns of the base container storage; each maps a
			// sequence table column to the transfer data property named here.
			VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceInstrumentColumn, "Instrument"));
			VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceServerColumn, "Server"));
			VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequencePrefChannelColumn, "PreferredChannel"));
			VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceOriginalProcedureColumn, "OriginalProcedure"));
			VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceDesignatedSignatureStatesColumn, "DesignatedSignatureStates"));
			VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceRedirectUrlColumn, "RedirectUrl"));
			VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceOriginalUrlColumn, "OriginalUrl"));
			// The redirect user is bound as a Guid, with the extra flag passed as true, unlike the
			// plain column bindings.
			VersionColumnBindings.Add(new GuidColumnBinding(DatabaseSchema.SequenceRedirectUserColumn, "RedirectUser", true));
			VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceOriginalDataVaultInfoColumn, "OriginalDataVaultInfo"));
			// The title column is fed from the Comment property, because the title itself is held
			// further up in the lineage.
			VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SequenceTitleColumn, "Comment")); // Title is up in the lineage
		}

		/// <summary>
		/// Returns information about redirection stored in the database for a given version of a sequence item
		/// </summary>
		/// <param name="itemId">The ID if the sequence to load the infomation for</param>
		/// <param name="schemaVersion">Version of the schema to use for loading; determines if the "OriginalUrl" will be returned and it
		/// also determines how the other schema fields are serialized should they differ between the schema version</param>
		/// <returns>Redirection information between sequence and its raw data</returns>
		public RedirectInfoData LoadRedirectInfo(Guid itemId, Version schemaVersion)
		{
			// Only the current version is read, so the redirect info returned always reflects the
			// latest committed state.
			var pair = LoadItemData(itemId, TransactionConstants.CurrentVersionTransactionNumber, schemaVersion);
			var sequenceData = pair.Value as SequenceTransferData;
			var retval = new RedirectInfoData();

			// The database may hold URLs with the chrom-redir marker scheme; callers are always
			// given the chrom scheme. An empty or null URL leaves the property unset.
			if (!String.IsNullOrEmpty(sequenceData.RedirectUrl))
			{
				retval.RedirectUrl = new Uri(sequenceData.RedirectUrl);
				if (retval.RedirectUrl.Scheme == "chrom-redir")
				{
					var builder = new UriBuilder(retval.RedirectUrl);
					builder.Scheme = "chrom";
					retval.RedirectUrl = builder.Uri;
				}
			}

			if (!String.IsNullOrEmpty(sequenceData.OriginalUrl))
			{
				retval.OriginalUrl = new Uri(sequenceData.OriginalUrl);
				if (retval.OriginalUrl.Scheme == "chrom-redir")
				{
					var builder = new UriBuilder(retval.OriginalUrl);
					builder.Scheme = "chrom";
					retval.OriginalUrl = builder.Uri;
				}
			}

			// The item IDs and vault versions live in the extensible data blob, not in dedicated
			// columns, so the blob must be deserialized to read them.
			var ex = SequenceSerializationExtensions.DeserializeExtensibleSequenceDataSurrogate(sequenceData.ExtensibleData);
			retval.OriginalDataVaultSchemaVersion = ex.OriginalDataVaultSchemaVersion;
			retval.OriginalDataVaultServiceVersion = ex.OriginalDataVaultServiceVersion;
			retval.XVaultServiceVersion = ex.XVaultServiceVersion;
			retval.OriginalItemId = ex.OriginalItemId;
			retval.RedirectedItemId = ex.RedirectItemId;
			retval.UsesMSDevice = ex.UsesMSDevice;

			// Data vault settings are stored as serialized text and are copied into the existing
			// settings object rather than replacing it.
			var dv = sequenceData.OriginalDataVaultInfo.DeserializeDataVaultSettings();
			retval.OriginalDataVaultSettings.SetAllSettings(dv);

			retval.User = sequenceData.RedirectUser;
			return retval;
		}
		
		/// <summary>
		/// This method is called when a new item or new version is saved.
		/// </summary>
		/// <param name="items">The items to insert new versions for; will all be sequence-type</param>
		/// <param name="versions">The versions to insert; unique ID of the outer dictionary is the sequence (item) ID</param>
		/// <param name="schemaVersion">Version of the schema to store for; store according to the old schema version</param>
		public override void InsertItemsSpecial(IList<ItemTransferData> items, Dictionary<Guid, IList<VersionTransferData>> versions,
			Version schemaVersion)
		{
			// A copy of the list is taken before the base insert runs, so the loops below work on
			// their own list.
			var inserted = items.ToList();

			base.InsertItemsSpecial(inserted, versions, schemaVersion);
			// Every sequence item is expected to be lockable; a different item type makes the cast
			// throw.
			var lockables = inserted.Cast<LockableItemTransferData>().ToList();
			var ids = new HashSet<Guid>();
			// Parent IDs are collected into a set so that each parent path is resolved only once,
			// even when many sequences share a folder.
			foreach (var lockable in lockables) ids.Add(lockable.ParentId);
			var paths = new Dictionary<Guid, String>();
			foreach (var id in ids) paths[id] = ItemInfoTools.GetConcatenatedPath(id);

			foreach (var lockable in lockables)
			{
				// The concatenated parent path is passed on with the item so the container data is
				// stored with its physical location.
				var path = paths[lockable.ParentId];
				InsertContainerData(lockable, path);
			}
		}
		
		/// <summary>
		/// This method is called when new versions for items are saved.
		/// </summary>
		/// <param name="versions">The version to insert</param>
		/// <param name="schemaVersion">Version of the schema to store for; store according to the old schema version</param>
		public override void InsertVersionsSpecial(IList<VersionTransferData> versions,
			Version schemaVersion)
		{
			// The base call must run first because it assigns the version IDs that the signature
			// rows reference.
			base.InsertVersionsSpecial(versions, schemaVersion);
			// We need to also serialize the signature here
			foreach (var version in versions)
			{
				var data = version as SequenceTransferData;
				var signature = data.Signature;
				// Signatures are silently dropped for schema versions that do not support them,
				// and a version without a signature stores nothing.
				if (signature != null && SignatureStorage.IsSignatureSupportedBySchema(schemaVersion))
				{
					// The version ID is already assigned by the base implementation
					Debug.Assert(version.VersionId != Guid.Empty);
					SignatureStorage.Insert(data.VersionId, signature, schemaVersion);
				}
			}
		}
		
		/// <summary>
		/// Updates the redirect informaton for a certain version bypassing all normal validation and commit rules
		/// </summary>
		/// <param name="version">Transfer data about the version to update the redirect information in; only the info in the following four values is
		/// actually stored: SequenceTransferData.RedirectUrl, SequenceTransferData.OriginalUrl, SequenceTransferData.RedirectUser and
		/// SequenceTransferData.OriginalDataVaultInfo; the version ID provided with this argument is not relevant; the currernt version as in GetCurrentVersion
		/// is updated</param>
		/// NOTE: *** WARNING ***
		/// This is used solely in the Redirect method of SequenceItemTransferProvider. The reason this bypasses all normal procedures (including not updating the
		/// SequenceUpdated method of SequenceTransferData nor does it handle signatures) is that it is being used to establish the controlled redirects that can
		/// no longer be done at commit time. The presence of commit time validation for redirects implemented in
		/// Mivotor.Chromeleon.SequenceProvider.UpdateData has left us with a paradox. We no longer can use the SaveOperationContext functions to commit a transaction
		/// with a change to the redirect info because it will be validated and the validation code won't let the redirect info change until the change to it has
		/// been committed. The solution is to either clean up this whole mechanism by redesigning it (our first choice) or insulate the redirect info from
		/// the usual save operation that fires for every save.
		/// <param name="context">Context that describes the current save operation; needs to be passed into any Update call</param>
		/// <param name="schemaVersion">Version of the schema to update for; The SchemaVersions here would be passed around a bit</param>
		public void UpdateRedirectInfo(SequenceTransferData version, SaveOperationContext context, Version schemaVersion)
		{
			// All three arguments are required; failing fast here keeps a partial update from
			// being written.
			if (version == null) throw new ArgumentNullException("version");
			if (schemaVersion == null) throw new ArgumentNullException("schemaVersion");
			if (context == null) throw new ArgumentNullException("context");

			// The version ID carried by the argument is ignored; the update always targets the
			// current version of the item.
			var currentVersion = ItemInfoTools.GetCurrentVersion(version.ItemId, schemaVersion);
			// First get the existing version of the extensible data blob
			var keys = new Dictionary<DataColumn, object>();
			keys[DatabaseSchema.VersionIdColumn] = currentVersion.VersionId;
			// The existing blob is read back so that fields unrelated to redirects survive the
			// merge below.
			var oldBlob = CommandManager.SelectScalar(keys, DatabaseSchema.VersionExtensionDataColumn) as byte[];
			// Now deserialize it to preserve what's not being updated
			var oldEx = SequenceSerializationExtensions.DeserializeExtensibleSequenceDataSurrogate(oldBlob);
			// Get the blob being passed in and overwrite its redirect-related data with the current data from the database;
			var newEx = SequenceSerializationExtensions.DeserializeExtensibleSequenceDataSurrogate(version.ExtensibleData);
			// Only the redirect-related fields come from the caller; everything else in the blob
			// keeps its stored value.
			oldEx.OriginalItemId = newEx.OriginalItemId;
			oldEx.RedirectItemId = newEx.RedirectItemId;
			oldEx.OriginalDataVaultSchemaVersion = newEx.OriginalDataVaultSchemaVersion;
			oldEx.OriginalDataVaultServiceVersion = newEx.OriginalDataVaultServiceVersion;
			oldEx.XVaultServiceVersion = newEx.XVaultServiceVersion;
			oldEx.UsesMSDevice = newEx.UsesMSDevice;
			// Now store it back as the updated version of the current update info version
			oldBlob = SequenceSerializationExtensions.SerializeExtensibleSequenceDataSurrogate(oldEx);
			
			// Next go through the URLs -- see if we need to also update their chrom-redir scheme equivalents
			// The equivalents should only come into play if the current operation is trying to set redirect info data
			var redirectUrl = version.RedirectUrl;
			var originalUrl = version.OriginalUrl;
			// The chrom-redir scheme is written only when both the original and the redirect item
			// IDs are set, marking a controlled redirect; otherwise URLs are stored unchanged.
			if (newEx.OriginalItemId != Guid.Empty && newEx.RedirectItemId != Guid.Empty)
			{
				if (!String.IsNullOrEmpty(redirectUrl))
				{
					var builder = new UriBuilder(redirectUrl);
					builder.Scheme = "chrom-redir";
					redirectUrl = builder.ToString();
				}
				if (!String.IsNullOrEmpty(originalUrl))
				{
					var builder = new UriBuilder(originalUrl);
					builder.Scheme = "chrom-redir";
					originalUrl = builder.ToString();
				}
			}

			// Now store it all back
			var items = new Dictionary<DataColumn, object>();
			items[DatabaseSchema.SequenceRedirectUrlColumn] = redirectUrl;
			items[DatabaseSchema.SequenceOriginalUrlColumn] = originalUrl;
			// An empty Guid is stored as a database null, so "no redirect user" reads back as null
			// and not as an all-zero ID.
			items[DatabaseSchema.SequenceRedirectUserColumn] = (version.RedirectUser == Guid.Empty) ? null : version.RedirectUser;
			items[DatabaseSchema.SequenceOriginalDataVaultInfoColumn] = version.OriginalDataVaultInfo;
			items[DatabaseSchema.VersionExtensionDataColumn] = oldBlob;

			// The sequence row is keyed by the current version ID. This key is added to the same
			// dictionary, so the version ID key from the select stays in it.
			keys[DatabaseSchema.SequenceIdColumn] = currentVersion.VersionId;
			CommandManager.Update(items, keys);
			// Finally, update the last base item timestamp
			CommonStorage.SetLastItemUpdate(new Guid[] { version.ItemId }, context, true, false);
		}
	
		/// <summary>
		/// Determines whether the sequence can be written to; this requires checking if the server supports a redirect to
		/// a particular MS data file, which is currently the only case when writing to sequence data is not permitted.
		/// </summary>
		/// <param name="sequences">IDs of the sequences to check for </param>
		/// <param name="schemaVersion">The schema version to adhere to when checking the database, including.</param>
		/// <returns>Snapshot of create transaction numbers of the individual sequences</returns>
		public IDictionary<Guid, SequenceWriteProtectionStatus> GetSequencesWriteProtectionStates(IEnumerable<Guid> sequences,
			Version schemaVersion)
		{
			// Sequences with no current version row get no entry, so callers must treat a missing
			// key as having no protection data.
			var resultData = new Dictionary<Guid, SequenceWriteProtectionStatus>();

			var columns = new List<JoinedTableColumn>() { new JoinedTableColumn(DatabaseSchema.VersionItemIdColumn) };
			// Since we need just the redirect URL and the info about there being an electronic signature we
			// don't need to load full sequence transfer data
			if (schemaVersion >= SchemaVersions.VersionWithElectronicSignature)
			{
				columns.Add(new JoinedTableColumn(DatabaseSchema.ElectronicSignatureStatusColumn, TableJoinType.LeftOuterJoin));
			}
			if (schemaVersion >= SchemaVersions.VersionWithRedirectInfo)
			{
				columns.Add(new JoinedTableColumn(DatabaseSchema.SequenceRedirectUrlColumn));
				columns.Add(new JoinedTableColumn(DatabaseSchema.SequenceRedirectUserColumn));
			}
			var conditions = new List<QueryExpression>();
			int logicalPosition = 0;
			// These two conditions select the version that is current, meaning created at or
			// before the current-version number and not yet invalidated.
			conditions.Add(new ColumnOperatorValueExpression(MetaData, DatabaseSchema.VersionCreateTransactionNumberColumn,
				TransactionConstants.CurrentVersionTransactionNumber, "<=", logicalPosition++));
			conditions.Add(new ColumnOperatorValueExpression(MetaData, DatabaseSchema.VersionInvalidateTransactionNumberColumn,
				TransactionConstants.CurrentVersionTransactionNumber, ">", logicalPosition++));

			var nsequences = sequences.Cast<Object>();
			// IDs are queried in chunks of 300 to keep the IN list small; for example, 650 IDs
			// take three queries of 300, 300 and 50.
			foreach (var chunk in ChunkEnumerator.GetChunks(nsequences, 300))
			{
				var inExpression = new ColumnOperatorInExpression(MetaData, DatabaseSchema.VersionItemIdColumn, "IN", chunk, logicalPosition);
				conditions.Add(inExpression);

				// Dictionary.Add throws if a sequence returns two rows, which relies on the left
				// join producing at most one signature row per version.
				foreach (var row in CommandManager.Select(conditions, columns, new OrderColumn[0]))
				{
					Uri url = null;
					Object urlField;
					if (row.TryGetValue(DatabaseSchema.SequenceRedirectUrlColumn, out urlField))
					{
						var sUrl = urlField as string;
						url = String.IsNullOrEmpty(sUrl) ? null : new Uri(sUrl);
						if (url != null && url.Scheme == "chrom-redir")
						{
							// Convert the redirect URL with chrom-redir scheme to the usable
							// chrom scheme for the user to see.  Also, this lets the redirect
							// validation work correctly on chrom-redir URLs if they are present
							// in the database.

							url = new UriBuilder(url) { Scheme = "chrom" }.Uri;
						}
					}

					Guid userId = Guid.Empty; // Evertyhing else will have no redirect
					Object userField;
					if (row.TryGetValue(DatabaseSchema.SequenceRedirectUserColumn, out userField))
					{
						if (userField is Guid)
						{
							userId = (Guid)userField;
						}
					}

					var signatureStatus = SignatureStatus.None;
					Object statusField;
					if (row.TryGetValue(DatabaseSchema.ElectronicSignatureStatusColumn, out statusField))
					{
						if (statusField is int)
						{
							signatureStatus = (SignatureStatus)(int)statusField;
						}
					}

					var block = new SequenceWriteProtectionStatus()
					{
						SequenceId = (Guid)row[DatabaseSchema.VersionItemIdColumn],
						RedirectUrl = url,
						RedirectUserId = userId,
						ElectronicSignatureStatus = signatureStatus
					};
					resultData.Add(block.SequenceId, block);
				}

				// The chunk's IN condition is removed so that the next chunk reuses only the two
				// version conditions.
				conditions.Remove(inExpression);
			}
			return resultData;
		}
	}
}
