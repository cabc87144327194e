/*
 * Reads, inserts and checks role rows (id and name) through the CommandManager given at
 * construction, which every method uses for its database work. Id lists are split into chunks of
 * 300 for IN-clause queries, and role lists into chunks of 150 for batched inserts. InsertMissing
 * combines the others: it calls Exist to learn which ids are already stored, then passes only the
 * rest to Insert. Insert and Exist wrap their work in a PerformanceTimer that records the
 * operation name, item count and connection id.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
  internal class RoleStorage
  {
    private static readonly log4net.ILog s_PerformanceLog = log4net.LogManager.GetLogger(LogNames.PerformanceName(typeof(RoleStorage)));
    private const int InsertParameterCount = 2;


    private CommandManager CommandManager { get; set; }
    private string ConnectionId { get { return CommandManager.ConnectionManager.ConnectionId; } }
    private static log4net.ILog PerformanceLog { get { return s_PerformanceLog; } }

    public RoleStorage(CommandManager commandManager)
    {
      if (commandManager == null)
        throw new System.ArgumentNullException("commandManager");
      CommandManager = commandManager;
    }

    /// <summary>
    /// Ids with no matching row are simply absent from the result, and with no order columns the
    /// rows keep whatever order each chunk's query returns.
    /// </summary>
    public IEnumerable<RoleData> Load(IEnumerable<System.Guid> ids)
    {
      List<RoleData> Roles = new List<RoleData>();

      foreach (IEnumerable<System.Guid> Ids in ChunkEnumerator.GetChunks(ids, 300))
      {
        ColumnOperatorInExpression Where = new ColumnOperatorInExpression(CommandManager.ConnectionMetadata, DatabaseSchema.RoleIdColumn, "IN", Ids.Cast<object>(), 0);
        List<DataColumn> Columns = new List<DataColumn>() { DatabaseSchema.RoleIdColumn, DatabaseSchema.RoleNameColumn };

        foreach (IDictionary<DataColumn, object> Dict in CommandManager.Select(new[] { Where }, Columns, new OrderColumn[] { }))
        {
          // Both columns are checked against the expected types before the unboxing casts below
          // rely on them.
          CommandManager.CheckResultColumn(Dict, DatabaseSchema.RoleIdColumn, typeof(System.Guid));
          CommandManager.CheckResultColumn(Dict, DatabaseSchema.RoleNameColumn, typeof(string));

          System.Guid RoleId = (System.Guid)Dict[DatabaseSchema.RoleIdColumn];
          string Name = (string)Dict[DatabaseSchema.RoleNameColumn];

          RoleData Role = new RoleData()
          {
            Id = RoleId,
            Name = Name,
          };

          Roles.Add(Role);
        }
      }

      return Roles;
    }

    /// <summary>
    /// An empty collection returns at once, with no timer and no command; otherwise each chunk
    /// becomes one batch command.
    /// </summary>
    public void Insert(ICollection<RoleData> roles)
    {
      if (roles.Count > 0)
      {
        using (PerformanceTimer Timer = new PerformanceTimer("Insert", roles.Count, ConnectionId, PerformanceLog))
        {
          foreach (IEnumerable<RoleData> RoleChunk in ChunkEnumerator.GetChunks(roles, 150))
          {
            List<KeyValuePair<string, IEnumerable<CommandParameter>>> PairList = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();
            // Running parameter offset within one batch, handed to both the parameter and
            // command-text builders so each role's statement gets its own offset.
            int Index = 0;

            foreach (RoleData Role in RoleChunk)
            {
              List<KeyValuePair<DataColumn, object>> Values = new List<KeyValuePair<DataColumn, object>>();

              Values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.RoleIdColumn, Role.Id));
              Values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.RoleNameColumn, Role.Name));

              IEnumerable<CommandParameter> Parameters = CommandManager.GetParametersFromColumnValues(Values, Index);
              string CommandText = CommandManager.CreateInsertCommandText(Values.Select(value => value.Key), Index);
              KeyValuePair<string, IEnumerable<CommandParameter>> Pair = new KeyValuePair<string, IEnumerable<CommandParameter>>(CommandText, Parameters);

              PairList.Add(Pair);
              // Advances by the two values per role, giving offsets 0, 2 and 4 to the first three
              // roles of a chunk.
              Index += Values.Count;
            }

            KeyValuePair<string, IEnumerable<CommandParameter>> Command = CommandManager.CreateBatchCommand(PairList);

            CommandManager.Execute(Command.Key, Command.Value);
          }
        }
      }
    }

    public void InsertMissing(IEnumerable<RoleData> roles)
    {
      // Materialized because the roles are enumerated twice, once for the id query and once for
      // the filter loop.
      IList<RoleData> RoleList = roles.ToList();
      IDictionary<System.Guid, bool> Exists = Exist(RoleList.Select(ident => ident.Id));
      List<RoleData> NewRoles = new List<RoleData>();

      foreach (RoleData Role in RoleList)
      {
        // The indexer cannot miss, because Exist seeds a key for every id passed to it.
        if (!Exists[Role.Id])
          NewRoles.Add(Role);
      }

      Insert(NewRoles);
    }

    /// <summary>
    /// An empty input yields an empty dictionary without running any query.
    /// </summary>
    public IDictionary<System.Guid, bool> Exist(IEnumerable<System.Guid> ids)
    {
      IList<System.Guid> IdList = ids.ToList();
      Dictionary<System.Guid, bool> Commands = new Dictionary<System.Guid, bool>();

      if (IdList.Count > 0)
      {
        using (PerformanceTimer Timer = new PerformanceTimer("Exist", IdList.Count, ConnectionId, PerformanceLog))
        {
          foreach (System.Guid Id in IdList)
          {
            // Seeding every id as false keeps ids absent from the database in the result;
            // Dictionary.Add throws ArgumentException on a repeated Guid, so ids must be distinct.
            Commands.Add(Id, false);
          }

          foreach (IEnumerable<System.Guid> idChunk in ChunkEnumerator.GetChunks(IdList, 300))
          {
            ColumnOperatorInExpression Where = new ColumnOperatorInExpression(CommandManager.ConnectionMetadata, DatabaseSchema.RoleIdColumn, "IN", idChunk.Cast<object>(), 0);

            foreach (System.Guid Id in CommandManager.SelectVector<System.Guid>(new[] { Where }, DatabaseSchema.RoleIdColumn, new OrderColumn[] { }))
            {
              Commands[Id] = true;
            }
          }
        }
      }

      return Commands;
    }
  }
}
