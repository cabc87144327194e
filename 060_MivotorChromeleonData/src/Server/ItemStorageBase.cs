/*
 * Gives derived item storages schema-version-aware lists of database columns, plus matching value
 * lists, for item rows and version rows. It also writes the logical-version rows that track
 * updates. Each column method has a value counterpart that emits entries in the same order under
 * the same schema-version tests, because the nth value is paired with the nth column. The
 * ForUpdate lists are appended as the tail of the full lists, so the pairing holds for both
 * inserts and updates. Logical versions go through the shared CommandManager: one update closes
 * the rows still marked with the final transaction number, and one insert adds the next numbered
 * row. A column added for a new schema version must go into a column method and its value method
 * at the same position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Abstract super class for the item storages.
	/// </summary>
	internal abstract class ItemStorageBase
	{
		/// <summary>
		/// Message for when a value list and its column list differ in length, the mismatch that
		/// breaks positional pairing.
		/// </summary>
		protected const string InvalidValueCount = "Implementation error; number of values differs from number of columns.";

		#region Constructors

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		protected ItemStorageBase(CommandManager commandManager, GeneralStorages generalStorages)
		{
			// Both arguments are required. The CommonSimpleItemStorage built below gets the same
			// CommandManager and general storages, so it writes through the same command manager
			// as this storage.
			if (commandManager == null)
				throw new ArgumentNullException("commandManager");
			if (generalStorages == null)
				throw new ArgumentNullException("generalStorages");

			// InsertNextLogicalVersion reads the current logical version number from here.
			ItemInfoTools = generalStorages.InfoTools;

			CommandManager = commandManager;
			CommonSimpleItemStorage = new CommonSimpleItemStorage(CommandManager, generalStorages);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Full item column list for inserts: the read-only id, then the update columns (with the
		/// last-update transaction id for refactored schemas), then the insert-only
		/// create-transaction, child-info and hash columns. GetCommonItemValuesForInsert emits
		/// values in exactly this order.
		/// </summary>
		protected IEnumerable<DataColumn> GetCommonItemColumns(Version schemaVersion)
		{
			if (schemaVersion == null)
				throw new ArgumentNullException("schemaVersion");

			List<DataColumn> results = new List<DataColumn>();

			// item columns that are read-only
			results.Add(DatabaseSchema.ItemIdColumn);

			// item columns that are only written on insert
			results.AddRange(GetCommonItemColumnsForUpdate(true, schemaVersion));

			// Refactored schemas record the creating transaction by id and older ones by number,
			// so exactly one of the two create columns is listed.
			if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
			{
				results.Add(DatabaseSchema.ItemCreateTransactionIdColumn);
			}
			else
			{
				results.Add(DatabaseSchema.ItemCreateTransactionNumberColumn);
			}

			if (schemaVersion >= SchemaVersions.VersionWithElectronicReport)
			{
				results.Add(DatabaseSchema.ChildInfoColumn);
			}

			if (schemaVersion >= SchemaVersions.VersionWithUnversionedHashValues)
			{
				results.Add(DatabaseSchema.ItemHashColumn);
			}

			return results;
		}

		/// <summary>
		/// Item columns rewritten on updates. isLogicalUpdate matters only from
		/// VersionWithRefactoredTransactionColumns on, where it puts the last-update transaction id
		/// column first; for older schemas both flag values give the same list.
		/// </summary>
		protected IEnumerable<DataColumn> GetCommonItemColumnsForUpdate(bool isLogicalUpdate, Version schemaVersion)
		{
			if (schemaVersion == null)
				throw new ArgumentNullException("schemaVersion");

			// item columns that are updated on logical updates

			List<DataColumn> results = new List<DataColumn>();

			if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
			{
				if (isLogicalUpdate)
				{
					results.Add(DatabaseSchema.ItemLastUpdateTransactionIdColumn);
				}
			}

			// These two transaction-number columns are listed for every schema version.
			results.Add(DatabaseSchema.ItemLastUpdateTransactionNumberColumn);

			results.Add(DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn);

			if (schemaVersion >= SchemaVersions.VersionWithUnversionedAdditionalItemData)
			{
				results.Add(DatabaseSchema.ItemUnversionedAdditionalDataColumn);
			}

			if (schemaVersion >= SchemaVersions.VersionWithCacheData)
			{
				results.Add(DatabaseSchema.CacheDataColumn);
			}

			return results;
		}

		/// <summary>
		/// Full version column list. GetCommonVersionValues fills it position by position, and its
		/// tail is the GetCommonVersionColumnsForUpdate list.
		/// </summary>
		protected IEnumerable<DataColumn> GetCommonVersionColumns(Version schemaVersion)
		{
			if (schemaVersion == null)
				throw new ArgumentNullException("schemaVersion");

			List<DataColumn> results = new List<DataColumn>();

			// version columns that are read-only

			results.Add(DatabaseSchema.VersionIdColumn);
			results.Add(DatabaseSchema.VersionItemIdColumn);

			// From VersionWithRefactoredTransactionColumns on, the create and invalidate id
			// columns come before the number columns; older schemas list only the numbers.
			if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
			{
				results.Add(DatabaseSchema.VersionCreateTransactionIdColumn);
				results.Add(DatabaseSchema.VersionInvalidateTransactionIdColumn);
			}

			results.Add(DatabaseSchema.VersionCreateTransactionNumberColumn);
			results.Add(DatabaseSchema.VersionInvalidateTransactionNumberColumn);
			// GetCommonVersionValues fills this slot with its computed createdInTransaction value.
			results.Add(DatabaseSchema.VersionLastSiblingsTransactionNumberColumn);

			results.Add(DatabaseSchema.VersionTypeColumn);
			results.Add(DatabaseSchema.VersionParentIdColumn);
			results.Add(DatabaseSchema.VersionParentRelationTypeColumn);
			// The copied-id column exists from VersionWithCopiedId onward.
			// GetCommonVersionValues uses the same comparison.
			if (schemaVersion >= SchemaVersions.VersionWithCopiedId)
				results.Add(DatabaseSchema.VersionCopiedIdColumn);
			results.Add(DatabaseSchema.VersionRelativeIdColumn);

			// version columns that are only written on insert

			results.Add(DatabaseSchema.VersionNameColumn);
			results.Add(DatabaseSchema.VersionUniqueNameColumn);

			// version columns that are updated on logical updates

			results.AddRange(GetCommonVersionColumnsForUpdate(schemaVersion));

			return results;
		}

		/// <summary>
		/// Version columns rewritten on updates, in the order GetCommonVersionValuesForUpdate emits
		/// its values.
		/// </summary>
		protected IEnumerable<DataColumn> GetCommonVersionColumnsForUpdate(Version schemaVersion)
		{
			if (schemaVersion == null)
				throw new ArgumentNullException("schemaVersion");

			// version columns that are updated on logical updates

			List<DataColumn> results = new List<DataColumn>();

			if (schemaVersion >= SchemaVersions.VersionWithTypeVersion)
			{
				results.Add(DatabaseSchema.VersionTypeVersionColumn);
			}

			if (schemaVersion >= SchemaVersions.VersionWithGeneralComment)
			{
				results.Add(DatabaseSchema.VersionCommentColumn);
			}

			// Display settings are the only update column present in every schema version.
			results.Add(DatabaseSchema.VersionDisplaySettingsColumn);

			if (schemaVersion >= SchemaVersions.VersionWithSingleInjectionWorkflow)
			{
				results.Add(DatabaseSchema.VersionExtensionDataColumn);
			}

			if (schemaVersion >= SchemaVersions.VersionWithHashValues)
			{
				results.Add(DatabaseSchema.VersionDataHashColumn);
				results.Add(DatabaseSchema.VersionItemHashColumn);
			}

			return results;
		}

		/// <summary>
		/// Values for the GetCommonItemColumns list. That list asks GetCommonItemColumnsForUpdate
		/// with isLogicalUpdate true, so the last-update transaction id is included here for
		/// refactored schemas.
		/// </summary>
		protected IEnumerable<object> GetCommonItemValuesForInsert(ItemTransferData item, SaveOperationContext context, Version schemaVersion)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			if (context == null)
				throw new ArgumentNullException("context");
			if (schemaVersion == null)
				throw new ArgumentNullException("schemaVersion");

			List<object> results = new List<object>();
			results.Add(item.Id);

			// item values that are updated on logical updates
			// Note the order must match GetCommonItemColumnsForUpdate().

			if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
			{
				results.Add(item.LastUpdateTransactionLogId);
			}

			// A stored number of zero or less is replaced by the current transaction's number. For
			// example, 0 gives CurrentTransaction.Number, while 42 stays 42.
			long lastUpdateTransactionNumber = item.LastUpdateTransactionNumber <= 0
				? context.CurrentTransaction.Number
				: item.LastUpdateTransactionNumber;
			// NewTransactionNumber fills the last-update transaction number column, and the value
			// computed above fills the last-item-update column, matching the column order.
			results.Add(context.NewTransactionNumber);
			results.Add(lastUpdateTransactionNumber);

			if (schemaVersion >= SchemaVersions.VersionWithUnversionedAdditionalItemData)
			{
				results.Add(item.AdditionalData);
			}

			if (schemaVersion >= SchemaVersions.VersionWithCacheData)
			{
				results.Add(item.CacheData);
			}

			// item values that are only written on insert
			// Note the order must match GetCommonItemColumns() @'only written on insert'.

			if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
			{
				results.Add(item.CreateTransactionLogId);
			}
			else
			{
				// Older schemas store the creating transaction as a number, so the new transaction
				// number goes here instead of a log id.
				results.Add(context.NewTransactionNumber);
			}

			if (schemaVersion >= SchemaVersions.VersionWithElectronicReport)
			{
				results.Add(item.ChildInfo);
			}

			if (schemaVersion >= SchemaVersions.VersionWithUnversionedHashValues)
			{
				results.Add(item.Hash);
			}

			return results;
		}

		/// <summary>
		/// Returns the common version values in the order of the columns from GetCommonVersionColumns().
		/// </summary>
		protected IEnumerable<object> GetCommonVersionValues(ItemTransferData item, VersionTransferData version,
			bool update, SaveOperationContext context, Version schemaVersion)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			if (version == null)
				throw new ArgumentNullException("version");
			if (context == null)
				throw new ArgumentNullException("context");
			if (schemaVersion == null)
				throw new ArgumentNullException("schemaVersion");

			string uniqueName = GetUniqueName(item, version);

			// This value fills the VersionLastSiblingsTransactionNumberColumn slot. A version
			// whose invalidate number is still the final number gets the new transaction number;
			// any other version gets the temporary number mapped for its parent and create number.
			long createdInTransaction;
			if (version.InvalidateTransactionNumber == TransactionConstants.FinalTransactionNumber)
			{
				createdInTransaction = context.NewTransactionNumber;
			}
			else
			{
				// If the version is invalidated already create it in the same transaction it refers to
				// otherwise the index VERSION.uk_version_time will conflict.
				long createTransactionNumber = version.CreateTransactionNumber;
				createdInTransaction = context.TemporaryTransactionNumbers
					.GetTemporaryNumber(item.ParentId, createTransactionNumber);
			}

			List<object> results = new List<object>();

			results.Add(version.VersionId);
			results.Add(version.ItemId);

			// since 3.7: item create/invalidate are replaced by version create/invalidate
			if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
			{
				results.Add(version.CreateTransactionLogId);
				results.Add(version.InvalidateTransactionLogId);

				// On update the row is written as created by the current transaction with the
				// final invalidate number, whatever numbers the incoming version carries. On
				// insert the version's own create and invalidate numbers are kept.
				if (update)
				{
					results.Add(context.CurrentTransaction.Number);
					results.Add(TransactionConstants.FinalTransactionNumber);
				}
				else
				{
					results.Add(version.CreateTransactionNumber);
					results.Add(version.InvalidateTransactionNumber);
				}
			}
			else
			{
				// Older schemas have no id columns and take CreateTransactionNumber70 and
				// InvalidateTransactionNumber70 for the two number columns.
				results.Add(version.CreateTransactionNumber70);
				results.Add(version.InvalidateTransactionNumber70);
			}

			results.Add(createdInTransaction);
			results.Add(item.TypeId);
			results.Add(item.ParentId);
			results.Add(item.ParentRelation);
			if (schemaVersion >= SchemaVersions.VersionWithCopiedId)
				results.Add(item.CopiedId);
			results.Add(item.RelativeId);

			results.Add(version.Name);
			// Fills VersionUniqueNameColumn; its value depends on the item type, as GetUniqueName
			// shows.
			results.Add(uniqueName);

			results.AddRange(GetCommonVersionValuesForUpdate(version, schemaVersion));

			return results;
		}

		/// <summary>
		/// Values for the GetCommonVersionColumnsForUpdate list, in its order. Extensible data goes
		/// into the extension data column, and DataHash and VersionHash go into the data hash and
		/// item hash columns.
		/// </summary>
		protected IEnumerable<object> GetCommonVersionValuesForUpdate(VersionTransferData version, Version schemaVersion)
		{
			if (version == null)
				throw new ArgumentNullException("version");
			if (schemaVersion == null)
				throw new ArgumentNullException("schemaVersion");

			List<object> results = new List<object>();

			if (schemaVersion >= SchemaVersions.VersionWithTypeVersion)
			{
				// The type version is stored as its ToString text.
				results.Add(version.TypeVersion.ToString());
			}

			if (schemaVersion >= SchemaVersions.VersionWithGeneralComment)
			{
				results.Add(version.Comment);
			}

			results.Add(version.DisplaySettings);

			if (schemaVersion >= SchemaVersions.VersionWithSingleInjectionWorkflow)
			{
				results.Add(version.ExtensibleData);
			}

			if (schemaVersion >= SchemaVersions.VersionWithHashValues)
			{
				results.Add(version.DataHash);
				results.Add(version.VersionHash);
			}

			return results;
		}

		/// <summary>
		/// Invalidates the old logical version after an update.
		/// Sets the final transaction number.
		/// </summary>
		protected void InvalidateCurrentLogicalVersion(Guid itemId, SaveOperationContext context)
		{
			// Matches only this item's rows whose invalidate number is still
			// TransactionLogMapper.FinalTransactionNumber, and stamps them with the current
			// transaction's number and id.
			IDictionary<DataColumn, object> wheres = new Dictionary<DataColumn, object>();
			wheres.Add(DatabaseSchema.LogicalVersionItemIdColumn, itemId);
			wheres.Add(DatabaseSchema.LogicalVersionInvalidateTransactionNumberColumn, TransactionLogMapper.FinalTransactionNumber);

			IDictionary<DataColumn, object> columnValues = new Dictionary<DataColumn, object>();
			columnValues.Add(DatabaseSchema.LogicalVersionInvalidateTransactionNumberColumn, context.CurrentTransaction.Number);
			columnValues.Add(DatabaseSchema.LogicalVersionInvalidateTransactionIdColumn, context.CurrentTransaction.Id);

			CommandManager.Update(columnValues, wheres, -1);
		}

		/// <summary>
		/// Inserts the next logical version after an logical update.
		/// </summary>
		protected void InsertNextLogicalVersion(Guid itemId, byte[] hash, SaveOperationContext context,
			Version schemaVersion)
		{
			// In refactored schemas the new row gets the final number and id as its invalidate
			// values, the same state GetCommonVersionValues treats as not yet invalidated.
			long finaltransactionNumber = TransactionConstants.FinalTransactionNumber;
			Guid finaltransactionId = TransactionConstants.FinalTransactionId;
			// Numbering continues from the current logical version; for example, current 3 gives
			// 4.
			int nextVersionNumber = ItemInfoTools.GetCurrentVersionNumber(itemId) + 1;

			IDictionary<DataColumn, object> columnValues = new Dictionary<DataColumn, object>();
			columnValues.Add(DatabaseSchema.LogicalVersionItemIdColumn, itemId);
			columnValues.Add(DatabaseSchema.LogicalVersionNumberColumn, nextVersionNumber);
			// The hash is stored only from VersionWithHashValues on; earlier schemas ignore the
			// hash argument.
			if (schemaVersion >= SchemaVersions.VersionWithHashValues)
			{
				columnValues.Add(DatabaseSchema.LogicalVersionHashColumn, hash);
			}

			if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
			{
				columnValues.Add(DatabaseSchema.LogicalVersionCreateTransactionNumberColumn, context.CurrentTransaction.Number);
				columnValues.Add(DatabaseSchema.LogicalVersionInvalidateTransactionNumberColumn, finaltransactionNumber);
				columnValues.Add(DatabaseSchema.LogicalVersionCreateTransactionIdColumn, context.CurrentTransaction.Id);
				columnValues.Add(DatabaseSchema.LogicalVersionInvalidateTransactionIdColumn, finaltransactionId);
			}
			else
			{
				// Older schemas write only the create transaction number; this insert sets no
				// invalidate number and no transaction ids.
				columnValues.Add(DatabaseSchema.LogicalVersionCreateTransactionNumberColumn, context.CurrentTransaction.Number);
			}

			CommandManager.Insert(columnValues);
		}

		/// <summary>
		/// Returns the unique (file) name of the version's item. Only used for data files.
		/// </summary>
		protected static string GetUniqueName(ItemTransferData item, VersionTransferData version)
		{
			// Injections and procedure samples are named by RelativeId in invariant culture, so 7
			// becomes "7". Every other type uses the upper-cased version name, so "Blank" becomes
			// "BLANK", and such versions need a non-null Name.
			ItemTypeId typeId = item.TypeId;
			if (typeId == ItemTypeId.Injection || typeId == ItemTypeId.ProcedureSample)
			{
				return item.RelativeId.ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				return version.Name.ToUpperInvariant(); // default for new types
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Assigned only in the constructor; the logical-version update and insert go through it.
		/// </summary>
		protected CommandManager CommandManager { get; private set; }

		protected ItemInfoTools ItemInfoTools { get; private set; }

		protected CommonSimpleItemStorage CommonSimpleItemStorage { get; private set; }

		#endregion
	}
}
