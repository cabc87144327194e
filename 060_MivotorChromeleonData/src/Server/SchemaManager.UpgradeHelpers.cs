/*
 * Helpers for schema upgrades: they drop obsolete columns and foreign keys, recompute the
 * invalidate transaction numbers of logical versions, and turn on read committed snapshot
 * isolation on SQL Server. Schema changes go through ExecuteSchemaChange and data rewrites through
 * ExecuteWithTransaction, both sharing the partial class's ConnectionManager and CommandManager.
 * FillLogicalVersionInvalidateTxnNoColumn changes shared connection state (temporary indexes and
 * the command timeout) and puts both back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server {
  internal partial class SchemaManager {
    /// <summary>
    /// Drops the column only if it is present. A missing column is logged as a warning instead of
    /// failing, so a step can run again on a database where the column is already gone.
    /// </summary>
    private void DropTransactionNumberColumn(DataColumn oldNumberColumn) {
      var table = oldNumberColumn.Table;
      var dataSet = table.DataSet;
      if (ColumnExists(table.TableName, oldNumberColumn.ColumnName)) {
        ExecuteSchemaChange(DropColumnCommandText(table.TableName, oldNumberColumn.ColumnName));
      }
      else {
        Log.WarnFormat(@"[{0}] {1} Warning=""Column {2}.{3} does not exist.""",
          ConnectionManager.ConnectionId,
          dataSet.DataSetName, table.TableName, oldNumberColumn.ColumnName);
      }
    }

    /// <summary>
    /// Only SQL Server checks first whether the constraint exists. On other database systems the
    /// constraint is assumed to exist and the drop is always issued. The return value tells the
    /// caller whether a drop was attempted.
    /// </summary>
    private bool DropForeignKey(string tableName, string constraintName) {
      bool exists = true;
      if (DatabaseAttributes.DatabaseSystem == DatabaseSystem.SqlServer) {
        exists = ForeignKeyExistsSqlServer(constraintName);
      }

      if (exists) {
        ExecuteSchemaChange(DropForeignKeyCommandText(tableName, constraintName));
      }

      return exists;
    }

    private bool ForeignKeyExistsSqlServer(string constraintName) {
      var constraintNameParameter = new CommandParameter(CommandManager.TypeConverters,
        "FKNAME", constraintName);
      int count = CommandManager.SelectScalar<int>(
        "select COUNT(1) from sys.foreign_keys where name = {0}",
        new[] { constraintNameParameter }, 0);
      // Exactly one matching constraint counts as existing.
      return count == 1;
    }

    /// <summary>
    /// Rewrites every VERSION_INVALIDATE_TXN_NO in four passes. Example: one object has logical
    /// versions created at 10, 20 and 30. Pass two gives 20, 30 and NULL. Pass three replaces the
    /// NULL with the fixed maximum. If a CJ_VERSION row of that object was invalidated at 25, pass
    /// four lowers the version created at 20 from 30 to 25. A version with no larger invalidate
    /// number stays as it is, because comparing with a NULL subquery result is never true.
    /// </summary>
    private void FillLogicalVersionInvalidateTxnNoColumn() {
      // Create temporary indexes to speed the calculation of the new column values
      string dropIndex1 = DropIndexCommandText("CJ_VERSION", "IXTMP1");
      string dropIndex2 = DropIndexCommandText("CJ_LOGICAL_VERSION", "IXTMP2");
      string dropIndex3 = DropIndexCommandText("CJ_LOGICAL_VERSION", "IXTMP3");

      // These flags track which temporary indexes were created, so the finally block drops only
      // those. If creating IXTMP2 fails, only IXTMP1 is dropped.
      bool index1Exists = false;
      bool index2Exists = false;
      bool index3Exists = false;
      int oldCommandTimeout = ConnectionManager.CommandTimeout;

      try {
        ExecuteSchemaChange("CREATE INDEX IXTMP1 ON CJ_VERSION (VERSION_INVALIDATE_TXN_NO)");
        index1Exists = true;
        ExecuteSchemaChange("CREATE INDEX IXTMP2 ON CJ_LOGICAL_VERSION (VERSION_CREATE_TXN_NO)");
        index2Exists = true;
        ExecuteSchemaChange("CREATE INDEX IXTMP3 ON CJ_LOGICAL_VERSION (VERSION_INVALIDATE_TXN_NO)");
        index3Exists = true;

        // The timeout is changed only after the indexes exist, so it covers just the bulk updates,
        // which touch every row. The finally block restores the saved value.
        ConnectionManager.CommandTimeout = 0;

        // Set for all except the last version an invalidate transaction 
        // number equal to the create number of the next version.
        ExecuteWithTransaction(
          "UPDATE CJ_LOGICAL_VERSION SET VERSION_INVALIDATE_TXN_NO = NULL");

        // The correlated subquery takes the next larger create number of the same object. For the
        // newest version MIN finds no rows and gives NULL.
        ExecuteWithTransaction(
          "UPDATE CJ_LOGICAL_VERSION SET VERSION_INVALIDATE_TXN_NO = (" +
          "SELECT MIN(NEXT.VERSION_CREATE_TXN_NO) " +
          "FROM CJ_LOGICAL_VERSION NEXT " +
          "WHERE CJ_LOGICAL_VERSION.OBJECT_ID = NEXT.OBJECT_ID " +
          "AND NEXT.VERSION_CREATE_TXN_NO > CJ_LOGICAL_VERSION.VERSION_CREATE_TXN_NO)");

        // Set for all versions with null invalidate transaction number the 
        // greatest value possible.
        ExecuteWithTransaction(
          "UPDATE CJ_LOGICAL_VERSION SET VERSION_INVALIDATE_TXN_NO = 2524556159999999999 " +
          "WHERE VERSION_INVALIDATE_TXN_NO IS NULL");

        // Limit the invalidate transaction number of each logical version
        // to the first invalidate transaction number of a version of the
        // same object that is greater than its create transaction number.
        ExecuteWithTransaction(
          "UPDATE CJ_LOGICAL_VERSION " +
          "SET VERSION_INVALIDATE_TXN_NO = (" +
            "SELECT MIN(VER.VERSION_INVALIDATE_TXN_NO) " +
            "FROM CJ_VERSION VER " +
            " WHERE CJ_LOGICAL_VERSION.OBJECT_ID = VER.VERSION_OBJECT_ID " +
            " AND VER.VERSION_INVALIDATE_TXN_NO > CJ_LOGICAL_VERSION.VERSION_CREATE_TXN_NO) " +
          "WHERE CJ_LOGICAL_VERSION.VERSION_INVALIDATE_TXN_NO > (" +
            "SELECT MIN(VER.VERSION_INVALIDATE_TXN_NO) " +
            "FROM CJ_VERSION VER " +
            " WHERE CJ_LOGICAL_VERSION.OBJECT_ID = VER.VERSION_OBJECT_ID " +
            " AND VER.VERSION_INVALIDATE_TXN_NO > CJ_LOGICAL_VERSION.VERSION_CREATE_TXN_NO)");
      } finally {
        // Dropping in finally keeps the temporary indexes from staying behind after a failed
        // update.
        if (index1Exists) {
          ExecuteSchemaChange(dropIndex1);
        }

        if (index2Exists) {
          ExecuteSchemaChange(dropIndex2);
        }

        if (index3Exists) {
          ExecuteSchemaChange(dropIndex3);
        }

        ConnectionManager.CommandTimeout = oldCommandTimeout;
      }
    }

    /// <summary>
    /// Runs only on SQL Server, and only when read committed snapshot is off. Before enabling it,
    /// the method clears other connections. It kills the ones it can list; if it cannot list or
    /// kill them, it switches to single user mode and returns to multi user mode afterwards.
    /// </summary>
    private void EnableRowVersioning() {
      if (DatabaseAttributes.DatabaseSystem == DatabaseSystem.SqlServer) {
        var sqlServerManager = new SqlServerManager(CommandManager);

        if (sqlServerManager.GetUserAccess() != SqlServerManager.UserAccess.MultiUser) {
          sqlServerManager.EnableMultiUserMode();
        }

        if (!sqlServerManager.GetReadCommittedSnapshot()) {
          var idsOfOtherConnections = new List<int>();
          bool otherConnectionMightExist = false;

          // When the other connections cannot be listed, it has to assume that some may exist.
          if (sqlServerManager.CanViewConnections()) {
            idsOfOtherConnections.AddRange(sqlServerManager.GetOtherConnectionIds());
          }
          else {
            otherConnectionMightExist = true;
          }

          if (idsOfOtherConnections.Count > 0) {
            if (sqlServerManager.CanKillConnections()) {
              foreach (int id in idsOfOtherConnections) {
                sqlServerManager.KillConnection(id);
              }
            }
            else {
              otherConnectionMightExist = true;
            }
          }

          bool useSingleUserMode = false;
          if (otherConnectionMightExist) {
            // We cannot determine if there are other open connection.
            // Open connections will fail if we are able to enable RCSI.
            // Switch to single user mode to enable RCSI.
            try {
              sqlServerManager.EnableSingleUserMode();
              useSingleUserMode = true;
            }
            catch (Exception ex) {
              // A failure to get exclusive access is reported as the same schema exception as a
              // failure to enable row versioning.
              throw new DatabaseSchemaException(
                ErrorMessages.FailedEnableRowVersioning, ex);
            }
          }

          try {
            sqlServerManager.EnableReadCommittedSnapshot(true, true);

            // Switch back to multi user mode if single user mode was used.
            if (useSingleUserMode) {
              sqlServerManager.EnableMultiUserMode();
            }
          }
          catch (Exception ex) {
            // Switch back to multi user mode if single user mode was used.
            if (useSingleUserMode) {
              // This recovery reconnects (close, clear the pool, open) before restoring multi user
              // mode. Any error here is swallowed, so the caller sees the original failure as the
              // inner exception.
              try {
                ConnectionManager.Close();
                ConnectionManager.ClearPool();
                ConnectionManager.Open();
                sqlServerManager.EnableMultiUserMode();
              }
              catch {
                // ignored
              }
            }

            throw new DatabaseSchemaException(
              ErrorMessages.FailedEnableRowVersioning, ex);
          }
        }
      }
    }
  }
}
