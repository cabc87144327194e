/*
 * Manages local and remote SQL Server instances for Data Vault databases through ADO.NET commands,
 * the registry and a reflection wrapper over the server and service management objects. Database
 * and login routines open a fresh SqlConnection per call, run one parameterised batch or stored
 * procedure, then close the connection and clear its pool so no physical connection lingers.
 * Service routines look a service up by type and name, change its start mode, startup parameters
 * or protocols, and then stop, start or restart it by polling its state for up to a minute. The
 * higher-level flows chain these helpers in a fixed order: ConfigureLoginForDatabase checks,
 * creates or repairs a login and its database user before granting roles, and
 * EnableNetworkAccessToServer starts the browser service, turns on remote access, then enables
 * TCP/IP and restarts the engine. The only shared state is the logger; every other value is passed
 * in or rebuilt on each call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;

using Microsoft.Win32;

using log4net;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Data.Properties;

using DataException = Mivotor.Chromeleon.Data.Exceptions.DataException;
using SqlConnection = System.Data.SqlClient.SqlConnection;
using SqlConnectionStringBuilder = System.Data.SqlClient.SqlConnectionStringBuilder;
using SqlCommand = System.Data.SqlClient.SqlCommand;
using SqlParameter = System.Data.SqlClient.SqlParameter;

namespace Mivotor.Chromeleon.Data.SqlServer
{
  /// <summary>
  /// Provides a set of methods for managing SQL Server instances and databases.
  /// </summary>
  public static class SqlServerMaintenance
  {
    #region Constants

    /// <summary>Data provider name string.</summary>
    public const string DataProviderName = "System.Data.SqlClient";

    /// <summary>SQL Express server template. The server name is expandable.</summary>
    public const string SqlExpressServerTemplate = @"{0}\SQLEXPRESS";

    /// <summary>Database collation of Data Vault databases, see <see cref="SupportedDatabaseCollations"/> for possible alternatives.</summary>
    public const string DatabaseCollation = "Latin1_General_CI_AS";

    /// <summary>Supported database collations.</summary>
    public static readonly ICollection<string> SupportedDatabaseCollations =
      new List<string>() {
        DatabaseCollation,
        "SQL_Latin1_General_CP1_CI_AS" };


    /// <summary>TCP/IP protocol name.</summary>
    private const string TcpIpProtocolName = "Tcp";

    /// <summary>Maximum service start/stop duration.</summary>
    private const int MaxServiceStartStopDuration = 60000; // 60s

    /// <summary>SQL Server role names.</summary>
    private const string SysAdminRole = "sysadmin";

    /// <summary>SQL Server startup parameter.</summary>
    private const string MaintenanceParameter = "-m";

    /// <summary>SQL Server startup parameter separator.</summary>
    private const string StartupParamSeparator = ";";

    #endregion

    /// <summary>
    /// Fixed SQL login that ConfigureSqlAdministratorsLogin creates or, if it already exists,
    /// promotes to sysadmin and gives a new random password.
    /// </summary>
    private const string LocalSqlAdminLoginName = "TorrerixAdminLogin";

    #region Fields

    /// <summary>Logger.</summary>  
    private static readonly log4net.ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(SqlServerMaintenance)));

    #endregion

    #region Methods

    /// <overloads>Builds a connection string for SQL Server.</overloads>
    /// <summary>
    /// Builds a SQL Server connection string.
    /// </summary>
    /// <param name="instance">The SQL Server instance.</param>
    /// <param name="catalog">The initial catalog (<c>null</c> or empty if no catalog should be specified).</param>
    /// <returns>SQL Server connection string.</returns>
    public static string BuildWindowsAdminConnectionString(SqlServerInstance instance, string catalog)
    {
      // The connection string is built from the instance's server and instance names, with no user
      // ID, so BuildConnectionString turns on integrated Windows security.
      if (instance == null)
        throw new ArgumentNullException("instance");

      // Passing null user and password selects integrated security; the catalog is set only when
      // non-empty.
      return BuildConnectionString(instance.Server, instance.Instance, catalog, null, null);
    }

    /// <summary>
    /// Tests the specified SQL Server connection string.
    /// </summary>
    /// <param name="connectionString">The SQL Server connection string.</param>
    /// <param name="exception">If an exception occurred it is returned in this parameter.</param>
    /// <returns><c>true</c> if the connection is valid, otherwise <c>false</c>.</returns>
    public static bool TestConnection(string connectionString, out Exception exception)
    {
      // The pool for this connection string is cleared before opening, so the test has to open a
      // new physical connection and cannot succeed on a pooled one that is already open.
      var conn = new SqlConnection(connectionString);
      SqlConnection.ClearPool(conn);
      try
      {
        // Any failure here, such as an unreachable server, a bad login or a malformed string, is
        // caught below and returned instead of thrown; the connection is closed at once on
        // success.
        conn.Open();
        // Never keep a connection opened.
        conn.Close();
      }
      catch (Exception ex)
      {
        // The exception goes back to the caller through the out parameter; WaitForConnection
        // relies on it staying null after a success.
        exception = ex;
        return false;
      }
      // Reaching this line means Open and Close both succeeded, so the out parameter is cleared
      // for the success case.
      exception = null;
      return true;
    }

    /// <summary>
    /// Creates a new database with the specified properties.
    /// </summary>
    /// <param name="connectionString">The SQL Server connection string.</param>
    /// <param name="databaseName">The name of the database that should be created.</param>
    internal static void CreateDatabase(string connectionString, string databaseName)
    {
      // Creates the database with the server's default file placement and the fixed
      // DatabaseCollation; callers need a connection with CREATE DATABASE rights.
      var connection = new SqlConnection(connectionString);
      connection.Open();
      try
      {
        var command = connection.CreateCommand();
        // Create a parameter to avoid sql injection.
        var dbParam = command.CreateParameter();
        // The ADO.NET parameter name has no at sign; SqlClient adds the prefix itself, so the
        // batch below can read it as @PDBNAME.
        dbParam.ParameterName = "PDBNAME";
        dbParam.Value = databaseName;
        command.Parameters.Add(dbParam);
        // Prepare SQL string to avoid sql injection.
        command.CommandText = @"DECLARE @DBNAME NVARCHAR(128);"
          + @"SELECT @DBNAME = QUOTENAME(@PDBNAME, N'[');"
          + @"DECLARE @COMMAND NVARCHAR(1024);"
          + @"SELECT @COMMAND = N'CREATE DATABASE ' + @DBNAME + N' COLLATE " + DatabaseCollation + @"';"
          + @"EXEC(@COMMAND)";
        // The name reaches the executed statement only through QUOTENAME, which brackets it and
        // doubles any closing bracket, so for example "a]b" becomes [a]]b] inside @COMMAND.
        command.ExecuteNonQuery();
      }
      finally
      {
        // Close and clear the pool in finally so the server holds no pooled session on the server
        // after creation, whether the command succeeded or threw.
        connection.Close();
        // Clearing the pool removes the physical connection as well, not only the logical one that
        // Close returns to the pool.
        SqlConnection.ClearPool(connection);
      }
    }

    /// <summary>
    /// Creates a new database with the specified properties.
    /// </summary>
    /// <param name="connectionString">The SQL Server connection string.</param>
    /// <param name="databaseName">The name of the database that should be created.</param>
    /// <param name="path">The path where data files should be located.</param>
    public static void CreateDatabase(string connectionString, string databaseName, string path)
    {
      // The data file path is the folder plus the database name plus ".mdf"; for example folder
      // D:\Data and name Vault1 give D:\Data\Vault1.mdf.
      var file = Path.Combine(path, databaseName);
      try
      {
        // Everything from opening the connection to running the command is inside the outer try,
        // so any failure surfaces as a DataException with the create-database message.
        var connection = new SqlConnection(connectionString);
        connection.Open();
        try
        {
          var command = connection.CreateCommand();
          // Create a parameter to avoid sql injection.
          var dbParam = command.CreateParameter();
          dbParam.ParameterName = "PDBNAME";
          dbParam.Value = databaseName;
          var fileParam = command.CreateParameter();
          fileParam.ParameterName = "PFILENAME";
          // Only the primary data file is named; nothing here sets a log file, so its placement is
          // left to the server.
          fileParam.Value = file + ".mdf";
          command.Parameters.Add(dbParam);
          // Both values travel as parameters; the batch brackets the name with QUOTENAME and
          // doubles single quotes in the file path, because the path is later embedded inside an
          // N'...' literal of the dynamic statement.
          command.Parameters.Add(fileParam);
          // Prepare SQL string to avoid sql injection.
          command.CommandText = @"DECLARE @DBNAME NVARCHAR(128);"
            + @"DECLARE @FILENAME NVARCHAR(512);"
            + @"SELECT @DBNAME = QUOTENAME(@PDBNAME, N'[');"
            + @"SELECT @FILENAME = REPLACE(@PFILENAME, N'''', N'''''');"
            + @"DECLARE @COMMAND NVARCHAR(1024);"
            + @"SELECT @COMMAND = N'CREATE DATABASE ' + @DBNAME"
            + @" + N' ON (NAME = ' + @DBNAME + N', FILENAME = N'''"
            + @" + @FILENAME + N''') COLLATE " + DatabaseCollation + @"'; EXEC(@COMMAND)";
          // The bracketed name serves as both the database name and the logical file name in the
          // ON clause.
          command.ExecuteNonQuery();
        }
        finally
        {
          connection.Close();
          SqlConnection.ClearPool(connection);
        }
      }
      catch (Exception e)
      {
        // The original exception is kept as the inner exception so callers can still see the SQL
        // Server error.
        throw new Data.Exceptions.DataException(Resources.ErrorCreateDatabaseFailed, e);
      }
    }

    /// <summary>
    /// Deletes the specified database.
    /// </summary>
    /// <param name="connectionString">The SQL Server connection string.</param>
    /// <param name="databaseName">The name of the database that should be deleted.</param>
    public static void DropDatabase(string connectionString, string databaseName)
    {
      // Both arguments must be non-empty; the connection string is parsed below and would
      // otherwise fail with a less specific error.
      if (string.IsNullOrEmpty(connectionString))
        throw new StringArgumentNullOrEmptyException("connectionString");
      if (string.IsNullOrEmpty(databaseName))
        throw new StringArgumentNullOrEmptyException("databaseName");
      // Remove catalog name from connection string.
      var builder = new SqlConnectionStringBuilder(connectionString);
      // The catalog is cleared so the session opens in the login's default database rather than
      // the one being dropped, which SQL Server will not drop while it is in use by this session.
      builder.InitialCatalog = string.Empty;
      connectionString = builder.ConnectionString;

      var connection = new SqlConnection(connectionString);
      // Other sessions using the database still block the drop; this method does not close them.
      connection.Open();
      try
      {
        var command = connection.CreateCommand();
        // Brackets are escaped by doubling, matching the QUOTENAME rule, so for example "a]b"
        // becomes DROP DATABASE [a]]b].
        command.CommandText = string.Format(CultureInfo.InvariantCulture, "DROP DATABASE [{0}]", databaseName.Replace("]", "]]"));
        command.ExecuteNonQuery();
      }
      finally
      {
        connection.Close();
        // Clearing the pool ends the physical session as well.
        SqlConnection.ClearPool(connection);
      }
    }

    /// <summary>
    /// Retrieves the SQL Server databases from the specified SQL Server instance.
    /// </summary>
    /// <param name="connectionString">The SQL Server connection string.</param>
    /// <returns>List of SQL Server databases.</returns>
    public static IList<SqlServerDatabase> GetDatabases(string connectionString)
    {
      // The schema query runs on a connection that is closed before the rows are read; the
      // DataTable keeps the result in memory.
      var connection = new SqlConnection(connectionString);
      connection.Open();
      DataTable databaseTable;
      try
      {
        // The "Databases" schema collection lists every database on the server, system databases
        // included, with database_name and create_date columns.
        databaseTable = connection.GetSchema("Databases");
      }
      finally
      {
        connection.Close();
        SqlConnection.ClearPool(connection);
      }

      // Each schema row becomes one SqlServerDatabase holding only name and creation date; the
      // list keeps the server's row order and is empty if no rows come back.
      var retval = new List<SqlServerDatabase>();
      foreach (DataRow databaseRow in databaseTable.Rows)
      {
        var name = (string)databaseRow["database_name"];
        // Direct casts expect a non-null create_date; a DBNull here would throw an
        // InvalidCastException to the caller.
        var createDate = (DateTime)databaseRow["create_date"];
        retval.Add(new SqlServerDatabase() { Name = name, CreateDate = createDate });
      }
      return retval;
    }



    /// <summary>
    /// Checks if the SQL Server is in maintenance mode.
    /// </summary>
    /// <param name="instance">The SQL Server instance.</param>
    /// <returns><c>true</c> if the maintenance startup parameter is set, otherwise <c>false</c>.</returns>
    public static bool InMaintenanceMode(SqlServerInstance instance)
    {
      // Only the instance name matters here; the server part is not used because the lookup goes
      // through the local managed computer.
      if (instance == null)
        throw new ArgumentNullException("instance");

      // For example instance SQLEXPRESS maps to service MSSQL$SQLEXPRESS, and MSSQLSERVER maps to
      // itself.
      var serviceName = GetServiceNameFromInstanceName(instance.Instance);

      var managedComputer = SqlServerReflectionHelper.CreateManagedComputer();
      // GetServiceByName may return the only engine service on the machine even if its name
      // differs from the requested one.
      var service = GetServiceByName(managedComputer, SqlServerReflectionHelper.ManagedServiceTypeSqlServer, serviceName);
      // With no matching engine service the instance is reported as not in maintenance mode rather
      // than failing.
      if (service == null)
        return false;

      var parameters = SqlServerReflectionHelper.GetServiceStartupParameters(service);

      // Parameters are separated by semicolons; for example "-x;-m" splits into "-x" and "-m" and
      // so counts as maintenance mode.
      var sections = parameters.Split(new[] { StartupParamSeparator }, StringSplitOptions.None).ToList();

      // Only an exact "-m" entry counts; an entry such as "-mSomething" or " -m" with a leading
      // space does not match.
      return sections.Any(t => t == MaintenanceParameter);
    }

    /// <summary>
    /// Restarts the SQL Server service in maintenance mode.
    /// </summary>
    /// <param name="instance">The SQL Server instance.</param>
    /// <returns>The previous startup parameters.</returns>
    public static string EnableMaintenanceMode(SqlServerInstance instance)
    {
      // Returns the startup parameters without "-m" so the caller can later hand them to
      // SetStartupParameters; null means the switch was not attempted or failed before the
      // parameters were changed.
      if (instance == null)
        throw new ArgumentNullException("instance");

      string serviceName;
      object managedComputer;
      object service;
      string startupParameters;

      // Lookup failures are logged and reported as null instead of thrown, so callers can fall
      // back to another way of getting access.
      try
      {
        serviceName = GetServiceNameFromInstanceName(instance.Instance);

        managedComputer = SqlServerReflectionHelper.CreateManagedComputer();
        service = GetServiceByName(managedComputer, SqlServerReflectionHelper.ManagedServiceTypeSqlServer, serviceName);
        if (service == null)
          return null;

        startupParameters = SqlServerReflectionHelper.GetServiceStartupParameters(service);
      }
      catch (Exception)
      {
        LogWarning("EnableAdministratorsLogin: Could not get startup parameters.");
        return null;
      }
      // Splitting with None keeps empty entries, so rejoining keeps the original semicolon layout.
      var sections = startupParameters.Split(new[] { StartupParamSeparator }, StringSplitOptions.None).ToList();

      // Only the first "-m" is removed; for example "-a;-m;-b" becomes "-a;-b", and a string
      // without "-m" is left unchanged.
      for (int i = 0; i < sections.Count; i++)
      {
        if (sections[i] == MaintenanceParameter)
        {
          sections.RemoveAt(i);
          startupParameters = string.Join(";", sections);
          break;
        }
      }

      // Changing startup parameters and controlling the service need local administrator rights,
      // so the method stops here for other users without touching the service.
      if (!IsAdministrator())
      {
        LogWarning("EnableAdministratorsLogin: Current user is not member of administrators group.");
        return null;
      }

      try
      {
        // A stop failure is only logged; the service was not changed yet, so returning null leaves
        // the server as it was.
        Stop(service);
      }
      catch (Exception)
      {
        LogWarning("EnableAdministratorsLogin: Failed to stop SQL Server service.");
        return null;
      }

      try
      {
        // This first stop and start cycle runs with the parameters still stored on the service; a
        // start failure here leaves the server down, so it is thrown rather than reported as null.
        Start(service);
      }
      catch (Exception e)
      {
        // The DataException is logged before it is thrown so the failure is recorded even if the
        // caller catches it.
        var ex = new DataException(ErrorMessages.FailedToRestartSqlServer, e);
        LogException(ex);
        throw ex;
      }

      try
      {
        // Set new startup parameters and restart SQL Server service.
        // Set maintenance mode to force members of Administrators group to be considered as
        // administrators even if they are not included in the SQL Server instance.
        var newParameters = MaintenanceParameter + ";" + startupParameters;
        // "-m" is put first and the cleaned list follows, so for example "-a;-b" is stored as
        // "-m;-a;-b"; AlterService writes the change to the service.
        SqlServerReflectionHelper.SetServiceStartupParameters(service, newParameters);
        // The new parameters only take effect at the next start, which is why the service is
        // stopped and started again below.
        SqlServerReflectionHelper.AlterService(service);
      }
      catch (Exception)
      {
        // If storing the parameter fails, the service is already running again with its old
        // parameters, so null is returned without a further restart.
        LogWarning("EnableAdministratorsLogin: Failed to set maintenance startup parameter.");
        return null;
      }

      try
      {
        // Stop then Start each wait up to MaxServiceStartStopDuration and throw if the target
        // state is not reached.
        Stop(service);
        Start(service);
      }
      catch (Exception e)
      {
        var ex = new DataException(ErrorMessages.FailedToRestartSqlServerMaintenanceMode, e);
        LogException(ex);
        throw ex;
      }

      // The returned string never contains the first "-m" entry, so writing it back with
      // SetStartupParameters ends maintenance mode.
      return startupParameters;
    }


    /// <summary>
    /// Sets the SQL Server startup parameters and restarts the service.
    /// </summary>
    /// <param name="instance">The SQL Server instance.</param>
    /// <param name="startupParameters">The startup parameters.</param>
    public static void SetStartupParameters(SqlServerInstance instance, string startupParameters)
    {
      // A null or empty parameter string is rejected, so the service is never given empty startup
      // parameters through this method.
      if (instance == null)
        throw new ArgumentNullException("instance");
      if (string.IsNullOrEmpty(startupParameters))
        throw new StringArgumentNullOrEmptyException("startupParameters");

      object service;
      try
      {
        var serviceName = GetServiceNameFromInstanceName(instance.Instance);
        var managedComputer = SqlServerReflectionHelper.CreateManagedComputer();
        service = GetServiceByName(managedComputer, SqlServerReflectionHelper.ManagedServiceTypeSqlServer, serviceName);
      }
      catch (Exception e)
      {
        // Every failure in this method, including a missing service, is reported with the
        // maintenance-mode restart message, since this is the step that restores normal
        // parameters.
        var ex = new DataException(ErrorMessages.FailedToRestartSqlServerMaintenanceMode, e);
        LogException(ex);
        throw ex;
      }
      // Unlike EnableMaintenanceMode, a missing service is an error here because the caller
      // expects the parameters to be restored.
      if (service == null)
      {
        var ex = new DataException(ErrorMessages.FailedToRestartSqlServerMaintenanceMode);
        LogException(ex);
        throw ex;
      }
      try
      {
        // The whole parameter string is replaced, not merged; AlterService persists it and the
        // stop and start make it active.
        SqlServerReflectionHelper.SetServiceStartupParameters(service, startupParameters);
        SqlServerReflectionHelper.AlterService(service);
        Stop(service);
        Start(service);
      }
      catch (Exception e)
      {
        var ex = new DataException(ErrorMessages.FailedToRestartSqlServerMaintenanceMode, e);
        LogException(ex);
        throw ex;
      }
    }

    #region service management

    /// <summary>
    /// Gets the SQL Server Browser service information from the current machine.
    /// </summary>
    /// <returns>The SQL Server Browser service information or <c>null</c> if no such service is found.</returns>
    public static SqlServiceInfo GetBrowserServiceInfo()
    {
      // Scans every service on the local managed computer and takes the first one of the browser
      // type.
      var managedComputer = SqlServerReflectionHelper.CreateManagedComputer();
      // The services collection is treated as a plain IEnumerable so its items can be walked
      // without binding to the wrapped type at compile time.
      IEnumerable services = (SqlServerReflectionHelper.GetManagedComputerServices(managedComputer) as IEnumerable);
      object service = null;
      foreach (object service1 in services)
      {
        object serviceType = SqlServerReflectionHelper.GetServiceType(service1);
        // Equals compares the boxed enum values returned through reflection, so the check works
        // without a compile-time reference to the service type enum.
        if (serviceType.Equals(SqlServerReflectionHelper.ManagedServiceTypeSqlBrowser))
        {
          service = service1;
          break;
        }
      }
      // Returns null when no browser service is installed instead of throwing.
      if (service != null)
        return GetServiceInfoFromService(service);
      return null;
    }

    /// <summary>
    /// Gets the SQL Server service information from the current machine.
    /// </summary>
    /// <param name="instanceName">The SQL Server instance name.</param>
    /// <returns>The SQL Server Engine service information or <c>null</c> if no such service is found.</returns>
    public static SqlServiceInfo GetSqlServiceInfo(string instanceName)
    {
      // An empty name is passed on and rejected by GetServiceNameFromInstanceName.
      if (instanceName == null)
        throw new ArgumentNullException("instanceName");
      var managedComputer = SqlServerReflectionHelper.CreateManagedComputer();
      // The expected service name is derived first, for example SQLEXPRESS gives MSSQL$SQLEXPRESS.
      string serviceName = GetServiceNameFromInstanceName(instanceName);
      IEnumerable services = (SqlServerReflectionHelper.GetManagedComputerServices(managedComputer) as IEnumerable);
      object service = null;
      foreach (object service1 in services)
      {
        object serviceType = SqlServerReflectionHelper.GetServiceType(service1);
        if (serviceType.Equals(SqlServerReflectionHelper.ManagedServiceTypeSqlServer))
        {
          string name = SqlServerReflectionHelper.GetServiceName(service1);
          // Names are compared without case; unlike GetServiceByName there is no fallback to a
          // single engine service, so a name mismatch gives null.
          if (name.Equals(serviceName, StringComparison.InvariantCultureIgnoreCase))
          {
            service = service1;
            break;
          }
        }
      }
      if (service != null)
        return GetServiceInfoFromService(service);
      return null;
    }

    /// <summary>
    /// Enables and starts a SQL Server service (engine or browser).
    /// </summary>
    /// <param name="serviceType">The service type.</param>
    /// <param name="serviceName">The service name.</param>
    public static void EnableAndStartService(SqlServiceType serviceType, string serviceName)
    {
      // Only SqlServer and SqlBrowser map to a managed service type; any other value yields null
      // and an ArgumentException.
      object managedServiceType = GetManagedServiceTypeFromSqlServiceType(serviceType);
      if (managedServiceType == null)
        throw new ArgumentException();
      var computer = SqlServerReflectionHelper.CreateManagedComputer();
      // GetServiceByName falls back to the only service of that type when no name matches; if none
      // is found at all the method does nothing.
      object service = GetServiceByName(computer, managedServiceType, serviceName);
      if (service != null)
        EnableAndStart(service);
    }

    /// <summary>
    /// Gets the service name from a given SQL server instance name.
    /// </summary>
    /// <param name="instance">The SQL server instance name.</param>
    /// <returns>The service name of the specified SQL server instance.</returns>
    public static string GetServiceNameFromInstanceName(string instance)
    {
      // Null or empty names are rejected because there is no default to fall back to.
      if (string.IsNullOrEmpty(instance))
        throw new StringArgumentNullOrEmptyException("instance");
      // The default instance's service is named like the instance itself, compared without case,
      // so "mssqlserver" also yields "MSSQLSERVER".
      if (string.Equals(instance, "MSSQLSERVER", StringComparison.OrdinalIgnoreCase))
        return "MSSQLSERVER";
      // Named instances use the MSSQL$ prefix, for example "SQLEXPRESS" gives "MSSQL$SQLEXPRESS".
      return "MSSQL$" + instance;
    }
    #endregion
    #endregion
    #region Internal/Private Methods

    /// <summary>
    /// Returns the login name and a newly generated password for the database; the password changes
    /// on every call, even for an existing login, so callers must store the returned pair.
    /// </summary>
    internal static KeyValuePair<string, string> ConfigureLoginForDatabase(string connectionString,
      string databaseName)
    {
      //Database login name is based on the Data Vault name.
      var login = CreateLoginNameForDatabase(databaseName);

      // A new random password is made before any server work, so an existing login is also reset
      // to it below.
      var loginPassword = CreateSecurePassword();
      // Tracks whether this call created the login, so the catch block removes only a login it
      // created and never one that existed before.
      bool loginCreated = false;
      try
      {
        // Checks server logins by name before deciding between repairing an existing login and
        // creating a new one.
        bool loginExisted = LoginExists(connectionString, login);
        bool databaseUserMapped;
        if (loginExisted)
        {
          // Check if the login has the correct database user name.
          string currDatabaseUser = GetDatabaseUserFromLogin(connectionString, databaseName, login);
          // The database user found through the login's SID must carry the login's own name; any
          // other name counts as a wrong mapping.
          if (string.Equals(login, currDatabaseUser, StringComparison.OrdinalIgnoreCase))
            databaseUserMapped = true;
          else
          {
            // If the login has an invalid login then try to drop the database user.
            if (!string.IsNullOrEmpty(currDatabaseUser))
            {
              // Create a temporary login with the invalid database user name so that we can remove it.
              // To remove a database user it must not be used for queries anymore. This means we must
              // not drop the login before removing the database user. Thus we create a temporary login
              // which serves as replacement for the login that linked to the database user until the
              // database user is dropped.
              var tempLogin = CreateLoginNameForDatabase(Guid.NewGuid().ToString("N"));
              // The temporary login takes a GUID-based name so it cannot clash with an existing
              // login, and gets its own random password.
              var tempPassword = CreateSecurePassword();
              CreateSqlServerLogin(connectionString, tempLogin, tempPassword, true);
              try
              {
                // Re-pointing the wrongly named user to the temporary login frees the real login
                // from it before the temporary login is dropped.
                MapDatabaseUserToLogin(connectionString, databaseName, currDatabaseUser, tempLogin);
              }
              finally
              {
                // Drop temporary login. Now the database user should be removed as well.
                TryDropLogin(connectionString, tempLogin);
              }
            }
            // Set false even when no user was found, so the code below creates or maps the
            // correctly named user.
            databaseUserMapped = false;
          }
          // Change login password.
          ChangeLoginPassword(connectionString, login, loginPassword, true);
        }
        else
        {
          // Create the login.
          CreateSqlServerLogin(connectionString, login, loginPassword, true);
          // A brand-new login has no database user yet, so the mapping step below always runs for
          // it.
          databaseUserMapped = false;
          loginCreated = true;
        }

        // Runs when the login had no correctly named user: an existing user with the login's name
        // is re-pointed to it, otherwise a new user is created.
        if (!databaseUserMapped)
        {
          // DataVault user may be present from before.
          var databaseUserExisted = DatabaseUserExists(connectionString, databaseName, login);
          if (databaseUserExisted)
          {
            // Make sure the DataVault user is mapped to the newly created login.
            MapDatabaseUserToLogin(connectionString, databaseName, login, login);
          }
          else
          {
            // Create the database user that is mapped to the login.
            CreateDatabaseUser(connectionString, databaseName, login);
          }
        }

        // Role grants run on every call, whether the login was new, repaired or already correct.
        GrantDatabaseRights(connectionString, databaseName, login, SqlServerAccessType.ReadWrite);
      }
      catch (Exception)
      {
        // Only a login this call created is dropped on failure; an existing login keeps its new
        // password and any remapping already done.
        if (loginCreated)
          TryDropLogin(connectionString, login);
        throw;
      }

      return new KeyValuePair<string, string>(login, loginPassword);
    }

    /// <summary>
    /// Same check as TestConnection, but the exception is the return value: null means the
    /// connection opened and closed.
    /// </summary>
    internal static Exception CheckConnection(string connectionString)
    {
      var conn = new SqlConnection(connectionString);
      // The pool is cleared first so a fresh physical connection decides the result.
      SqlConnection.ClearPool(conn);
      try
      {
        conn.Open();
        // Never keep a connection opened.
        conn.Close();
        return null;
      }
      catch (Exception e)
      {
        return e;
      }
    }

    /// <summary>
    /// True only when the login exists and is in sysadmin; the role query is skipped when the login
    /// is missing.
    /// </summary>
    internal static bool IsLoginConfigured(string serverAdminConnectionString, string login)
    {
      var isSysAdmin = false;

      bool loginExisted = LoginExists(serverAdminConnectionString, login);
      if (loginExisted)
      {
        // The role check runs on the given admin connection with the login passed explicitly, so
        // it checks that login and not the one the connection uses.
        isSysAdmin = IsLoginServerRoleMember(serverAdminConnectionString, SysAdminRole, login);
      }

      return loginExisted && isSysAdmin;
    }

    /// <summary>
    /// Makes sure the fixed admin login exists, is in sysadmin and has a freshly generated
    /// password, returning name and password; every failure is logged and rethrown as a
    /// DataException.
    /// </summary>
    internal static KeyValuePair<string, string> ConfigureSqlAdministratorsLogin(ILog logger, string windowsAdminConnectionString)
    {
      try
      {
        // The windows admin connection must already have rights to create and alter logins and
        // server roles, for example a local administrator in maintenance mode.
        if (LoginExists(windowsAdminConnectionString, LocalSqlAdminLoginName))
        {
          var isSysAdmin = IsLoginServerRoleMember(windowsAdminConnectionString, SysAdminRole, LocalSqlAdminLoginName);
          if (!isSysAdmin)
          {
            // An existing login that lost sysadmin is added back and a warning is logged.
            AddServerRoleMember(windowsAdminConnectionString, LocalSqlAdminLoginName, SysAdminRole);
            logger.WarnFormat("ConfigureSqlAdministratorsLogin: Had to add SQL login '{0}' to SQL role 'sysadmin'", LocalSqlAdminLoginName);
          }

          // The password is reset on every call, because the previous one is not stored here and
          // cannot be returned.
          var secretPassword = CreateSecurePassword();
          ChangeLoginPassword(windowsAdminConnectionString, LocalSqlAdminLoginName, secretPassword, true);
          logger.WarnFormat("ConfigureSqlAdministratorsLogin: Changed password of SQL login '{0}' ", LocalSqlAdminLoginName);

          return new KeyValuePair<string, string>(LocalSqlAdminLoginName, secretPassword);
        }
        else
        {
          var secretPassword = CreateSecurePassword();
          // Order matters: the login must exist before it can be added to the server role.
          CreateSqlServerLogin(windowsAdminConnectionString, LocalSqlAdminLoginName, secretPassword, true);
          AddServerRoleMember(windowsAdminConnectionString, LocalSqlAdminLoginName, SysAdminRole);
          logger.InfoFormat("ConfigureSqlAdministratorsLogin: Installed SQL login '{0}' ", LocalSqlAdminLoginName);

          return new KeyValuePair<string, string>(LocalSqlAdminLoginName, secretPassword);
        }
      }
      catch (Exception ex)
      {
        // The inner exception is logged with the message and then kept inside the thrown
        // DataException.
        string msg = DatavaultManagementResources.ConfigureSqlAdministratorsLoginFailed;
        logger.Error(msg, ex);
        throw new DataException(msg, ex);
      }
    }

    /// <overloads>Builds a connection string for SQL Server.</overloads>
    /// <summary>
    /// Builds a SQL Server connection string.
    /// </summary>
    /// <param name="server">The SQL Server name.</param>
    /// <param name="instance">The SQL Server instance.</param>
    /// <param name="catalog">The initial catalog (<c>null</c> or empty if no catalog should be specified).</param>
    /// <param name="userId">The user ID (<c>null</c> or empty if integrated security should be used).</param>
    /// <param name="password">The password (<c>null</c> or empty for no password, ignored for integrated security).</param>
    /// <returns>SQL Server connection string.</returns>
    internal static string BuildConnectionString(string server, string instance,
      string catalog, string userId, string password)
    {
      // Server and instance must not be null; an empty instance is allowed and passed to
      // SqlServerInstance as is.
      if (server == null)
        throw new ArgumentNullException("server");
      if (instance == null)
        throw new ArgumentNullException("server");

      // SqlServerInstance.ToString supplies the Data Source text, so server and instance are
      // formatted the same way everywhere it is used.
      var sqlServerInstance = new SqlServerInstance() { Server = server, Instance = instance };

      var builder = new SqlConnectionStringBuilder();

      string dataSource = sqlServerInstance.ToString();
      builder.DataSource = dataSource;
      if (!string.IsNullOrEmpty(catalog))
        builder.InitialCatalog = catalog;
      // A null or empty user ID selects integrated Windows security and ignores the password.
      if (string.IsNullOrEmpty(userId))
      {
        builder.IntegratedSecurity = true;
      }
      else
      {
        builder.IntegratedSecurity = false;
        builder.UserID = userId;
        // An empty password is not written at all, leaving the builder's default.
        if (!string.IsNullOrEmpty(password))
          builder.Password = password;
      }

      // The builder's text escapes values that contain separators such as semicolons.
      return builder.ConnectionString;
    }

    /// <summary>
    /// Finds the first free name among base, base1, base2 and so on, checking existing databases
    /// and, when a path is given, existing .mdf and _log.ldf files there.
    /// </summary>
    internal static string CreateUniqueDatabaseName(string connectionString, string databaseBaseName, string path)
    {
      Int32 num = 0;
      bool nameUsed;
      // The database list is read once, so databases created by others while the loop runs are not
      // seen.
      var databases = GetDatabases(connectionString);
      string dbName;
      do
      {
        nameUsed = false;

        // The first attempt uses the plain base name; later ones append the counter, for example
        // Vault then Vault1 then Vault2.
        if (num > 0)
          dbName = databaseBaseName + num;
        else
          dbName = databaseBaseName;

        foreach (var db in databases)
        {
          // Database names are compared without case to match how SQL Server treats them under the
          // usual collation.
          if (string.Equals(db.Name, dbName, StringComparison.InvariantCultureIgnoreCase))
          {
            nameUsed = true;
            break;
          }
        }

        // File checks catch orphaned data or log files left in the folder; for example if Vault is
        // a database and Vault1.mdf exists on disk, the result is Vault2.
        if (!string.IsNullOrEmpty(path))
        {
          if (File.Exists(Path.Combine(path, string.Format("{0}.mdf", dbName))))
            nameUsed = true;
          if (File.Exists(Path.Combine(path, string.Format("{0}_log.ldf", dbName))))
            nameUsed = true;
        }

        // The counter is raised after each attempt, so the name checked on the next loop is always
        // one higher.
        num++;
      } while (nameUsed);

      return dbName;
    }

    internal static void GrantDatabaseRights(string connectionString, string database, string userName,
      SqlServerAccessType accessType)
    {
      try
      {
        // The access type flags are turned into fixed database role names, and the user is added
        // to each of them.
        AddDatabaseRoleMember(connectionString, database, userName, GetDatabaseRolesFromAccessType(accessType));
      }
      catch (Exception ex)
      {
        // Any failure is wrapped with the user name in the message, keeping the original as inner
        // exception.
        throw new Data.Exceptions.DataException(
          string.Format(CultureInfo.CurrentCulture, ErrorMessages.FailedToAddSqlServerRoleMembership, userName),
          ex);
      }
    }

    internal static void RevokeDatabaseRights(string connectionString, string database, string userName,
      SqlServerAccessType accessType)
    {
      try
      {
        // Mirror of GrantDatabaseRights using sp_droprolemember for the same role list.
        DropDatabaseRoleMember(connectionString, database, userName, GetDatabaseRolesFromAccessType(accessType));
      }
      catch (Exception ex)
      {
        throw new Data.Exceptions.DataException(
          string.Format(CultureInfo.CurrentCulture, ErrorMessages.FailedToDropSqlServerRoleMembership, userName),
          ex);
      }
    }

    internal static string GetDatabaseCollation(string connectionString)
    {
      // The collation read is that of the database in the connection's catalog, or of the login's
      // default database if the string names none.
      if (connectionString == null)
        throw new ArgumentNullException("connectionString");


      var connection = new SqlConnection(connectionString);
      connection.Open();
      try
      {
        var command = connection.CreateCommand();
        // DATABASEPROPERTYEX returns a sql_variant; "as string" gives null if the value is not a
        // string.
        command.CommandText = @"SELECT DATABASEPROPERTYEX(DB_NAME(), 'COLLATION')";
        var res = command.ExecuteScalar();
        return res as string;
      }
      catch (Exception ex)
      {
        // Both open errors before try and query errors differ: only errors inside the try become a
        // DataException.
        throw new Data.Exceptions.DataException(ErrorMessages.FailedToCheckDatabaseCollation, ex);
      }
      finally
      {
        connection.Close();
        SqlConnection.ClearPool(connection);
      }
    }

    internal static IList<SqlServerInstance> GetLocalInstancesFromRegistry()
    {
      var list = new List<SqlServerInstance>();
      // Reads both the 32-bit and the 64-bit registry views and concatenates the results without
      // removing duplicates.
      foreach (var architecture in new[] { ProcessorArchitecture.X86, ProcessorArchitecture.Amd64 })
      {
        list.AddRange(GetLocalInstancesFromRegistry(architecture));
      }
      return list;
    }

    internal static IEnumerable<string> GetLocalInstanceNames()
    {
      // Keys are the instance names from both WMI provider architectures; a null instance name
      // appears as an empty string.
      var instances = GetServerInstances();
      return instances.Keys;
    }

    internal static void WaitForConnection(string connectionString)
    {
      Exception exception;
      Stopwatch stopwatch = new Stopwatch();
      stopwatch.Start();
      // Retries once per second until the connection opens or about 60 seconds have passed,
      // measured from the start.
      while (!TestConnection(connectionString, out exception)
        && (stopwatch.ElapsedMilliseconds <= MaxServiceStartStopDuration))
        Thread.Sleep(1000);
      stopwatch.Stop();
      // After a timeout the last failure is rethrown; after a success TestConnection has cleared
      // it, so nothing is thrown.
      if (exception != null)
        throw exception;
    }

    internal static bool EnableMixedAuthentication(SqlServerInstance instance, bool enable)
    {
      if (instance == null)
        throw new ArgumentNullException("instance");

      object serverConnection = null;
      try
      {
        // Connects through the management objects using the instance's ToString form as the server
        // name.
        var managedServer = SqlServerReflectionHelper.CreateServerFromInstanceName(instance.ToString());
        serverConnection = SqlServerReflectionHelper.GetServerConnectionContext(managedServer);
        // A non-pooled connection means the disconnect in finally really closes the session.
        SqlServerReflectionHelper.SetConnectionNonPooledConnection(serverConnection, true);
        var settings = SqlServerReflectionHelper.GetServerSettings(managedServer);
        var serverLoginMode = SqlServerReflectionHelper.GetSettingsLoginMode(settings);
        // Only mixed mode counts as enabled; any other login mode counts as integrated.
        bool isMixedAuthentication = serverLoginMode.Equals(SqlServerReflectionHelper.ServerLoginModeMixed);
        if (enable != isMixedAuthentication)
        {
          // The mode is changed only when it differs from the requested one; the result tells the
          // caller whether anything was written.
          var newServerLoginMode = enable ? SqlServerReflectionHelper.ServerLoginModeMixed : SqlServerReflectionHelper.ServerLoginModeIntegrated;

          SqlServerReflectionHelper.SetSettingsLoginMode(settings, newServerLoginMode);
          // The new login mode is stored, but this method does not restart the service;
          // RestartSqlService can do that separately.
          SqlServerReflectionHelper.AlterServer(managedServer);
          return true;
        }
        return false;
      }
      catch (Exception e)
      {
        throw new Data.Exceptions.DataException(ErrorMessages.FailedToSetSqlServerAuthenticationMode, e);
      }
      finally
      {
        // The disconnect runs on success, on no change and on failure, but only if the connection
        // object was obtained.
        if (serverConnection != null)
          SqlServerReflectionHelper.DisconnectServer(serverConnection);
      }
    }

    internal static void RestartSqlService(string instance)
    {
      if (instance == null)
        throw new ArgumentNullException("instance");
      // The engine service name is derived from the instance name; if no service is found the call
      // does nothing.
      string serviceName = GetServiceNameFromInstanceName(instance);

      object managedComputer = SqlServerReflectionHelper.CreateManagedComputer();
      object service = GetServiceByName(managedComputer, SqlServerReflectionHelper.ManagedServiceTypeSqlServer, serviceName);
      if (service != null)
        Restart(service);
    }

    internal static void EnableNetworkAccessToServer(string connectionString)
    {
      bool update = false;

      // The server object is built from the connection string without opening it here; the
      // management layer connects when properties are read.
      object managedServer = GetServer(connectionString);
      object managedComputer = SqlServerReflectionHelper.CreateManagedComputer();
      // Browser first: it throws if no browser service exists, so the configuration changes below
      // are not made in that case.
      EnableAndStartBrowserService(managedComputer);

      // Enable remote access if necessary.
      try
      {
        object configuration = SqlServerReflectionHelper.GetServerConfiguration(managedServer);
        object remoteAccess = SqlServerReflectionHelper.GetConfigurationRemoteAccess(configuration);
        // Remote access is switched from 0 to 1 only when it is off; AlterServer is called only if
        // something changed.
        if (SqlServerReflectionHelper.GetConfigPropertyConfigValue(remoteAccess) == 0)
        {
          SqlServerReflectionHelper.SetConfigPropertyConfigValue(remoteAccess, 1);
          update = true;
        }

        if (update)
          SqlServerReflectionHelper.AlterServer(managedServer);
      }
      catch (Exception e)
      {
        throw new Data.Exceptions.DataException(Resources.ErrorModifySqlServerConfigurationFailed, e);
      }

      // Enable TCP/IP protocol and restart the server if necessary
      string instanceName = SqlServerReflectionHelper.GetServerInstanceName(managedServer);
      // An empty instance name from the server object stands for the default instance.
      if (string.IsNullOrEmpty(instanceName))
        instanceName = "MSSQLSERVER";

      // Enabling TCP/IP may restart the engine service, so it is the last step.
      EnableTcpIpProtocol(instanceName);
    }


    #region service management

    /// <summary>
    /// Get the databases, exclude system database, return a collection containing all databases with IDataVaultInfo.
    /// </summary>
    internal static IEnumerable<Tuple<SqlServerDatabase, IDataVaultInfo>> GetDatabaseConnectInfos(
      IDataSourceHost host, string sqlServerConnectionString)
    {
      // System databases are skipped by name, and databases whose info cannot be read (null from
      // GetDatabaseConnectInfo) are dropped without an error.
      return from db in GetDatabases(sqlServerConnectionString)
             where !IsSystemDatabaseName(db.Name)
             select GetDatabaseConnectInfo(host, sqlServerConnectionString, db) into dbi
             where dbi != null
             select dbi;
    }

    internal static Exception TryGetConnectableLocalInstance(out SqlServerInstance instance)
    {
      // The guessed instance object itself is reused and may be changed below, so the caller's out
      // value reflects the instance that finally worked.
      instance = SqlServerEnumerator.GuessedLocalInstance;

      var connectionString = BuildWindowsAdminConnectionString(instance, null);

      var exception = CheckConnection(connectionString);

      // A failing default instance gets one retry as the SQLEXPRESS named instance on the same
      // server.
      if (exception != null && instance.IsDefaultInstance)
      {
        instance.Instance = "SQLEXPRESS";
        connectionString = BuildWindowsAdminConnectionString(instance, null);
        exception = CheckConnection(connectionString);
      }

      // On failure the out value is null and the last connection error is returned; on success the
      // error is null.
      if (exception != null)
      {
        instance = null;
      }

      return exception;
    }

    private static bool IsSystemDatabaseName(string databaseName)
    {
      // The name is lowered before lookup, so for example "Master" matches if the set holds
      // "master".
      return SqlServerDatabase.SystemDatabases.Contains(databaseName.ToLowerInvariant());
    }

    private static Tuple<SqlServerDatabase, IDataVaultInfo> GetDatabaseConnectInfo(IDataSourceHost host,
      string sqlServerConnectionString, SqlServerDatabase dataBase)
    {
      try
      {
        // Each database is probed with no file servers and an empty string in the parameter list,
        // using the server connection string with only the catalog changed.
        var fileServers = Enumerable.Empty<FileServerConfiguration>();
        SqlConnectionStringBuilder sqlServerConnectionStringBuilder = new SqlConnectionStringBuilder(sqlServerConnectionString);
        sqlServerConnectionStringBuilder.InitialCatalog = dataBase.Name;
        DataVaultConnectionParameters connectionParameters = DataSourceMaintenance.CreateConnectionParameters(
          sqlServerConnectionStringBuilder.ConnectionString, false, fileServers, DataVaultKind.SqlServer, string.Empty, null, null);

        // Any exception from building parameters or from the host is logged as a warning and turns
        // into null, so one unreadable database does not stop the enumeration.
        IDataVaultInfo dataSourceInfo = host.GetDataSourceInfo(connectionParameters);

        return new Tuple<SqlServerDatabase, IDataVaultInfo>(dataBase, dataSourceInfo);
      }
      catch (Exception e)
      {
        s_Log.Warn(e);
        return null;
      }
    }

    private static string GetDatabaseUserFromLogin(string connectionString, string database, string login)
    {
      if (connectionString == null)
        throw new ArgumentNullException("connectionString");
      if (database == null)
        throw new ArgumentNullException("database");
      if (login == null)
        throw new ArgumentNullException("login");

      var connection = new SqlConnection(connectionString);
      connection.Open();
      try
      {
        // The query must run in the target database because sys.database_principals is per
        // database.
        connection.ChangeDatabase(database);
        var command = connection.CreateCommand();
        // Joins the server login to the database principal with the same SID, giving the name of
        // the database user mapped to that login.
        command.CommandText = @"SELECT DB.name "
          + @"FROM sys.server_principals SRV "
          + @"JOIN sys.database_principals DB "
          + @"ON SRV.sid=DB.sid "
          + @"WHERE SRV.name = @LOGIN";
        var param = command.CreateParameter();
        param.Value = login;
        param.ParameterName = "LOGIN";
        command.Parameters.Add(param);
        // ExecuteScalar gives null when the login has no user in this database, and the method
        // then returns null.
        var res = command.ExecuteScalar();
        return res as string;
      }
      catch (Exception e)
      {
        throw new Data.Exceptions.DataException(
          string.Format(CultureInfo.CurrentCulture, ErrorMessages.FailedToGetMappedSqlServerDatabaseUser, login),
          e);
      }
      finally
      {
        connection.Close();
        SqlConnection.ClearPool(connection);
      }
    }

    private static bool DatabaseUserExists(string connectionString, string database, string user)
    {
      if (connectionString == null)
        throw new ArgumentNullException("connectionString");
      if (database == null)
        throw new ArgumentNullException("database");
      if (user == null)
        throw new ArgumentNullException("user");

      var connection = new SqlConnection(connectionString);
      connection.Open();
      try
      {
        connection.ChangeDatabase(database);
        var command = connection.CreateCommand();
        // Counts principals by name only; it does not check which login the user is mapped to.
        command.CommandText = @"SELECT COUNT(1) "
          + @"FROM sys.database_principals DB "
          + @"WHERE DB.name = @USER";
        var param = command.CreateParameter();
        param.Value = user;
        param.ParameterName = "USER";
        command.Parameters.Add(param);
        var res = command.ExecuteScalar();
        // COUNT returns an int, so the direct cast holds; any principal of that name, user or
        // role, makes the result true.
        int count = (int)res;
        return count > 0;
      }
      catch (Exception e)
      {
        throw new Data.Exceptions.DataException(
          string.Format(CultureInfo.CurrentCulture, ErrorMessages.FailedToGetMappedSqlServerDatabaseUser, user),
          e);
      }
      finally
      {
        connection.Close();
        SqlConnection.ClearPool(connection);
      }
    }

    private static void MapDatabaseUserToLogin(string connectionString, string database, string user, string login)
    {
      if (connectionString == null)
        throw new ArgumentNullException("connectionString");
      if (database == null)
        throw new ArgumentNullException("database");
      if (user == null)
        throw new ArgumentNullException("user");
      if (login == null)
        throw new ArgumentNullException("login");

      var connection = new SqlConnection(connectionString);
      connection.Open();
      try
      {
        try
        {
          // ALTER USER acts in the current database, so the connection switches to the target
          // database first.
          connection.ChangeDatabase(database);

          var command = connection.CreateCommand();
          // Prepare SQL string to avoid sql injection.
          command.CommandText = @"DECLARE @LOGIN NVARCHAR(128);"
            + @"SELECT @LOGIN = QUOTENAME(@PLOGIN, N'[');"
            + @"DECLARE @USER NVARCHAR(128);"
            + @"SELECT @USER = QUOTENAME(@PUSER, N'[');"
            + @"DECLARE @COMMAND NVARCHAR(1024);"
            + @"SELECT @COMMAND = N'ALTER USER ' + @USER + N' WITH LOGIN = ' + @LOGIN;"
            + "EXEC(@COMMAND)";
          // Create a parameter to avoid sql injection.
          var userParam = command.CreateParameter();
          userParam.ParameterName = "PUSER";
          userParam.Value = user;
          command.Parameters.Add(userParam);
          var loginParam = command.CreateParameter();
          loginParam.ParameterName = "PLOGIN";
          loginParam.Value = login;
          command.Parameters.Add(loginParam);
          command.ExecuteNonQuery();
        }
        catch (Exception e)
        {
          // The message reuses the create-user text with the login name.
          throw new Data.Exceptions.DataException(
            string.Format(CultureInfo.CurrentCulture, ErrorMessages.FailedToCreateSqlServerDatabaseUser, login), e);
        }
      }
      finally
      {
        connection.Close();
        SqlConnection.ClearPool(connection);
      }
    }

    private static void CreateDatabaseUser(string connectionString, string database, string login)
    {
      if (connectionString == null)
        throw new ArgumentNullException("connectionString");
      if (database == null)
        throw new ArgumentNullException("database");
      if (login == null)
        throw new ArgumentNullException("login");

      var connection = new SqlConnection(connectionString);
      connection.Open();
      try
      {
        try
        {
          // The user is created in the target database, so the connection switches there first.
          connection.ChangeDatabase(database);
          var command = connection.CreateCommand();
          // Prepare SQL string to avoid sql injection.
          command.CommandText = @"DECLARE @LOGIN NVARCHAR(128);"
            + @"SELECT @LOGIN = QUOTENAME(@PLOGIN, N'[');"
            + @"DECLARE @COMMAND NVARCHAR(1024);"
            + @"SELECT @COMMAND = N'CREATE USER ' + @LOGIN + N' FOR LOGIN ' + @LOGIN;"
            + @"EXEC(@COMMAND)";
          // Create a parameter to avoid sql injection.
          var loginParam = command.CreateParameter();
          loginParam.ParameterName = "PLOGIN";
          loginParam.Value = login;
          command.Parameters.Add(loginParam);
          command.ExecuteNonQuery();
        }
        catch (Exception e)
        {
          throw new Data.Exceptions.DataException(
            string.Format(CultureInfo.CurrentCulture, ErrorMessages.FailedToCreateSqlServerDatabaseUser, login), e);
        }
      }
      finally
      {
        connection.Close();
        SqlConnection.ClearPool(connection);
      }
    }

    private static string CreateLoginNameForDatabase(string databaseName)
    {
      // Every database gets its own login formed by this fixed prefix plus the database name;
      // IsStandardDataVaultConnectionStringImpl checks connection strings against the same rule.
      return "TorrerixLogin$" + databaseName;
    }

    private static bool LoginExists(string connectionString, string login)
    {
      if (connectionString == null)
        throw new ArgumentNullException("connectionString");
      if (login == null)
        throw new ArgumentNullException("login");

      var connection = new SqlConnection(connectionString);
      connection.Open();
      try
      {
        var command = connection.CreateCommand();
        // Counts server principals with that name, which covers SQL logins, Windows logins and
        // server roles alike.
        command.CommandText =
          @"SELECT COUNT(1) "
          + @"FROM sys.server_principals SRV "
          + @"WHERE SRV.name = @LOGIN";
        var param = command.CreateParameter();
        param.Value = login;
        param.ParameterName = "LOGIN";
        command.Parameters.Add(param);
        var res = command.ExecuteScalar();
        // COUNT returns an int, so the direct cast holds; a name match of any principal type
        // yields true.
        bool result = (int)res > 0;
        return result;
      }
      catch (Exception e)
      {
        string format = ErrorMessages.FailedToCheckSqlServerLogin;
        throw new Data.Exceptions.DataException(
          string.Format(CultureInfo.CurrentCulture, format, login),
          e);
      }
      finally
      {
        connection.Close();
        SqlConnection.ClearPool(connection);
      }
    }

    private static bool IsLoginServerRoleMember(string connectionString, string role, string login = null)
    {
      if (connectionString == null)
        throw new ArgumentNullException("connectionString");
      if (role == null)
        throw new ArgumentNullException("role");

      // Without a login the query checks the connection's own login; with one it checks that
      // login.
      string sql = "SELECT IS_SRVROLEMEMBER(@ROLE";
      if (login != null)
        sql += ", @LOGIN";
      sql += ")";
      var connection = new SqlConnection(connectionString);
      connection.Open();
      try
      {
        var command = connection.CreateCommand();
        command.CommandText = sql;
        var roleParam = command.CreateParameter();
        roleParam.Value = role;
        roleParam.ParameterName = "ROLE";
        command.Parameters.Add(roleParam);
        if (login != null)
        {
          var loginParam = command.CreateParameter();
          loginParam.Value = login;
          loginParam.ParameterName = "LOGIN";
          command.Parameters.Add(loginParam);
        }
        var res = command.ExecuteScalar();
        // IS_SRVROLEMEMBER yields 1 for a member and 0 otherwise; a result that cannot be cast to
        // int ends in the catch and becomes a DataException.
        bool result = (int)res > 0;
        return result;
      }
      catch (Exception e)
      {
        string format = ErrorMessages.FailedToCheckSqlServerLogin;
        throw new Data.Exceptions.DataException(
          string.Format(CultureInfo.CurrentCulture, format, login),
          e);
      }
      finally
      {
        connection.Close();
        SqlConnection.ClearPool(connection);
      }
    }

    private static void CreateSqlServerLogin(string connectionString, string login, string password, bool checkPasswordPolicy)
    {
      if (connectionString == null)
        throw new ArgumentNullException("connectionString");
      if (login == null)
        throw new ArgumentNullException("login");
      if (password == null)
        throw new ArgumentNullException("password");

      var connection = new SqlConnection(connectionString);
      connection.Open();
      try
      {
        try
        {
          // The command text embeds the escaped password and the policy flag; only the login name
          // travels as a parameter.
          var command = CreateNewLoginSqlCommand(connection, login, password, checkPasswordPolicy);
          command.ExecuteNonQuery();
        }
        catch (Exception e)
        {
          throw new Data.Exceptions.DataException(
            string.Format(CultureInfo.CurrentCulture, ErrorMessages.FailedToCreateSqlServerLogin, login), e);
        }
      }
      finally
      {
        connection.Close();
        SqlConnection.ClearPool(connection);
      }
    }

    private static SqlCommand CreateNewLoginSqlCommand(SqlConnection connection, string login,
      string password, bool checkPasswordPolicy)
    {
      // Builds CREATE LOGIN inside dynamic SQL so the login name can be bracketed with QUOTENAME
      // on the server.
      var command = connection.CreateCommand();
      // Prepare SQL string to avoid sql injection.
      command.CommandText = string.Format(CultureInfo.InvariantCulture,
        @"DECLARE @LOGIN NVARCHAR(128);"
        + @"SELECT @LOGIN = QUOTENAME(@PLOGIN, N'[');"
        + @"DECLARE @COMMAND NVARCHAR(1024);"
        + @"SELECT @COMMAND = N'CREATE LOGIN ' + @LOGIN + N' WITH PASSWORD = ''{0}'', CHECK_POLICY = {1}';"
        + @"EXEC(@COMMAND)",
        password.Replace("'", "''''"), checkPasswordPolicy ? "ON" : "OFF");
      // Create a parameter to avoid sql injection.
      var param = command.CreateParameter();
      param.ParameterName = "PLOGIN";
      param.Value = login;
      command.Parameters.Add(param);
      return command;
    }

    private static void DropLogin(string connectionString, string login)
    {
      if (connectionString == null)
        throw new ArgumentNullException("connectionString");
      if (login == null)
        throw new ArgumentNullException("login");

      var connection = new SqlConnection(connectionString);
      connection.Open();
      try
      {
        try
        {
          var command = connection.CreateCommand();
          // Prepare SQL string to avoid sql injection.
          command.CommandText = string.Format(CultureInfo.InvariantCulture,
            @"DECLARE @LOGIN NVARCHAR(128);"
            + @"SELECT @LOGIN = QUOTENAME(@PLOGIN, N'[');"
            + @"DECLARE @COMMAND NVARCHAR(1024);"
            + @"SELECT @COMMAND = N'DROP LOGIN ' + @LOGIN;"
            + @"EXEC(@COMMAND)");
          // Create a parameter to avoid sql injection.
          var param = command.CreateParameter();
          // Dropping a login that still owns a database user leaves that user orphaned;
          // ConfigureLoginForDatabase re-points the user before it drops its temporary login.
          param.ParameterName = "PLOGIN";
          param.Value = login;
          command.Parameters.Add(param);
          command.ExecuteNonQuery();
        }
        catch (Exception e)
        {
          throw new Data.Exceptions.DataException(
            string.Format(CultureInfo.CurrentCulture, ErrorMessages.FailedToDropSqlServerLogin, login), e);
        }
      }
      finally
      {
        connection.Close();
        SqlConnection.ClearPool(connection);
      }
    }

    private static void ChangeLoginPassword(string connectionString, string login, string password,
      bool checkPasswordPolicy)
    {
      if (connectionString == null)
        throw new ArgumentNullException("connectionString");
      if (login == null)
        throw new ArgumentNullException("login");
      if (password == null)
        throw new ArgumentNullException("password");

      var connection = new SqlConnection(connectionString);
      connection.Open();
      try
      {
        try
        {
          var command = connection.CreateCommand();
          // Prepare SQL string to avoid sql injection.
          command.CommandText = string.Format(CultureInfo.InvariantCulture,
            @"DECLARE @LOGIN NVARCHAR(128);"
            + @"SELECT @LOGIN = QUOTENAME(@PLOGIN, N'[');"
            + @"DECLARE @COMMAND NVARCHAR(1024);"
            + @"SELECT @COMMAND = N'ALTER LOGIN ' + @LOGIN + N' WITH PASSWORD = ''{0}'', CHECK_POLICY = {1}';"
            + @"EXEC(@COMMAND)", password.Replace("'", "''''"), checkPasswordPolicy ? "ON" : "OFF");
          // Create a parameter to avoid sql injection.
          var param = command.CreateParameter();
          param.ParameterName = "PLOGIN";
          param.Value = login;
          command.Parameters.Add(param);
          command.ExecuteNonQuery();
        }
        catch (Exception e)
        {
          throw new Data.Exceptions.DataException(
            string.Format(CultureInfo.CurrentCulture, ErrorMessages.FailedToSetSqlServerPassword, login), e);
        }
      }
      finally
      {
        connection.Close();
        SqlConnection.ClearPool(connection);
      }
    }

    /// <summary>
    /// True only for a SQL-authenticated connection to one of the given machines whose user is
    /// TorrerixLogin$&lt;catalog&gt;. For example, Data Source HOST\SQLEXPRESS, catalog Vault1 and
    /// user TorrerixLogin$Vault1 qualify when HOST is in machineNames.
    /// </summary>
    private static bool IsStandardDataVaultConnectionStringImpl(string connectionString, string[] machineNames)
    {
      if (connectionString == null)
        throw new ArgumentNullException("connectionString");
      if (machineNames == null)
        throw new ArgumentNullException("machineNames");

      var builder = new SqlConnectionStringBuilder(connectionString);

      var dataSource = builder.DataSource;
      // A Data Source without a backslash gives a single element, so the whole value is treated as
      // the server name.
      var dataSourceArray = dataSource.Split(new[] { '\\' });
      if (dataSourceArray.Length > 0)
      {
        string server = dataSourceArray[0];
        // An empty or null entry in machineNames matches any non-empty server name.
        if ((!string.IsNullOrEmpty(server)) && machineNames.Any(name => (string.IsNullOrEmpty(name) || string.Equals(name, server, StringComparison.OrdinalIgnoreCase))))
        {
          if (!builder.IntegratedSecurity)
          {
            string database = builder.InitialCatalog;
            string user = builder.UserID;
            if (!string.IsNullOrEmpty(database))
            {
              string loginName = CreateLoginNameForDatabase(database);
              if (string.Equals(user, loginName, StringComparison.OrdinalIgnoreCase))
                return true;
            }
          }
        }
      }
      return false;
    }

    private static IList<SqlServerInstance> GetLocalInstancesFromRegistry(ProcessorArchitecture architecture)
    {
      // The host name becomes the Server part of every instance found, so results always describe
      // this machine.
      string machineName = Dns.GetHostName();
      IList<SqlServerInstance> list = new List<SqlServerInstance>();
      RegistryView registryView;
      // X86 and Amd64 select the 32-bit and 64-bit registry views; any other architecture uses the
      // process's default view.
      switch (architecture)
      {
        case ProcessorArchitecture.X86:
          registryView = RegistryView.Registry32;
          break;
        case ProcessorArchitecture.Amd64:
          registryView = RegistryView.Registry64;
          break;
        default:
          registryView = RegistryView.Default;
          break;
      }
      var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView);
      var sqlKey = localMachine.OpenSubKey(@"Software\Microsoft\Microsoft SQL Server");
      if (sqlKey != null)
      {
        // Each value name under Instance Names\SQL is an instance name, and its data is the
        // instance ID used to find the instance's own key.
        var instanceNamesKey = sqlKey.OpenSubKey(@"Instance Names\SQL");
        if (instanceNamesKey != null)
        {
          foreach (var sqlInstanceName in instanceNamesKey.GetValueNames())
          {
            var instance = new SqlServerInstance() { Server = machineName, Instance = sqlInstanceName };
            var instanceId = instanceNamesKey.GetValue(sqlInstanceName) as string;
            // Missing instance IDs, keys or version values leave Version unset but still add the
            // instance to the list.
            if (!string.IsNullOrEmpty(instanceId))
            {
              // For SQL Server instance look for the current version information
              var instanceKey = sqlKey.OpenSubKey(instanceId);
              if (instanceKey != null)
              {
                var versionKey = instanceKey.OpenSubKey(@"MSSQLServer\CurrentVersion");
                if (versionKey != null)
                {
                  // CurrentVersion is a dotted string parsed into a Version; a non-empty string
                  // that does not parse throws out of this method.
                  var versionString = versionKey.GetValue("CurrentVersion") as string;
                  if (!string.IsNullOrEmpty(versionString))
                    instance.Version = new Version(versionString);
                }
              }
            }
            list.Add(instance);
          }
        }
      }
      return list;
    }

    private static void AddDropDatabaseRoleMember(string connectionString, string database, string userName,
      IEnumerable<string> roles, bool add)
    {
      if (connectionString == null)
        throw new ArgumentNullException("connectionString");
      if (database == null)
        throw new ArgumentNullException("database");
      if (userName == null)
        throw new ArgumentNullException("userName");
      if (roles == null)
        throw new ArgumentNullException("roles");

      // One helper serves grant and revoke; the flag picks the stored procedure.
      string procedureName = add ? @"sp_addrolemember" : @"sp_droprolemember";
      using (var connection = new SqlConnection(connectionString))
      {
        connection.Open();
        try
        {
          // Role membership is per database, so the session switches to the target database first.
          connection.ChangeDatabase(database);
          // Each role is a separate procedure call on the same connection; if one fails, the roles
          // processed earlier keep their change and later ones are skipped.
          foreach (var role in roles)
          {
            var command = connection.CreateCommand();
            command.CommandText = procedureName;
            command.CommandType = CommandType.StoredProcedure;
            var roleParam = command.CreateParameter();
            roleParam.Value = role;
            roleParam.ParameterName = "@rolename";
            command.Parameters.Add(roleParam);
            var userParam = command.CreateParameter();
            userParam.Value = userName;
            userParam.ParameterName = "@membername";
            command.Parameters.Add(userParam);
            command.ExecuteNonQuery();
          }
        }
        finally
        {
          connection.Close();
          SqlConnection.ClearPool(connection);
        }
      }
    }

    private static void AddDatabaseRoleMember(string connectionString, string database, string userName,
      IEnumerable<string> roles)
    {
      AddDropDatabaseRoleMember(connectionString, database, userName, roles, true);
    }

    private static void DropDatabaseRoleMember(string connectionString, string database, string userName,
      IEnumerable<string> roles)
    {
      AddDropDatabaseRoleMember(connectionString, database, userName, roles, false);
    }

    private static void AddDropServerRoleMember(string connectionString, string login, string role, bool add)
    {
      if (connectionString == null)
        throw new ArgumentNullException("connectionString");
      if (login == null)
        throw new ArgumentNullException("login");
      if (role == null)
        throw new ArgumentNullException("role");

      // Server-level counterpart of the database role helper, calling sp_addsrvrolemember or
      // sp_dropsrvrolemember once with the login and role.
      string procedureName = add ? @"sp_addsrvrolemember" : @"sp_dropsrvrolemember";
      using (var connection = new SqlConnection(connectionString))
      {
        connection.Open();
        try
        {
          var command = connection.CreateCommand();
          command.CommandText = procedureName;
          command.CommandType = CommandType.StoredProcedure;
          var loginParam = command.CreateParameter();
          loginParam.Value = login;
          loginParam.ParameterName = "@loginame";
          command.Parameters.Add(loginParam);
          var roleParam = command.CreateParameter();
          roleParam.Value = role;
          roleParam.ParameterName = "@rolename";
          command.Parameters.Add(roleParam);
          command.ExecuteNonQuery();
        }
        finally
        {
          connection.Close();
          SqlConnection.ClearPool(connection);
        }
      }
    }

    private static void AddServerRoleMember(string connectionString, string login, string role)
    {
      AddDropServerRoleMember(connectionString, login, role, true);
    }

    private static bool IsAdministrator()
    {
      // Checks the Windows identity of the current process, not the SQL Server login.
      var identity = WindowsIdentity.GetCurrent();
      if (identity != null)
      {
        var principal = new WindowsPrincipal(identity);
        // Membership is tested through the built-in Administrators group; under User Account
        // Control a non-elevated token can fail this check.
        return principal.IsInRole(WindowsBuiltInRole.Administrator);
      }
      return false;
    }

    private static IEnumerable<string> GetDatabaseRolesFromAccessType(SqlServerAccessType accessType)
    {
      // Each flag bit adds its own role, so combined flags add several roles in the fixed order
      // reader, writer, ddladmin, owner; no bits give an empty list.
      var roles = new List<string>();
      if ((accessType & SqlServerAccessType.Read) != 0)
        roles.Add("db_datareader");
      if ((accessType & SqlServerAccessType.Write) != 0)
        roles.Add("db_datawriter");
      if ((accessType & SqlServerAccessType.AlterSchema) != 0)
        roles.Add("db_ddladmin");
      if ((accessType & SqlServerAccessType.Owner) != 0)
        roles.Add("db_owner");
      return roles;
    }

    #endregion

    #region WMI and SMO related methods and service management

    private static SqlServiceInfo GetServiceInfoFromService(object service)
    {
      // Gets service type and name
      object serviceType = SqlServerReflectionHelper.GetServiceType(service);
      // Reads all values through the reflection helper and maps them to ServiceProcess and local
      // enum types so callers need no reference to the management assembly.
      string serviceName = SqlServerReflectionHelper.GetServiceName(service);

      string serviceDisplayName = SqlServerReflectionHelper.GetServiceDisplayName(service);

      object startMode = SqlServerReflectionHelper.GetServiceStartMode(service);

      object serviceState = SqlServerReflectionHelper.GetServiceServiceState(service);

      var serviceInfo = new SqlServiceInfo()
      {
        Type = GetSqlServiceTypeFromManagedServiceType(serviceType),
        Name = serviceName,
        DisplayName = serviceDisplayName,
        ServiceState = GetServiceControllerStatusFromSqlServiceState(serviceState),
        StartMode = GetServiceStartModeFromSqlServiceStartMode(startMode)
      };

      return serviceInfo;
    }

    private static ServiceStartMode GetServiceStartModeFromSqlServiceStartMode(object sqlServiceStartMode)
    {
      if (sqlServiceStartMode == null)
        throw new ArgumentNullException("sqlServiceStartMode");
      if (!SqlServerReflectionHelper.ServiceStartModeType.IsInstanceOfType(sqlServiceStartMode))
        throw new ArgumentException();

      // Manual, Auto and Disabled map directly; any other start mode is reported as Disabled.
      if (sqlServiceStartMode.Equals(SqlServerReflectionHelper.ServiceStartModeManual))
        return ServiceStartMode.Manual;
      if (sqlServiceStartMode.Equals(SqlServerReflectionHelper.ServiceStartModeAuto))
        return ServiceStartMode.Automatic;
      if (sqlServiceStartMode.Equals(SqlServerReflectionHelper.ServiceStartModeDisabled))
        return ServiceStartMode.Disabled;

      return ServiceStartMode.Disabled;
    }

    private static ServiceControllerStatus GetServiceControllerStatusFromSqlServiceState(object sqlServiceState)
    {
      if (sqlServiceState == null)
        throw new ArgumentNullException("sqlServiceState");
      if (!SqlServerReflectionHelper.ServiceStateType.IsInstanceOfType(sqlServiceState))
        throw new ArgumentException();

      // Each known service state maps to the matching ServiceControllerStatus; any other value,
      // such as an unknown state, is reported as Stopped.
      if (sqlServiceState.Equals(SqlServerReflectionHelper.ServiceStateContinuePending))
        return ServiceControllerStatus.ContinuePending;
      if (sqlServiceState.Equals(SqlServerReflectionHelper.ServiceStatePaused))
        return ServiceControllerStatus.Paused;
      if (sqlServiceState.Equals(SqlServerReflectionHelper.ServiceStatePausePending))
        return ServiceControllerStatus.PausePending;
      if (sqlServiceState.Equals(SqlServerReflectionHelper.ServiceStateRunning))
        return ServiceControllerStatus.Running;
      if (sqlServiceState.Equals(SqlServerReflectionHelper.ServiceStateStartPending))
        return ServiceControllerStatus.StartPending;
      if (sqlServiceState.Equals(SqlServerReflectionHelper.ServiceStateStopped))
        return ServiceControllerStatus.Stopped;
      if (sqlServiceState.Equals(SqlServerReflectionHelper.ServiceStateStopPending))
        return ServiceControllerStatus.StopPending;

      return ServiceControllerStatus.Stopped;
    }

    private static SqlServiceType GetSqlServiceTypeFromManagedServiceType(object managedServiceType)
    {
      if (managedServiceType == null)
        throw new ArgumentNullException("managedServiceType");
      if (!SqlServerReflectionHelper.ManagedServiceTypeType.IsInstanceOfType(managedServiceType))
        throw new ArgumentException();

      // Only the engine and browser types are recognised; others map to SqlServiceType.Unknown.
      if (managedServiceType.Equals(SqlServerReflectionHelper.ManagedServiceTypeSqlServer))
        return SqlServiceType.SqlServer;
      if (managedServiceType.Equals(SqlServerReflectionHelper.ManagedServiceTypeSqlBrowser))
        return SqlServiceType.SqlBrowser;

      return SqlServiceType.Unknown;
    }

    private static object GetManagedServiceTypeFromSqlServiceType(
      SqlServiceType sqlServiceType)
    {
      switch (sqlServiceType)
      {
        // Reverse of the mapping above; Unknown and any other value give null, which callers treat
        // as invalid.
        case SqlServiceType.SqlServer:
          return SqlServerReflectionHelper.ManagedServiceTypeSqlServer;

        case SqlServiceType.SqlBrowser:
          return SqlServerReflectionHelper.ManagedServiceTypeSqlBrowser;

        default:
          return null;
      }
    }

    private static object GetServer(string connectionString)
    {
      if (string.IsNullOrEmpty(connectionString))
        throw new StringArgumentNullOrEmptyException("connectionString");

      // The SqlConnection is not opened here; it only seeds the management server connection.
      var sqlConnection = new SqlConnection(connectionString);
      object managedServerConnection = SqlServerReflectionHelper.CreateServerConnectionFromSqlConnection(sqlConnection);
      object managedServer = SqlServerReflectionHelper.CreateServerFromServerConnection(managedServerConnection);
      return managedServer;
    }

    private static object GetServiceByName(object managedComputer,
      object serviceType, string name)
    {
      // counter counts services of the requested type and lastInstance remembers the last one, so
      // a single service of that type can be returned when no name matches.
      int index = 0;
      int counter = 0;
      object lastInstance = null;
      object service = null;

      if (managedComputer == null)
        throw new ArgumentNullException("managedComputer");
      if (!SqlServerReflectionHelper.ManagedComputerType.IsInstanceOfType(managedComputer))
        throw new ArgumentException();
      if (serviceType == null)
        throw new ArgumentNullException("serviceType");
      if (!SqlServerReflectionHelper.ManagedServiceTypeType.IsInstanceOfType(serviceType))
        throw new ArgumentException();
      if (string.IsNullOrEmpty(name))
        throw new StringArgumentNullOrEmptyException("name");

      object services = SqlServerReflectionHelper.GetManagedComputerServices(managedComputer);
      // The loop stops at the first case-insensitive name match; the collection count is read
      // through reflection on each pass.
      for (index = 0;
        ((service == null)
         && (index < SqlServerReflectionHelper.GetServiceCollectionCount(services)));
        index++)
      {
        object instance = SqlServerReflectionHelper.GetServiceCollectionItem(services, index);
        object instanceServiceType = SqlServerReflectionHelper.GetServiceType(instance);
        if (instanceServiceType.Equals(serviceType))
        {
          counter++;
          lastInstance = instance;
          string instanceName = SqlServerReflectionHelper.GetServiceName(instance);
          if (name.Equals(instanceName, StringComparison.InvariantCultureIgnoreCase))
            service = instance;
        }
      }
      // Fallback: with no name match but exactly one service of the requested type, that service
      // is returned; with several or none, the result is null.
      if ((service == null) && (counter == 1))
        service = lastInstance;

      return service;
    }

    /// <summary>
    /// Enables and starts the Sql Browser service.
    /// </summary>
    /// <param name="managedComputer">The managed computer.</param>
    private static void EnableAndStartBrowserService(object managedComputer)
    {
      int count = 0;
      if (managedComputer == null)
        throw new ArgumentNullException("managedComputer");
      if (!SqlServerReflectionHelper.ManagedComputerType.IsInstanceOfType(managedComputer))
        throw new ArgumentException();
      try
      {
        // Every browser service found is enabled and started, not just the first.
        IEnumerable services = SqlServerReflectionHelper.GetManagedComputerServices(managedComputer) as IEnumerable;
        foreach (object service in services)
        {
          object serviceType = SqlServerReflectionHelper.GetServiceType(service);
          if (serviceType.Equals(SqlServerReflectionHelper.ManagedServiceTypeSqlBrowser))
          {
            count++;
            EnableAndStart(service);
          }
        }
        // Having no browser service is an error; it is thrown inside the try and therefore wrapped
        // again in the activation-failed DataException.
        if (count == 0)
          throw new Data.Exceptions.DataException(Resources.ErrorNoSqlServerBrowserService);
      }
      catch (Exception e)
      {
        string message = Resources.ErrorActivateSqlServerBrowserServiceFailed;
        throw new Data.Exceptions.DataException(message, e);
      }
    }

    private static void EnableAndStart(object service)
    {
      if (service == null)
        throw new ArgumentNullException("service");
      if (!SqlServerReflectionHelper.ServiceType.IsInstanceOfType(service))
        throw new ArgumentException();

      object startMode = SqlServerReflectionHelper.GetServiceStartMode(service);
      // Disabled or Manual start modes are changed to Automatic and stored, so the service also
      // comes up after a reboot.
      if (startMode.Equals(SqlServerReflectionHelper.ServiceStartModeDisabled)
        || startMode.Equals(SqlServerReflectionHelper.ServiceStartModeManual))
      {
        SqlServerReflectionHelper.SetServiceStartMode(service, SqlServerReflectionHelper.ServiceStartModeAuto);
        SqlServerReflectionHelper.AlterService(service);
      }

      object serviceState = SqlServerReflectionHelper.GetServiceServiceState(service);
      // Stopped, stop-pending and unknown states are started; paused states are resumed; any other
      // state, such as running, is left alone.
      if (serviceState.Equals(SqlServerReflectionHelper.ServiceStateStopped)
        || serviceState.Equals(SqlServerReflectionHelper.ServiceStateStopPending)
        || serviceState.Equals(SqlServerReflectionHelper.ServiceStateUnknown))
      {
        // StartService is issued without waiting for the running state.
        SqlServerReflectionHelper.StartService(service);
      }
      else
        if (serviceState.Equals(SqlServerReflectionHelper.ServiceStatePaused)
          || serviceState.Equals(SqlServerReflectionHelper.ServiceStatePausePending))
        {
          SqlServerReflectionHelper.ResumeService(service);
        }
    }

    private static void EnableTcpIpProtocol(string serverInstanceName)
    {
      if (serverInstanceName == null)
        throw new ArgumentNullException("serverInstanceName");

      object serverInstance;
      try
      {
        // Instances are read from WMI for both provider architectures; none at all is an error.
        var instances = GetServerInstances();
        int count = instances.Count;
        if (count == 0)
          throw new Data.Exceptions.DataException(Resources.ErrorNoSqlServerInstance);
        // With one instance it is used whatever the requested name; with several the name must
        // match a key exactly, as dictionary lookup is case-sensitive.
        if (count == 1)
        {
          serverInstance = instances.Values.First();
          string name = SqlServerReflectionHelper.GetServerInstanceInstanceName(serverInstance);
        }
        else
          if (instances.ContainsKey(serverInstanceName))
          {
            serverInstance = instances[serverInstanceName];
          }
          else
          {
            string message = string.Format(CultureInfo.CurrentCulture,
              Resources.ErrorSqlServerInstanceNotPresentFormat, serverInstanceName);
            throw new Data.Exceptions.DataException(message);
          }
      }
      catch (Exception e)
      {
        string message = Resources.ErrorEnableTcpIpProtocolFailed;
        throw new Data.Exceptions.DataException(message, e);
      }
      // Lookup errors are wrapped above; errors from the protocol change are wrapped inside the
      // overload that takes the instance object.
      EnableTcpIpProtocol(serverInstance);
    }

    private static IDictionary<string, object> GetServerInstances()
    {
      IDictionary<string, object> instances = new Dictionary<string, object>();
      // Gets the 32 bits instances
      foreach (var item in GetServerInstances(SqlServerReflectionHelper.ProviderArchitectureUse32Bit))
      {
        // Entries from the 64-bit pass overwrite 32-bit entries with the same instance name.
        instances[item.Key] = item.Value;
      }
      // Gets the 64 bits instances
      foreach (var item in GetServerInstances(SqlServerReflectionHelper.ProviderArchitectureUse64Bit))
      {
        instances[item.Key] = item.Value;
      }
      return instances;
    }

    private static IEnumerable<KeyValuePair<string, object>> GetServerInstances(object providerArchitecture)
    {
      if (providerArchitecture == null)
        throw new ArgumentNullException("providerArchitecture");

      if (!SqlServerReflectionHelper.ProviderArchitectureType.IsInstanceOfType(providerArchitecture))
        throw new ArgumentException();

      IDictionary<string, object> instances = new Dictionary<string, object>();
      object managedComputer = SqlServerReflectionHelper.CreateManagedComputer();
      object connectionSettings = SqlServerReflectionHelper.GetManagedComputerConnectionSettings(managedComputer);
      // The provider architecture is set on this computer object's WMI connection before the
      // instances are read.
      SqlServerReflectionHelper.SetWmiConnectionInfoProviderArchitecture(connectionSettings, providerArchitecture);
      try
      {
        IEnumerable managedServerInstances = (IEnumerable)SqlServerReflectionHelper.GetManagedComputerServerInstances(managedComputer);
        foreach (object instance in managedServerInstances)
        {
          string instanceName = SqlServerReflectionHelper.GetServerInstanceInstanceName(instance);
          // A null instance name is stored under the empty string; the first entry for a name wins
          // within one pass.
          if (instanceName == null)
            instanceName = "";
          if (!instances.ContainsKey(instanceName))
            instances.Add(instanceName, instance);
        }
      }
      catch (Exception e)
      {
        // Failed operations are discarded.
        // There are cases when local admin user is not part of the SQL server instance.
        if (!SqlServerReflectionHelper.FailedOperationExceptionType.IsInstanceOfType(e))
          throw;
      }
      return instances;
    }

    private static void EnableTcpIpProtocol(object serverInstance)
    {
      bool update = false;
      if (serverInstance == null)
        throw new ArgumentNullException("serverInstance");
      if (!SqlServerReflectionHelper.ServerInstanceType.IsInstanceOfType(serverInstance))
        throw new ArgumentException();

      try
      {
        IEnumerable serverProtocols = (IEnumerable)SqlServerReflectionHelper.GetServerInstanceServerProtocols(serverInstance);
        // Looks for TCP protocol
        if (SqlServerReflectionHelper.ServerProtocolCollectionContains(serverProtocols, TcpIpProtocolName))
        {
          object tcpIpProtocol = SqlServerReflectionHelper.GetServerProtocolCollectionItem(serverProtocols, TcpIpProtocolName);
          if (!SqlServerReflectionHelper.GetServerProtocolIsEnabled(tcpIpProtocol))
          {
            // enables TCP/IP protocol
            SqlServerReflectionHelper.SetServerProtocolIsEnabled(tcpIpProtocol, true);
            SqlServerReflectionHelper.AlterServerProtocol(tcpIpProtocol);
            update = true;
          }
        }
        else
        {
          // if not TCP/IP protocol is defined, enables all of them
          foreach (object serverProtocol in serverProtocols)
          {
            if (!SqlServerReflectionHelper.GetServerProtocolIsEnabled(serverProtocol))
            {
              // Enabling the protocol, a restart of the service is needed
              SqlServerReflectionHelper.SetServerProtocolIsEnabled(serverProtocol, true);
              SqlServerReflectionHelper.AlterServerProtocol(serverProtocol);
              update = true;
            }
          }
        }
      }
      catch (Exception e)
      {
        string message = Resources.ErrorEnableTcpIpProtocolFailed;
        throw new Data.Exceptions.DataException(message, e);
      }
      // A restart happens only if some protocol was changed, since the change takes effect at the
      // next start.
      if (update)
      {
        object service = null;
        try
        {
          // Restart the service for enabling the changes
          string serviceName = GetServiceNameFromInstanceName(SqlServerReflectionHelper.GetServerInstanceInstanceName(serverInstance));
          // The service is searched on the instance's parent computer object, using the engine
          // service name derived from the instance name.
          object parent = SqlServerReflectionHelper.GetServerInstanceParent(serverInstance);
          service = GetServiceByName(parent, SqlServerReflectionHelper.ManagedServiceTypeSqlServer, serviceName);
          if (service != null)
            Restart(service);
        }
        catch (Exception e)
        {
          string message = Resources.ErrorRestartSqlServerServiceFailed;
          throw new Data.Exceptions.DataException(message, e);
        }
        // A missing engine service means the protocol change cannot take effect, so it is reported
        // as a restart failure.
        if (service == null)
          throw new Data.Exceptions.DataException(Resources.ErrorRestartSqlServerServiceFailed);
      }
    }

    private static void Restart(object service)
    {
      if (service == null)
        throw new ArgumentNullException("service");
      if (!SqlServerReflectionHelper.ServiceType.IsInstanceOfType(service))
        throw new ArgumentException();

      // One stopwatch times the stop phase and is reset for the start phase, giving each up to
      // MaxServiceStartStopDuration.
      Stopwatch watch = new Stopwatch();
      //stops the service if it is actually on execution
      if (!SqlServerReflectionHelper.GetServiceServiceState(service).Equals(SqlServerReflectionHelper.ServiceStateStopped))
      {
        watch.Start();
        SqlServerReflectionHelper.StopService(service);
        // Polls every 50 ms and refreshes the wrapped service, since its state is a snapshot that
        // does not update on its own.
        while (!SqlServerReflectionHelper.GetServiceServiceState(service).Equals(SqlServerReflectionHelper.ServiceStateStopped)
          && (watch.ElapsedMilliseconds <= MaxServiceStartStopDuration))
        {
          Thread.Sleep(50);
          SqlServerReflectionHelper.RefreshService(service);
        }
        watch.Stop();
      }
      SqlServerReflectionHelper.StartService(service);
      watch.Reset();
      watch.Start();
      // Unlike Start and Stop, a timeout here ends the wait silently without throwing.
      while (!SqlServerReflectionHelper.GetServiceServiceState(service).Equals(SqlServerReflectionHelper.ServiceStateRunning)
        && (watch.ElapsedMilliseconds <= MaxServiceStartStopDuration))
      {
        Thread.Sleep(50);
        SqlServerReflectionHelper.RefreshService(service);
      }
      watch.Stop();
    }

    private static void Stop(object service)
    {
      if (service == null)
        throw new ArgumentNullException("service");
      if (!SqlServerReflectionHelper.ServiceType.IsInstanceOfType(service))
        throw new ArgumentException();

      Stopwatch stopWatch = new Stopwatch();

      // Does nothing if the service is already stopped; otherwise waits up to 60 seconds for the
      // stopped state.
      if (!SqlServerReflectionHelper.GetServiceServiceState(service).Equals(SqlServerReflectionHelper.ServiceStateStopped))
      {
        stopWatch.Start();
        SqlServerReflectionHelper.StopService(service);
        while (!SqlServerReflectionHelper.GetServiceServiceState(service).Equals(SqlServerReflectionHelper.ServiceStateStopped)
          && (stopWatch.ElapsedMilliseconds <= MaxServiceStartStopDuration))
        {
          Thread.Sleep(50);
          SqlServerReflectionHelper.RefreshService(service);
        }
        stopWatch.Stop();

        // A final state check after the wait turns a timeout into a DataException.
        if (!SqlServerReflectionHelper.GetServiceServiceState(service).Equals(SqlServerReflectionHelper.ServiceStateStopped))
        {
          throw new Data.Exceptions.DataException(ErrorMessages.ErrorStopSqlServerServiceFailed);
        }
      }
    }

    private static void Start(object service)
    {
      if (service == null)
        throw new ArgumentNullException("service");
      if (!SqlServerReflectionHelper.ServiceType.IsInstanceOfType(service))
        throw new ArgumentException();

      Stopwatch stopWatch = new Stopwatch();

      // Does nothing if the service is already running; otherwise starts it and waits up to 60
      // seconds, polling every 50 ms.
      if (!SqlServerReflectionHelper.GetServiceServiceState(service).Equals(SqlServerReflectionHelper.ServiceStateRunning))
      {
        stopWatch.Start();
        SqlServerReflectionHelper.StartService(service);
        while (!SqlServerReflectionHelper.GetServiceServiceState(service).Equals(SqlServerReflectionHelper.ServiceStateRunning)
          && (stopWatch.ElapsedMilliseconds <= MaxServiceStartStopDuration))
        {
          Thread.Sleep(50);
          SqlServerReflectionHelper.RefreshService(service);
        }
        stopWatch.Stop();

        // The final state check after the wait turns a timeout into a DataException.
        if (!SqlServerReflectionHelper.GetServiceServiceState(service).Equals(SqlServerReflectionHelper.ServiceStateRunning))
          throw new Data.Exceptions.DataException(ErrorMessages.ErrorStartSqlServerServiceFailed);
      }
    }

    #endregion

    private static void LogWarning(string message)
    {
      s_Log.Warn(message);
    }

    private static void LogException(Exception ex)
    {
      // Logs the message as the entry text and passes the exception so its stack trace is logged
      // too.
      s_Log.Error(ex.Message, ex);
    }

    /// <summary>
    /// Secure string generator.
    /// </summary>
    private static string CreateSecurePassword()
    {
      // Draws 16 random bytes from the cryptographic generator, that is 128 bits per password.
      RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
      byte[] tokenData = new byte[16];
      rng.GetBytes(tokenData);

      // Base64 of 16 bytes is always 24 characters ending in "==", using only letters, digits,
      // plus, slash and equals, so the result never holds a single quote.
      string token = Convert.ToBase64String(tokenData);

      return token;
    }

    private static void TryDropLogin(string connectionString, string login)
    {
      try
      {
        // Every failure is swallowed, so cleanup paths such as the catch in
        // ConfigureLoginForDatabase never hide the original error.
        DropLogin(connectionString, login);
      }
      catch (Exception)
      {
      }
    }

    #endregion
  }
}
