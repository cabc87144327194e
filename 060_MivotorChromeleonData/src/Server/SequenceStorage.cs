using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Sequences are special containers that support redirects and signed versions
	/// </summary>
	internal partial class SequenceStorage : ContainerStorage
	{
		/// <see cref="IItemTypeSpecificStorage.ItemType"/>
		public override ItemTypeId ItemType { get { return ItemTypeId.Sequence; } }

		/// <see cref="IItemTypeSpecificStorage.UpdateMoveRename"/>
		public override void UpdateMoveRename(ItemTransferData item, VersionTransferData version,
			ItemTransactionOptions options, SaveOperationContext context, Version schemaVersion)
		{
			if (options == null) throw new ArgumentNullException("options");
			if (version == null) throw new ArgumentNullException("version");

			// When a move happens in a sequence with a redirect, explicitly fetch all the information from the database
			// and inserrt it back again.  This is because the server deliberately does not support things like updating
			// the redirect for a sequence by itself, without any other property changing as well -- it should really be
			// refactored to do so, but for the time being, we are doing it.
			if (options.Update && options.KeepRedirectInfo)
			{
				var currentVersion = ItemInfoTools.GetCurrentVersion(version.ItemId, schemaVersion);
				var keys = new Dictionary<DataColumn, object>();
				keys[DatabaseSchema.VersionIdColumn] = currentVersion.VersionId;
				var columns = new DataColumn[]
				{
					DatabaseSchema.SequenceRedirectUrlColumn,
					DatabaseSchema.SequenceOriginalUrlColumn,
					DatabaseSchema.SequenceRedirectUserColumn,
					DatabaseSchema.SequenceOriginalDataVaultInfoColumn,
					DatabaseSchema.VersionExtensionDataColumn,
				};

				var results = CommandManager.SelectFirst(keys, columns);
				var redirectUrl = results[DatabaseSchema.SequenceRedirectUrlColumn] as String;
				var originalUrl = results[DatabaseSchema.SequenceOriginalUrlColumn] as String;
				// A null redirect user in the database becomes an empty Guid in the transfer data.
				var redirectUser = results[DatabaseSchema.SequenceRedirectUserColumn] as Guid? ?? Guid.Empty;
				var originalDataVaultInfo = results[DatabaseSchema.SequenceOriginalDataVaultInfoColumn] as String;
				var extension = results[DatabaseSchema.VersionExtensionDataColumn] as byte[];

				var sequenceVersion = version as SequenceTransferData;
				// Only sequence transfer data can carry redirect fields; anything else is rejected
				// before any field is overwritten.
				if (sequenceVersion == null) throw new InvalidOperationException("The current sequence version was not found.");
				sequenceVersion.RedirectUrl = redirectUrl;
				sequenceVersion.OriginalUrl = originalUrl;
				sequenceVersion.RedirectUser = redirectUser;
				sequenceVersion.OriginalDataVaultInfo = originalDataVaultInfo;

				// Replace the existing extensions with the new one.
				var oldExtension = SequenceSerializationExtensions.DeserializeExtensibleSequenceDataSurrogate(extension);
				var newExtension = SequenceSerializationExtensions.DeserializeExtensibleSequenceDataSurrogate(version.ExtensibleData);

				// The redirect IDs and vault versions are taken from the database into the
				// incoming blob. UsesMSDevice is not copied here, so the incoming value for it is
				// kept.
				newExtension.OriginalItemId = oldExtension.OriginalItemId;
				newExtension.RedirectItemId = oldExtension.RedirectItemId;
				newExtension.OriginalDataVaultSchemaVersion = oldExtension.OriginalDataVaultSchemaVersion;
				newExtension.OriginalDataVaultServiceVersion = oldExtension.OriginalDataVaultServiceVersion;
				newExtension.XVaultServiceVersion = oldExtension.XVaultServiceVersion;

				extension = SequenceSerializationExtensions.SerializeExtensibleSequenceDataSurrogate(newExtension);
				version.ExtensibleData = extension;
			}

			// The base move or rename runs after the version data has been patched, so it persists
			// the restored redirect info.
			base.UpdateMoveRename(item, version, options, context, schemaVersion);
		}

		#region Overrides
		/// See <see cref="ItemTypeStorage{ItemType,VersionType}.CreateEmptyItemData"/>
		protected override ItemTransferData CreateEmptyItemData()
		{
			return new LockableItemTransferData();
		}
		
		/// See <see cref="ItemTypeStorage{ItemType,VersionType}.CreateEmptyVersionData"/>
		protected override VersionTransferData CreateEmptyVersionTransferData()
		{
			return new SequenceTransferData();
		}

		/// See <see cref="ItemTypeStorage{ItemType,VersionType}.MoveRenameAllVersions"/>
		protected override void MoveRenameAllVersions(Guid itemId, Guid parentId, int relativeId, Guid copiedId,
			String name, String uniqueName, ItemTransactionOptions options, SaveOperationContext context,
			Version schemaVersion)
		{
			base.MoveRenameAllVersions(itemId, parentId, relativeId, copiedId, name, uniqueName, options, context, schemaVersion);
			// SQL Server specific (backup path stored physically)
			if (options.Move)
			{
				var parentConcatenatedPath = ItemInfoTools.GetConcatenatedPath(parentId);
				UpdatePath(itemId, parentConcatenatedPath);
			}
		}

		/// See <see cref="ItemTypeStorage{ItemType,VersionType}.MoveRenameVersion"/>
		protected override void MoveRenameVersion(Guid versionId, Guid parentId, int relativeId,
			Guid copiedId, String name, String uniqueName,
			ItemTransactionOptions options, SaveOperationContext context, Version schemaVersion)
		{
			// Sequences are only moved or renamed as a whole item through MoveRenameAllVersions,
			// never one version at a time.
			throw new NotSupportedException();
		}

		/// See <see cref="ItemTypeStorage{ItemType,VersionType}.UpdateItem"/>
		protected override void UpdateItem(ItemTransferData item, VersionTransferData version,
			SaveOperationContext context, bool isLogicalUpdate, Version schemaVersion)
		{
			// Parameter checks
			if (item == null) throw new ArgumentNullException("item");
			if (version == null) throw new ArgumentNullException("version");
			if (schemaVersion == null) throw new ArgumentNullException("schemaVersion");

			// In case of sequences we must store the redirect info
			if (schemaVersion >= SchemaVersions.VersionWithRedirectInfo)
			{
				var sequenceVersion = version as SequenceTransferData;
				var dbItems = new List<KeyValuePair<DataColumn, Object>>();
				var redirectUrl = sequenceVersion.RedirectUrl;
				var originalUrl = sequenceVersion.OriginalUrl;
				
				// Get the info from the extensible data since it is marked on the server if the redirection is to
				// a non-sequence item -- that is a raw data item hosted on a server different from the one on which the sequence item is located
				var syncData = SequenceSerializationExtensions.DeserializeExtensibleSequenceDataSurrogate(version.ExtensibleData);
				// The chrom-redir scheme marks a redirect to raw data hosted on a different server
				// and is applied only when both item IDs are set.
				if (syncData.OriginalItemId != Guid.Empty && syncData.RedirectItemId != Guid.Empty)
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

				dbItems.Add(new KeyValuePair<DataColumn, Object>(DatabaseSchema.SequenceRedirectUrlColumn, redirectUrl));
				dbItems.Add(new KeyValuePair<DataColumn, Object>(DatabaseSchema.SequenceOriginalUrlColumn, originalUrl));
				Object userValue = null;
				if (sequenceVersion.RedirectUser != Guid.Empty)
				{
					userValue = sequenceVersion.RedirectUser;
				}
				dbItems.Add(new KeyValuePair<DataColumn, Object>(DatabaseSchema.SequenceRedirectUserColumn, userValue));
				dbItems.Add(new KeyValuePair<DataColumn, Object>(DatabaseSchema.SequenceOriginalDataVaultInfoColumn, sequenceVersion.OriginalDataVaultInfo));
				// The order of these values must match placeholders {0} to {4} in the command
				// built below; the item ID is placeholder {4}.
				dbItems.Add(new KeyValuePair<DataColumn, Object>(DatabaseSchema.VersionItemIdColumn, item.Id));

				// If we were to use the CommandManager and its Update method that would constitute a new version
				// and if the client were to start from scratch, that would start a ddos attack-like cycle between
				// the client and the server, so one uses a simpler and more direct approach.

				var parameters = new List<Object>()
				{
					SyntaxHelper.GetQualifiedTableName(DatabaseSchema.SequenceTable),
					SyntaxHelper.GetQuotedColumnName(DatabaseSchema.SequenceRedirectUrlColumn),
					SyntaxHelper.GetQuotedColumnName(DatabaseSchema.SequenceOriginalUrlColumn),
					SyntaxHelper.GetQuotedColumnName(DatabaseSchema.SequenceRedirectUserColumn),
					SyntaxHelper.GetQuotedColumnName(DatabaseSchema.SequenceOriginalDataVaultInfoColumn),
					SyntaxHelper.GetQuotedColumnName(DatabaseSchema.SequenceIdColumn),
					SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn),
					SyntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable),
					SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionItemIdColumn)
				};
				// The statement updates the redirect columns in place on every version row of the
				// item; no new version is created.
				var command = String.Format("UPDATE {0} SET {1} = {{0}}, {2} = {{1}}, " +
					"{3} = {{2}}, {4} = {{3}} WHERE {5} IN " +
					"(SELECT {6} FROM {7} WHERE {8} = {{4}})",
					parameters.ToArray());

				CommandManager.Execute(command, dbItems);
			}

			// Finish up
			base.UpdateItem(item, version, context, isLogicalUpdate, schemaVersion);
		}

		/// See <see cref="ItemTypeStorage{ItemType,VersionType}.IsLinkSource"/>
		protected override bool IsLinkSource { get { return true; } }

		/// See <see cref="ItemTypeStorage{ItemType,VersionType}.HasCustomValues"/>
		protected override bool HasCustomValues { get { return true; } }

		/// See <see cref="ItemTypeStorage{ItemType,VersionType}.HasFields"/>
		protected override bool HasFields { get { return true; } }

		/// See <see cref="ItemTypeStorage{ItemType,VersionType}.UpdateCurrentVersion"/>
		protected override void UpdateCurrentVersion(ItemTransferData item, VersionTransferData version,
			SaveOperationContext context, Version schemaVersion)
		{
			// The base update runs first; then only the signature is updated logically for the
			// current version.
			base.UpdateCurrentVersion(item, version, context, schemaVersion);

			var seqVersion = version as SequenceTransferData;

			// Nothing but a change of the signature alone is handled here
			if (SignatureStorage.IsSignatureSupportedBySchema(schemaVersion))
			{
				// Since the file is updated when Create or Commit is called
				// wer need not check the reason here
				SignatureStorage.UpdateLogically(seqVersion.VersionId, seqVersion.Signature, schemaVersion);
			}
		}

		/// See <see cref="ItemTypeStorage{ItemType,VersionType}.DeleteVersion"/>
		protected override string DeleteVersion(VersionRecord currentVersion, bool isOnlyVersion,
			CopiedItemPath basePath, IList<CopiedItemPath> rawDataToKeep, Version schemaVersion)
		{
			// Signature rows are deleted before the version itself, so no signature is left
			// pointing at a removed version.
			if (SignatureStorage.IsSignatureSupportedBySchema(schemaVersion))
			{
				SignatureStorage.Delete(new Guid[] { currentVersion.VersionId });
			}
			return base.DeleteVersion(currentVersion, isOnlyVersion, basePath, rawDataToKeep, schemaVersion);
		}

		/// See <see cref="ContainerStorage.DeleteVersionsSpecial"/>
		protected override void DeleteVersionsSpecial(ICollection<Guid> versionIds,
			Version schemaVersion, ApplicationHint hint, Int32 attempt)
		{
			// Signatures go first here as well, for the same reason as when a single version is
			// deleted.
			if (SignatureStorage.IsSignatureSupportedBySchema(schemaVersion))
			{
				SignatureStorage.Delete(versionIds);
			}

			base.DeleteVersionsSpecial(versionIds, schemaVersion, hint, attempt);
		}

		protected override void DeleteSpecialVersionTables(IEnumerable<Guid> versionIds, Version schemaVersion,
			ApplicationHint hint, int attempt)
		{
			// The key columns for the delete are derived from the version columns for this schema,
			// so the batch delete targets only this type's version table.
			var columns = GetVersionColumns(StatementTypes.Delete, schemaVersion);
			var keys = GetVersionKeyColumns(columns).ToList();
			DeleteManyKeysBatch(keys, versionIds);
		}

		/// See <see cref="ItemTypeStorage{ItemType,VersionType}.GetVersionValues"/>
		/// NOTE We need to override this method -- the new version values must
		/// be have their URL modified to account for the chrom-redir scheme
		/// which must appear in the database so that the storage online service
		/// could indentify sequences that had changed
		protected override IEnumerable<Object> GetVersionValues(VersionTransferData version,
			StatementTypes statementType, Version schemaVersion)
		{
			var data = version as SequenceTransferData;
			if (data == null) throw new ArgumentException();

			// Get the values as if they came from a database
			var badChange = false;
			var originalRedirectUrl = data.RedirectUrl;
			var originalOriginalUrl = data.OriginalUrl;
			IEnumerable<Object> retval = null;
			try
			{
				// The marker scheme is applied under the same both-IDs-set rule as in the other
				// write paths.
				var ex = data.ExtensibleData.DeserializeExtensibleSequenceDataSurrogate();
				if (ex.OriginalItemId != Guid.Empty && ex.RedirectItemId != Guid.Empty)
				{
					// Try to convert the URL it at all
					if (!String.IsNullOrEmpty(data.RedirectUrl))
					{
						var builder = new UriBuilder(data.RedirectUrl);
						builder.Scheme = "chrom-redir";
						badChange = true;
						data.RedirectUrl = builder.ToString();
					}

					// Try to convert the original URL it at all
					if (!String.IsNullOrEmpty(data.OriginalUrl))
					{
						var builder = new UriBuilder(data.OriginalUrl);
						builder.Scheme = "chrom-redir";
						badChange = true;
						data.OriginalUrl = builder.ToString();
					}
				}

				retval = base.GetVersionValues(version, statementType, schemaVersion);
			}
			finally
			{
				// The finally block restores the caller-visible URLs even if the base call throws,
				// so the marker scheme reaches only the database values.
				if (badChange)
				{
					// Put the URL back in case the modified URL were about to be cached elswehere
					data.RedirectUrl = originalRedirectUrl;
					data.OriginalUrl = originalOriginalUrl;
				}
			}

			return retval;
		}
		
		#endregion
	}
}
