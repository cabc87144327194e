/*
 * Reads, checks and writes identity rows (id, name, type) through a CommandManager. Load and Exist
 * split the ids into chunks of 300 and run one IN-filtered select per chunk. Insert builds one
 * insert command per identity and sends the commands in batches of 100. InsertMissing ties these
 * together: it asks Exist which ids are already stored and passes only the rest to Insert. Insert
 * and Exist time their work against the connection id in a performance log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using log4net;

namespace Mivotor.Chromeleon.Data.Server
{
	internal class IdentityStorage
	{
		static IdentityStorage()
		{
			// A shared placeholder user with the empty Guid and an empty name.
			IdentityStorage.NullUser = new IdentityData
			{
				Id = Guid.Empty,
				Type = IdentityType.User,
				Name = string.Empty
			};
		}

		public IdentityStorage(CommandManager commandManager)
		{
			if (commandManager == null)
			{
				throw new ArgumentNullException("commandManager");
			}
			this.CommandManager = commandManager;
		}

		public IEnumerable<IdentityData> Load(IEnumerable<Guid> ids)
		{
			List<IdentityData> list = new List<IdentityData>();
			// Rows come back in database order, and ids with no stored row are left out, so the
			// result may be shorter than the input and not lined up with it.
			using (IEnumerator<IEnumerable<Guid>> enumerator = ids.GetChunks(300).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IEnumerable<Guid> source = enumerator.Current;
					ColumnOperatorInExpression columnOperatorInExpression = new ColumnOperatorInExpression(this.CommandManager.ConnectionMetadata, DatabaseSchema.IdentityIdColumn, "IN", source.Cast<object>(), 0);
					List<DataColumn> columns = new List<DataColumn>
					{
						DatabaseSchema.IdentityIdColumn,
						DatabaseSchema.IdentityNameColumn,
						DatabaseSchema.IdentityTypeColumn
					};
					foreach (IDictionary<DataColumn, object> dictionary in this.CommandManager.Select(new ColumnOperatorInExpression[]
					{
						columnOperatorInExpression
					}, columns, new OrderColumn[0]))
					{
						// Each column's type is checked before the casts below. The type column is
						// read as an int and then cast to IdentityType.
						CommandManager.CheckResultColumn(dictionary, DatabaseSchema.IdentityIdColumn, typeof(Guid));
						CommandManager.CheckResultColumn(dictionary, DatabaseSchema.IdentityNameColumn, typeof(string));
						CommandManager.CheckResultColumn(dictionary, DatabaseSchema.IdentityTypeColumn, typeof(int));
						Guid id2 = (Guid)dictionary[DatabaseSchema.IdentityIdColumn];
						string name = (string)dictionary[DatabaseSchema.IdentityNameColumn];
						IdentityType type = (IdentityType)dictionary[DatabaseSchema.IdentityTypeColumn];
						IdentityData item = new IdentityData
						{
							Id = id2,
							Name = name,
							Type = type
						};
						list.Add(item);
					}
				}
			}
			return list;
		}

		public void Insert(ICollection<IdentityData> identities)
		{
			// An empty collection returns without starting a timer or calling the database.
			if (identities.Count > 0)
			{
				using (PerformanceTimer performanceTimer = new PerformanceTimer("Insert", identities.Count, this.ConnectionId, IdentityStorage.PerformanceLog))
				{
					using (IEnumerator<IEnumerable<IdentityData>> enumerator = identities.GetChunks(100).GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							IEnumerable<IdentityData> enumerable = enumerator.Current;
							List<KeyValuePair<string, IEnumerable<CommandParameter>>> list = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();
							int num = 0;
							foreach (IdentityData identityData in enumerable)
							{
								List<KeyValuePair<DataColumn, object>> list2 = new List<KeyValuePair<DataColumn, object>>();
								list2.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.IdentityIdColumn, identityData.Id));
								list2.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.IdentityNameColumn, identityData.Name));
								list2.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.IdentityTypeColumn, identityData.Type));
								List<KeyValuePair<DataColumn, object>> parameterColumnValues = list2;
								// num is this row's parameter offset within the batch and grows by
								// three column values per row, giving offsets 0, 3, 6 and so on.
								// It restarts at 0 for each chunk of 100.
								IEnumerable<CommandParameter> parametersFromColumnValues = this.CommandManager.GetParametersFromColumnValues(parameterColumnValues, num);
								string commandText = this.CommandManager.CreateInsertCommandText(parameterColumnValues.Select((KeyValuePair<DataColumn, object> value) => value.Key), num);
								KeyValuePair<string, IEnumerable<CommandParameter>> item = new KeyValuePair<string, IEnumerable<CommandParameter>>(commandText, parametersFromColumnValues);
								list.Add(item);
								num += parameterColumnValues.Count;
							}
							KeyValuePair<string, IEnumerable<CommandParameter>> keyValuePair = this.CommandManager.CreateBatchCommand(list);
							this.CommandManager.Execute(keyValuePair.Key, keyValuePair.Value, -1);
						}
					}
				}
			}
		}

		public void InsertMissing(IEnumerable<IdentityData> identities)
		{
			// The input is materialized once so that the ids sent to Exist and the identities
			// checked afterwards come from the same enumeration.
			IList<IdentityData> identitiesList = identities.ToList<IdentityData>();
			IDictionary<Guid, bool> dictionary = this.Exist(from ident in identitiesList
			select ident.Id);
			List<IdentityData> list = new List<IdentityData>();
			foreach (IdentityData identityData in identitiesList)
			{
				// Every id has a key here because Exist seeds each requested id with false.
				if (!dictionary[identityData.Id])
				{
					list.Add(identityData);
				}
			}
			this.Insert(list);
		}

		public IDictionary<Guid, bool> Exist(IEnumerable<Guid> ids)
		{
			IList<Guid> list = ids.ToList<Guid>();
			Dictionary<Guid, bool> dictionary = new Dictionary<Guid, bool>();
			if (list.Count > 0)
			{
				using (PerformanceTimer performanceTimer = new PerformanceTimer("Exist", list.Count, this.ConnectionId, IdentityStorage.PerformanceLog))
				{
					// Every requested id starts as false, and only ids returned by a select are
					// set to true. An id that appears twice in the input makes Add throw.
					foreach (Guid key in list)
					{
						dictionary.Add(key, false);
					}
					using (IEnumerator<IEnumerable<Guid>> enumerator = list.GetChunks(300).GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							IEnumerable<Guid> source = enumerator.Current;
							ColumnOperatorInExpression columnOperatorInExpression = new ColumnOperatorInExpression(this.CommandManager.ConnectionMetadata, DatabaseSchema.IdentityIdColumn, "IN", source.Cast<object>(), 0);
							foreach (Guid guid in this.CommandManager.SelectVector<Guid>(new ColumnOperatorInExpression[]
							{
								columnOperatorInExpression
							}, DatabaseSchema.IdentityIdColumn, new OrderColumn[0]))
							{
								dictionary[guid] = true;
							}
						}
						return dictionary;
					}
				}
			}
			return dictionary;
		}

		public static IdentityData NullUser { get; private set; }

		private CommandManager CommandManager { get; set; }

		private static ILog PerformanceLog
		{
			get
			{
				return IdentityStorage.s_PerformanceLog;
			}
		}

		private string ConnectionId
		{
			get
			{
				return this.CommandManager.ConnectionManager.ConnectionId;
			}
		}

		private const int InsertParameterCount = 3;

		private static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(IdentityStorage)));
	}
}
