/*
 * Reads and changes server-level state of the current database through a CommandManager. Snapshot
 * isolation and user access are read from sys.databases, permissions are checked through
 * fn_my_permissions, and other sessions can be listed and killed. Every ALTER DATABASE call goes
 * through one wrapper that resolves the current database name at execution time, so the client
 * never passes a database name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mivotor.Chromeleon.Data.Server
{
  internal class SqlServerManager
  {
    public SqlServerManager(CommandManager commandManager)
    {
      if (commandManager == null)
        throw new ArgumentNullException("commandManager");
      CommandManager = commandManager;
    }

    public bool GetReadCommittedSnapshot()
    {
      string command = "select is_read_committed_snapshot_on from sys.databases where name = db_name()";
      // The filter name = db_name() limits the result to the database this connection is using.
      return CommandManager.SelectScalar<bool>(command);
    }

    /// <summary>Values of sys.databases.user_access.</summary>
    public static class UserAccess
    {
      public const int MultiUser = 0;
    }

    public int GetUserAccess()
    {
      string command = "select user_access from sys.databases where name = db_name()";
      return CommandManager.SelectScalar<int>(command);
    }

    public void EnableReadCommittedSnapshot(bool enable, bool noWait)
    {
      string enableOption = enable ? "ON" : "OFF";
      string noWaitOption = noWait ? " WITH NO_WAIT" : string.Empty;
      string command = string.Format(CultureInfo.InvariantCulture, @"N'ALTER DATABASE ' + @DBNAME + N' SET READ_COMMITTED_SNAPSHOT {0}{1}'", enableOption, noWaitOption);
      ExecutedQuotedDatabaseCommand(command);
    }

    public void EnableSingleUserMode()
    {
      // ROLLBACK IMMEDIATE rolls back the open transactions of other connections and disconnects
      // them, so the switch does not wait for them.
      string command = @"N'ALTER DATABASE ' + @DBNAME + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE'";
      ExecutedQuotedDatabaseCommand(command);
    }

    public void EnableMultiUserMode()
    {
      string command = @"N'ALTER DATABASE ' + @DBNAME + N' SET MULTI_USER'";
      ExecutedQuotedDatabaseCommand(command);
    }

    public bool CanViewConnections()
    {
      return HasPermission(ViewServerStatePermission);
    }

    public bool CanKillConnections()
    {
      return HasPermission(AlterAnyConnectionPermission);
    }

    public IList<int> GetOtherConnectionIds()
    {
      var spidColumn = new KeyValuePair<string, Type>("spid", typeof(int));
      List<int> ids = new List<int>();
      // Only user sessions attached to the current database are returned, and @@SPID excludes this
      // connection's own session, so killing every returned id leaves the caller connected.
      string getUserActiveConnectionsCommand = @"select ex.session_id from sys.dm_exec_sessions ex join sys.sysprocesses pr on ex.session_id = pr.spid where ex.is_user_process = 1 and pr.dbid = DB_ID() and ex.session_id <> @@SPID";
      foreach (var row in CommandManager.Select(getUserActiveConnectionsCommand, new CommandParameter[] { }, new[] { spidColumn }, -1))
      {
        object value = row["spid"];
        short shortValue = (short)value;
        ids.Add(shortValue);
      }
      return ids;
    }

    public void KillConnection(int sessionId)
    {
      string command = string.Format(CultureInfo.InvariantCulture, @"KILL {0}", sessionId);
      CommandManager.Execute(command, -1);
    }

    private bool HasPermission(string permission)
    {
      // fn_my_permissions lists the caller's effective server-level permissions; a count above
      // zero means the named permission is held.
      string command = string.Format(CultureInfo.InvariantCulture, @"select COUNT(1) from fn_my_permissions(NULL, 'SERVER') where permission_name = '{0}'", permission);
      int value = CommandManager.SelectScalar<int>(command);
      return value != 0;
    }

    private void ExecutedQuotedDatabaseCommand(string command)
    {
      // ALTER DATABASE takes no variable as its name, so the statement is built as a string:
      // QUOTENAME wraps DB_NAME() in brackets, the given expression is evaluated into @COMMAND,
      // and EXEC runs it. The command argument must therefore be a T-SQL string expression that
      // uses @DBNAME, not plain SQL text.
      string enclosingCommand = string.Format(CultureInfo.InvariantCulture, @"DECLARE @DBNAME NVARCHAR(128);SELECT @DBNAME = QUOTENAME(DB_NAME(), N'[');DECLARE @COMMAND NVARCHAR(1024);SELECT @COMMAND = {0};EXEC(@COMMAND)", command);
      CommandManager.Execute(enclosingCommand, -1);
    }

    private CommandManager CommandManager { get; set; }

    private const string ViewServerStatePermission = "VIEW SERVER STATE";
    private const string AlterAnyConnectionPermission = "ALTER ANY CONNECTION";
  }
}
