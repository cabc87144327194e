/*
 * Reads and writes the custom values of versioned items through one CommandManager. Both public
 * Load overloads build a restriction list and hand it to the private Load. The private Load adds
 * transaction-number bounds, runs the select and groups the rows by item id and then by type
 * collection. Insert turns the nested dictionary into one insert command per value and sends them
 * in batches that are sized by parameter count, and Delete removes rows by item id in chunks. Each
 * query expression and insert command gets a parameter offset so that parameter names stay
 * distinct within one statement.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Class that stores and retrieves <see cref="CustomValueTransferData"/> objects to and from the server database.
	/// </summary>
	internal class CustomValueStorage
	{
		#region Public Interface

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomValueStorage"/> class.
		/// </summary>
		/// <param name="commandManager">The command manager used for making requests to the server database.</param>
		public CustomValueStorage(CommandManager commandManager)
		{
			// The stored manager is dereferenced by every member, so a null is rejected here
			// rather than on first use.
			if (commandManager == null)
			{
				throw new ArgumentNullException("commandManager");
			}
			this.CommandManager = commandManager;
		}

		/// <summary>
		/// Loads the <see cref="CustomValueTransferData"/> objects based on the provided <paramref name="itemIds"/> and <paramref name="versionTransactionNumber"/>.
		/// </summary>
		/// <param name="itemIds">The IDs of the owners of the <see cref="CustomValueTransferData"/> objects.</param>
		/// <param name="versionTransactionNumber">The transaction number of the user's item state.</param>
		/// <returns>A dictionary with the item id keys mapped to the <see cref="CustomValueTransferData"/> objects values.</returns>
		public IDictionary<Guid, IDictionary<string, IList<CustomValueTransferData>>> Load(IEnumerable<Guid> itemIds, long versionTransactionNumber)
		{
			if (itemIds == null)
			{
				throw new ArgumentNullException("itemIds");
			}

			var result = new Dictionary<Guid, IDictionary<string, IList<CustomValueTransferData>>>();
			// Each chunk of up to 298 ids becomes one IN expression starting at parameter 0. The
			// private Load then adds two more parameters, so a full chunk uses 298 + 2 = 300
			// parameters per select.
			foreach (var itemIdChunk in ChunkEnumerator.GetChunks(itemIds, 298))
			{
				var restrictions = new List<QueryExpression>();
				restrictions.Add(new ColumnOperatorInExpression(
										this.ConnectionMetadata,
										DatabaseSchema.VersionItemIdColumn,
										"IN",
										itemIdChunk.Cast<object>(),
										0));

				// Each chunk runs its own select, and the per-chunk dictionaries are merged into
				// one result keyed by item id.
				var loadedData = Load(restrictions, versionTransactionNumber);
				foreach (var loadedDataKeyPair in loadedData)
				{
					result.Add(loadedDataKeyPair.Key, loadedDataKeyPair.Value);
				}
			}
			return result;
		}

		/// <summary>
		/// Loads the <see cref="CustomValueTransferData"/> children that hold a reference to the provided <paramref name="parentId"/>.
		/// </summary>
		/// <param name="typeId">Typeof the children custom values.</param>
		/// <param name="relation">The relation type of the children to the parent.</param>
		/// <param name="parentId">The <see cref="IVersionReference.ItemId"/> from which to load <see cref="CustomValueTransferData"/> children.</param>
		/// <param name="versionTransactionNumber">The transaction number of the user's item state.</param>
		/// <returns>A dictionary with the item id keys mapped to the <see cref="CustomValueTransferData"/> objects values.</returns>
		public IDictionary<Guid, IDictionary<string, IList<CustomValueTransferData>>> Load(
			ItemTypeId typeId,
			ParentChildRelationType relation,
			Guid parentId,
			long versionTransactionNumber)
		{
			// The three equality expressions take parameter offsets 0, 1 and 2 through
			// post-increment. The private Load then continues numbering from the last expression's
			// NextParameterOffset.
			var restrictions = new List<QueryExpression>();
			int parameterOffset = 0;
			restrictions.Add(new ColumnEqualsValueExpression(
										this.ConnectionMetadata,
										DatabaseSchema.VersionParentIdColumn,
										parentId,
										parameterOffset++));
			restrictions.Add(new ColumnEqualsValueExpression(
										this.ConnectionMetadata,
										DatabaseSchema.VersionTypeColumn,
										typeId,
										parameterOffset++));
			restrictions.Add(new ColumnEqualsValueExpression(
										this.ConnectionMetadata,
										DatabaseSchema.VersionParentRelationTypeColumn,
										relation,
										parameterOffset));

			return Load(restrictions, versionTransactionNumber);
		}

		/// <summary>
		/// Inserts the given <paramref name="values"/> to the database.
		/// </summary>
		/// <param name="values">The custom values to insert.</param>
		public void Insert(IDictionary<Guid, IDictionary<string, IList<CustomValueTransferData>>> values)
		{
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}

			// This sums the number of type collections per item, not the number of values. An item
			// whose collections are all null still passes this guard, but it adds no commands, and
			// the Count check after the loop covers that case.
			int customValueCount = values.Sum(pair => pair.Value.Count);
			if (customValueCount > 0)
			{
				using (var perf = new PerformanceTimer("Insert", customValueCount, this.ConnectionId, PerformanceLog))
				{
					// The column order here must match the order of the pairs built in
					// columnValues below, because the command text and its parameters are built
					// from the two lists separately.
					var insertColumns = new List<DataColumn>()
					{
						DatabaseSchema.CustomValueValueItemIdColumn,
						DatabaseSchema.CustomValueTypeCollectionColumn,
						DatabaseSchema.CustomValueMappingNameColumn,
						DatabaseSchema.CustomValueDataTypeColumn,
						DatabaseSchema.CustomValueNumericValueColumn,
						DatabaseSchema.CustomValueStringValueColumn,
						DatabaseSchema.CustomValueDateTimeValueColumn
					};

					int currentParameterOffset = 0;
					var commands = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();

					foreach (var itemValue in values)
					{
						var itemId = itemValue.Key;

						foreach (var collectionPair in itemValue.Value)
						{
							var typeCollection = collectionPair.Key;

							if (collectionPair.Value != null)
							{
								foreach (var customValue in collectionPair.Value)
								{
									// Unset nullable numbers and dates are passed as a plain null
									// object, so the parameter receives no value instead of a
									// boxed empty nullable.
									object numericValue = null;
									object dateTimeValue = null;
									if (customValue.NumericValue != null)
									{
										numericValue = customValue.NumericValue.Value;
									}
									if (customValue.DateTimeValue != null)
									{
										dateTimeValue = customValue.DateTimeValue.Value;
									}

									var columnValues = new List<KeyValuePair<DataColumn, object>>();
									columnValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.CustomValueValueItemIdColumn, itemId));
									columnValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.CustomValueTypeCollectionColumn, typeCollection));
									columnValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.CustomValueMappingNameColumn, customValue.FieldMappingName));
									columnValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.CustomValueDataTypeColumn, customValue.ValueType));
									columnValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.CustomValueNumericValueColumn, numericValue));
									columnValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.CustomValueStringValueColumn, customValue.StringValue));
									columnValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.CustomValueDateTimeValueColumn, dateTimeValue));

									// The command text and the parameters are given the same
									// offset so that their placeholders line up. The text is
									// rebuilt for each value because the offset moves by seven
									// columns every time.
									var commandText = this.CommandManager.CreateInsertCommandText(
																								insertColumns,
																								currentParameterOffset);
									var parameters = this.CommandManager.GetParametersFromColumnValues(
																								columnValues,
																								currentParameterOffset);

									commands.Add(new KeyValuePair<string, IEnumerable<CommandParameter>>(commandText, parameters));
									currentParameterOffset += insertColumns.Count;

									// The batch is flushed when one more row would push the count
									// past 300 parameters. After 42 rows the offset is 294, and
									// 294 + 7 = 301 > 300, so each full batch holds 42 inserts
									// (294 parameters).
									if (currentParameterOffset + insertColumns.Count > 300)
									{
										var batchCommand = this.CommandManager.CreateBatchCommand(commands);
										this.CommandManager.Execute(batchCommand.Key, batchCommand.Value, -1);
										// The offset is reset with the list so that the next batch
										// numbers its parameters from zero again.
										currentParameterOffset = 0;
										commands.Clear();
									}
								}
							}
						}
					}

					// This sends the rows left over after the last full batch, if any.
					if (commands.Count > 0)
					{
						var batchCommand = this.CommandManager.CreateBatchCommand(commands);
						this.CommandManager.Execute(batchCommand.Key, batchCommand.Value, -1);
					}
				}
			}
		}

		/// <summary>
		/// Deletes all items in the database related to the given version ids.
		/// </summary>
		/// <param name="versionIds">The version ids for which to delete all the database items.</param>
		public void Delete(IEnumerable<Guid> versionIds)
		{
			// Each chunk of up to 300 ids becomes one IN expression on the custom value item id
			// column and is deleted with its own command.
			foreach (var versionIdChunk in ChunkEnumerator.GetChunks(versionIds, 300))
			{
				var restrictions = new List<QueryExpression>();
				restrictions.Add(
						new ColumnOperatorInExpression(
										this.ConnectionMetadata,
										DatabaseSchema.CustomValueValueItemIdColumn,
										"IN",
										versionIdChunk.Cast<object>(),
										0));

				this.CommandManager.Delete(restrictions);
			}
		}

		#endregion

		#region Private Implementation

		/// <summary>
		/// Implements <see cref="Load(IEnumerable{Guid}, long)"/>.
		/// </summary>
		private IDictionary<Guid, IDictionary<string, IList<CustomValueTransferData>>> Load(
			IList<QueryExpression> restrictions,
			long versionTransactionNumber)
		{
			// The restrictions must already number their parameters from 0 upward, because the
			// transaction bounds continue from the last expression's NextParameterOffset.
			var result = new Dictionary<Guid, IDictionary<string, IList<CustomValueTransferData>>>();

			var resultColumns = new List<DataColumn>();
			resultColumns.Add(DatabaseSchema.VersionItemIdColumn);
			resultColumns.Add(DatabaseSchema.CustomValueTypeCollectionColumn);
			resultColumns.Add(DatabaseSchema.CustomValueMappingNameColumn);
			resultColumns.Add(DatabaseSchema.CustomValueDataTypeColumn);
			resultColumns.Add(DatabaseSchema.CustomValueNumericValueColumn);
			resultColumns.Add(DatabaseSchema.CustomValueStringValueColumn);
			resultColumns.Add(DatabaseSchema.CustomValueDateTimeValueColumn);

			IList<QueryExpression> fullRestrictions = new List<QueryExpression>();
			fullRestrictions.AddMany(restrictions);
			int parameterOffset = 0;
			// When no restrictions are passed, the transaction bounds start at parameter 0.
			if (fullRestrictions.Count > 0)
			{
				parameterOffset = restrictions.Last().NextParameterOffset;
			}
			// A row is visible at the given transaction number if it was created at or before that
			// number and invalidated after it. For transaction 10, a row created at 7 and
			// invalidated at 12 is returned, and one invalidated at 10 is not.
			fullRestrictions.Add(new ColumnOperatorValueExpression(this.CommandManager.ConnectionMetadata, DatabaseSchema.VersionCreateTransactionNumberColumn, versionTransactionNumber, "<=", parameterOffset++));
			fullRestrictions.Add(new ColumnOperatorValueExpression(this.CommandManager.ConnectionMetadata, DatabaseSchema.VersionInvalidateTransactionNumberColumn, versionTransactionNumber, ">", parameterOffset));

			// No order columns are given, so values within a type collection are listed in
			// whatever order the select returns them.
			IList<OrderColumn> orderColumns = new List<OrderColumn>();

			foreach (var resultRow in this.CommandManager.Select(fullRestrictions, resultColumns, orderColumns))
			{
				// Each column is checked for its type before the casts below. Only the numeric and
				// date columns allow null, matching their nullable casts.
				CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionItemIdColumn, typeof(Guid));
				CommandManager.CheckResultColumn(resultRow, DatabaseSchema.CustomValueTypeCollectionColumn, typeof(string));
				CommandManager.CheckResultColumn(resultRow, DatabaseSchema.CustomValueMappingNameColumn, typeof(string));
				CommandManager.CheckResultColumn(resultRow, DatabaseSchema.CustomValueDataTypeColumn, typeof(int));
				CommandManager.CheckResultColumn(resultRow, DatabaseSchema.CustomValueNumericValueColumn, typeof(double), allowNull: true);
				CommandManager.CheckResultColumn(resultRow, DatabaseSchema.CustomValueStringValueColumn, typeof(string));
				CommandManager.CheckResultColumn(resultRow, DatabaseSchema.CustomValueDateTimeValueColumn, typeof(DateTime), allowNull: true);

				var itemId = (Guid)resultRow[DatabaseSchema.VersionItemIdColumn];
				var typeCollection = resultRow[DatabaseSchema.CustomValueTypeCollectionColumn] as string;
				var customValue = new CustomValueTransferData
				{
					FieldMappingName = resultRow[DatabaseSchema.CustomValueMappingNameColumn] as string,
					ValueType = (ValueTypeId)resultRow[DatabaseSchema.CustomValueDataTypeColumn],
					NumericValue = (double?)resultRow[DatabaseSchema.CustomValueNumericValueColumn],
					StringValue = resultRow[DatabaseSchema.CustomValueStringValueColumn] as string,
					DateTimeValue = (DateTime?)resultRow[DatabaseSchema.CustomValueDateTimeValueColumn]
				};
				IDictionary<string, IList<CustomValueTransferData>> itemResult;
				// The item and type-collection levels are created on first sight. Later rows for
				// the same item and collection are appended to the same list.
				if (!result.TryGetValue(itemId, out itemResult))
				{
					itemResult = new Dictionary<string, IList<CustomValueTransferData>>();
					result.Add(itemId, itemResult);
				}

				IList<CustomValueTransferData> existingCustomValues;
				if (!itemResult.TryGetValue(typeCollection, out existingCustomValues))
				{
					existingCustomValues = new List<CustomValueTransferData>();
					itemResult.Add(typeCollection, existingCustomValues);
				}

				existingCustomValues.Add(customValue);
			}
			return result;
		}
		#endregion

		#region Private Implementation Properties

		/// <summary>
		/// Set only in the constructor. It supplies metadata, the connection id and all database
		/// commands.
		/// </summary>
		private CommandManager CommandManager
		{
			get;
			set;
		}

		/// <summary>
		/// Forwards to the command manager's metadata, which is also what the private Load reads
		/// directly.
		/// </summary>
		private ConnectionMetadata ConnectionMetadata
		{
			get
			{
				return this.CommandManager.ConnectionMetadata;
			}
		}
		#endregion

		#region Diagnostic Logging
		/// <summary>
		/// A diagnostic log for performance logging.
		/// </summary>
		private static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(CustomValueStorage)));
		#endregion

		#region Protected Implementation Properties

		/// <summary>
		/// Gets the ID of the connection being used to communicate with the database.
		/// </summary>
		protected string ConnectionId
		{
			// Passed to each PerformanceTimer in Insert so that the timing entries can be linked
			// to the connection.
			get
			{
				return this.CommandManager.ConnectionManager.ConnectionId;
			}
		}

		/// <summary>
		/// Gets the performance log.
		/// </summary>
		protected static ILog PerformanceLog
		{
			// Returns a static logger shared by all instances and created once from the
			// performance name for this type.
			get
			{
				return s_PerformanceLog;
			}
		}
		#endregion
	}
}
