namespace Mivotor.Chromeleon.Data.Server
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
	using Mivotor.Chromeleon.Data.Common;
	using log4net;

	/// <summary>A storage for access control lists.</summary>
	internal class AccessControlStorage
	{
		/// <summary>The number of INSERT parameters per item.</summary>
		private const int InsertParameterCount = 4;

		/// <summary>Initializes a new instance of the AccessControlStorage class.</summary>
		/// <param name="commandManager">The command manager to use.</param>
		/// <exception cref="ArgumentNullException">If commandManager is null.</exception>
		public AccessControlStorage(CommandManager commandManager)
		{
			// The command manager is required because every operation runs through it.
			if (commandManager == null)
			{
				throw new ArgumentNullException("commandManager");
			}

			this.CommandManager = commandManager;
		}

		/// <summary>The performance log.</summary>
		private static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(AccessControlStorage)));

		/// <summary>Gets or sets the command manager.</summary>
		/// <value>The command manager.</value>
		private CommandManager CommandManager
		{
			get;
			set;
		}

		/// <summary>Gets the connection identifier.</summary>
		/// <value>The connection identifier.</value>
		private string ConnectionId
		{
			get
			{
				return this.CommandManager.ConnectionManager.ConnectionId;
			}
		}

		/// <summary>Gets the performance log.</summary>
		/// <value>The performance log.</value>
		private static ILog PerformanceLog
		{
			get
			{
				return s_PerformanceLog;
			}
		}

		/// <summary>
		///		Loads access control lists for multiple items.
		///		The result will contain an empty list of ACEs for invalid item IDs.
		/// </summary>
		/// <param name="itemIds">The item IDs.</param>
		/// <returns>
		///		A dictionary with the loaded ACLs, empty lists for items without ACEs.
		///		The returned dictionary will not be null and any access control list will not be null.
		///		The dictionary will contain all item IDs from the input sequence.
		///		Access control lists for invalid item IDs will be empty lists.
		/// </returns>
		public IDictionary<Guid, IList<AccessControlEntryData>> Load(IEnumerable<Guid> itemIds)
		{
			List<Guid> ids = itemIds.ToList();

			Dictionary<Guid, IList<AccessControlEntryData>> lists = new Dictionary<Guid, IList<AccessControlEntryData>>();
			foreach (Guid id in ids)
			{
				// Every requested ID gets an empty list up front, so IDs without rows still appear
				// in the result; a duplicate ID in the input makes Add throw.
				lists.Add(id, new List<AccessControlEntryData>());
			}

			//// Database roundtrips

			foreach (IEnumerable<Guid> idChunk in ChunkEnumerator.GetChunks(ids, 300))
			{
				ColumnOperatorInExpression expression = new ColumnOperatorInExpression(this.CommandManager.ConnectionMetadata, DatabaseSchema.AccessControlItemIdColumn, "IN", idChunk.Cast<object>(), 0);
				List<DataColumn> selectColumns = new List<DataColumn> { DatabaseSchema.AccessControlItemIdColumn, DatabaseSchema.AccessControlIdentityIdColumn, DatabaseSchema.AccessControlRoleIdColumn, DatabaseSchema.AccessControlTypeColumn };

				foreach (IDictionary<DataColumn, object> resultRow in this.CommandManager.Select(new[] { expression }, selectColumns, new OrderColumn[ 0]))
				{
					// Columns are checked before the casts below so a type mismatch is reported by
					// CheckResultColumn rather than as an invalid cast.
					CommandManager.CheckResultColumn(resultRow, DatabaseSchema.AccessControlItemIdColumn, typeof(Guid));
					CommandManager.CheckResultColumn(resultRow, DatabaseSchema.AccessControlIdentityIdColumn, typeof(Guid));
					CommandManager.CheckResultColumn(resultRow, DatabaseSchema.AccessControlRoleIdColumn, typeof(Guid));
					CommandManager.CheckResultColumn(resultRow, DatabaseSchema.AccessControlTypeColumn, typeof(int));

					Guid itemId = (Guid)resultRow[DatabaseSchema.AccessControlItemIdColumn];
					Guid identityId = (Guid)resultRow[DatabaseSchema.AccessControlIdentityIdColumn];
					Guid roleId = (Guid)resultRow[DatabaseSchema.AccessControlRoleIdColumn];
					// The stored integer is cast directly to the enum, so values outside its
					// defined members pass through unchanged.
					AccessControlEntryType type = (AccessControlEntryType)resultRow[DatabaseSchema.AccessControlTypeColumn];

					AccessControlEntryData access = new AccessControlEntryData { IdentityId = identityId, RoleId = roleId, EntryType = type };
					// Only IDs from the current chunk are selected, so every returned item ID
					// already has a key in the dictionary.
					lists[itemId].Add(access);
				}
			}

			return lists;
		}

		/// <summary>Inserts new ACEs.</summary>
		/// <param name="accessControlLists">A dictionary of new access control lists.</param>
		public void Insert(IDictionary<Guid, IEnumerable<AccessControlEntryData>> accessControlLists)
		{
			//// Flatten lists

			List<KeyValuePair<Guid, AccessControlEntryData>> accessControlEntries = new List<KeyValuePair<Guid, AccessControlEntryData>>();
			foreach (KeyValuePair<Guid, IEnumerable<AccessControlEntryData>> accessControlList in accessControlLists)
			{
				foreach (AccessControlEntryData accessControlEntry in accessControlList.Value)
				{
					accessControlEntries.Add(new KeyValuePair<Guid, AccessControlEntryData>(accessControlList.Key, accessControlEntry));
				}
			}

			//// Build & execute command

			if (accessControlEntries.Count > 0)
			{
				using (PerformanceTimer insertTimer = new PerformanceTimer("Insert", accessControlEntries.Count, ConnectionId, PerformanceLog))
				{
					// Each ACE binds InsertParameterCount (4) parameters, so a chunk holds 300 / 4
					// = 75 entries and one batch stays within 300 parameters.
					foreach (IEnumerable<KeyValuePair<Guid, AccessControlEntryData>> entryChunk in ChunkEnumerator.GetChunks(accessControlEntries, 300 / InsertParameterCount))
					{
						List<KeyValuePair<string, IEnumerable<CommandParameter>>> batch = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();

						// Parameter numbering restarts for each chunk because each chunk is
						// executed as its own command.
						int index = 0;
						foreach (KeyValuePair<Guid, AccessControlEntryData> entry in entryChunk)
						{
							List<KeyValuePair<DataColumn, object>> columnAndValues = new List<KeyValuePair<DataColumn, object>>();
							columnAndValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.AccessControlItemIdColumn, entry.Key));
							columnAndValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.AccessControlIdentityIdColumn, entry.Value.IdentityId));
							columnAndValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.AccessControlRoleIdColumn, entry.Value.RoleId));
							columnAndValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.AccessControlTypeColumn, entry.Value.EntryType));

							IEnumerable<CommandParameter> parameters = this.CommandManager.GetParametersFromColumnValues(columnAndValues, index);
							string commandText = this.CommandManager.CreateInsertCommandText(columnAndValues.Select(value => value.Key), index);
							KeyValuePair<string, IEnumerable<CommandParameter>> command = new KeyValuePair<string, IEnumerable<CommandParameter>>(commandText, parameters);
							batch.Add(command);

							// The next entry's parameters start after this one's four, so entry n
							// uses indices 4n to 4n+3 and names within the batch never collide.
							index += columnAndValues.Count;
						}

						KeyValuePair<string, IEnumerable<CommandParameter>> batchCommand = this.CommandManager.CreateBatchCommand(batch);
						// Each chunk runs as a separate command, so an exception in a later chunk
						// leaves earlier chunks inserted.
						this.CommandManager.Execute(batchCommand.Key, batchCommand.Value, -1);
					}
				}
			}
		}

		/// <summary>Deletes access control lists for multiple items.</summary>
		/// <remarks>Item IDs are not checked, entries are deleted for all items.</remarks>
		/// <param name="itemIds">The item IDs.</param>
		public void Delete(IEnumerable<Guid> itemIds)
		{
			// An empty sequence yields no chunks and issues no delete; each chunk of up to 300 IDs
			// is deleted with its own command.
			foreach (IEnumerable<Guid> idChunk in ChunkEnumerator.GetChunks(itemIds, 300))
			{
				QueryExpression expression = new ColumnOperatorInExpression(this.CommandManager.ConnectionMetadata, DatabaseSchema.AccessControlItemIdColumn, "IN", idChunk.Cast<object>(), 0);
				this.CommandManager.Delete(new QueryExpression[] { expression });
			}
		}
	}
}
