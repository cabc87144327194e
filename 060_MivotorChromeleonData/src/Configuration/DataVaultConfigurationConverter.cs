/*
 * Converts a DataVaultConfiguration to and from a DataSet that holds a one-row CONFIGURATION table
 * and a FILESERVERS table with one row per file server address. ToDataSet clones static template
 * tables, so every output has the same column layout. FromDataSet checks the table, the column
 * presence and the column types before reading anything, and throws ArgumentException on the first
 * mismatch. The Adapter value picks the result: the Chromeleon7 adapter name yields Chromeleon7
 * parameters filled from the row, and any other value yields legacy parameters that carry only the
 * vault name. Optional columns that are absent fall back to fixed defaults, so sets without them
 * still load.
 */
using System;
using System.Data;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data.Configuration
{
  internal class DataVaultConfigurationConverter
  {
    /// <summary>
    /// The data set takes the same name as the configuration table.
    /// </summary>
    public const string SetName = ConfigurationTableName;
    public const string ConfigurationTableName = "CONFIGURATION";
    public const string FileServersTableName = "FILESERVERS";

    private const string GuidColumnName = "Guid";
    private const string NameColumnName = "Name";
    private const string AdapterColumnName = "Adapter";
    private const string AdoProviderColumnName = "AdoProvider";
    private const string ConnectionStringColumnName = "ConnectionString";
    private const string RemoteConnectionsColumnName = "RemoteConnections";
    private const string UserLevelColumnName = "UserLevel";
    private const string EncryptedColumnName = "Encrypted";
    private const string SchemaColumnName = "Schema";
    private const string IsControllerVaultColumnName = "IsControllerVault";
    private const string FileServerAddressColumnName = "Address";
    private const string OrgUnitColumnName = "OrgUnit";

    /// <summary>
    /// These templates hold only a schema and are built once in the static constructor. Each call
    /// clones them, and Clone copies columns but not rows, so the shared templates never gain data.
    /// </summary>
    private static readonly DataTable s_TemplateDataTable;
    private static readonly DataTable s_TemplateFileServersTable;

    static DataVaultConfigurationConverter()
    {
      s_TemplateDataTable = new DataTable(ConfigurationTableName);
      s_TemplateDataTable.Columns.Add(new DataColumn(GuidColumnName, typeof(Guid)));
      s_TemplateDataTable.Columns.Add(new DataColumn(NameColumnName, typeof(string)));
      s_TemplateDataTable.Columns.Add(new DataColumn(AdapterColumnName, typeof(string)));
      s_TemplateDataTable.Columns.Add(new DataColumn(AdoProviderColumnName, typeof(string)));
      s_TemplateDataTable.Columns.Add(new DataColumn(ConnectionStringColumnName, typeof(string)));
      // UserLevel is stored as the int value of the DataSourceUserLevel enum and cast back to the
      // enum on load.
      s_TemplateDataTable.Columns.Add(new DataColumn(UserLevelColumnName, typeof(int)));
      s_TemplateDataTable.Columns.Add(new DataColumn(RemoteConnectionsColumnName, typeof(bool)));
      s_TemplateDataTable.Columns.Add(new DataColumn(EncryptedColumnName, typeof(bool)));
      s_TemplateDataTable.Columns.Add(new DataColumn(SchemaColumnName, typeof(string)));
      s_TemplateDataTable.Columns.Add(new DataColumn(IsControllerVaultColumnName, typeof(bool)));
      s_TemplateDataTable.Columns.Add(new DataColumn(OrgUnitColumnName, typeof(string)));

      s_TemplateFileServersTable = new DataTable(FileServersTableName);
      s_TemplateFileServersTable.Columns.Add(new DataColumn(FileServerAddressColumnName, typeof(string)));
    }

    public DataSet ToDataSet(DataVaultConfiguration configuration)
    {
      if (configuration == null)
      {
        throw new ArgumentNullException("configuration");
      }

      var set = new DataSet(SetName);

      // Cloning gives a fresh table with the template's columns, so rows added here never reach
      // the shared template.
      var table = TemplateDataTable.Clone();
      var row = table.NewRow();

      row[GuidColumnName] = configuration.Id;
      row[NameColumnName] = configuration.Name;
      row[AdapterColumnName] = configuration.ConnectionParameters.ConnectionAdapter;
      // For any other parameter type only Guid, Name and Adapter are filled, the remaining columns
      // stay DBNull, and the file servers table stays empty. FromDataSet then takes its legacy
      // branch unless Adapter equals the Chromeleon7 name, and that branch reads only those three
      // columns, so such a configuration can be read back.
      var parameters = configuration.ConnectionParameters as Chromeleon7DataVaultConnectionParameters;
      if (parameters != null)
      {
        row[AdoProviderColumnName] = parameters.AdoProvider;
        row[ConnectionStringColumnName] = parameters.ConnectionString;
        row[UserLevelColumnName] = (int)parameters.UserLevel;
        row[RemoteConnectionsColumnName] = parameters.RemoteConnections;
        row[EncryptedColumnName] = parameters.Encrypted;
        row[SchemaColumnName] = parameters.SchemaName;
        row[IsControllerVaultColumnName] = parameters.IsControllerVault;
        row[OrgUnitColumnName] = parameters.OrgUnit;
      }
      table.Rows.Add(row);
      set.Tables.Add(table);

      // The file servers table is added even when it has no rows, so every set carries both
      // tables.
      var fileServersTable = TemplateFileServersTable.Clone();
      if (parameters != null)
      {
        foreach (var fileServer in parameters.FileServers)
        {
          var fileServerRow = fileServersTable.NewRow();
          fileServerRow[FileServerAddressColumnName] = fileServer.Address;
          fileServersTable.Rows.Add(fileServerRow);
        }
      }
      set.Tables.Add(fileServersTable);

      return set;
    }

    public DataVaultConfiguration FromDataSet(DataSet set)
    {
      if (set == null)
      {
        throw new ArgumentNullException("set");
      }

      // All checks run before any value is read, so a malformed set throws without building part
      // of a configuration.
      if (!set.Tables.Contains(ConfigurationTableName))
      {
        throw new ArgumentException();
      }

      DataTable table = set.Tables[ConfigurationTableName];
      // Exactly one row is accepted. An empty table and a table with two rows both throw.
      if (table.Rows.Count != 1)
      {
        throw new ArgumentException();
      }

      DataColumnCollection columns = table.Columns;
      // These six columns are required with exact types for every adapter, even though the legacy
      // branch reads only Guid, Name and Adapter.
      if (!columns.Contains(GuidColumnName) || columns[GuidColumnName].DataType != typeof(Guid))
      {
        throw new ArgumentException();
      }

      if (!columns.Contains(NameColumnName) || columns[NameColumnName].DataType != typeof(string))
      {
        throw new ArgumentException();
      }

      if (!columns.Contains(AdapterColumnName) || columns[AdapterColumnName].DataType != typeof(string))
      {
        throw new ArgumentException();
      }

      if (!columns.Contains(AdoProviderColumnName) || columns[AdoProviderColumnName].DataType != typeof(string))
      {
        throw new ArgumentException();
      }

      if (!columns.Contains(ConnectionStringColumnName) || columns[ConnectionStringColumnName].DataType != typeof(string))
      {
        throw new ArgumentException();
      }

      if (!columns.Contains(UserLevelColumnName) || columns[UserLevelColumnName].DataType != typeof(int))
      {
        throw new ArgumentException();
      }
      // RemoteConnections, IsControllerVault and OrgUnit may be missing, but when they are present
      // their type must match.
      if (columns.Contains(RemoteConnectionsColumnName) &&
        columns[RemoteConnectionsColumnName].DataType != typeof(bool))
      {
        throw new ArgumentException();
      }

      if (columns.Contains(IsControllerVaultColumnName) &&
        columns[IsControllerVaultColumnName].DataType != typeof(bool))
      {
        throw new ArgumentException();
      }
      if (columns.Contains(OrgUnitColumnName) &&
        columns[OrgUnitColumnName].DataType != typeof(string))
      {
        throw new ArgumentException();
      }

      // FILESERVERS is optional. If it is missing, no file servers are added; if it is present, it
      // must have a string Address column.
      DataTable fileServersTable = null;
      if (set.Tables.Contains(FileServersTableName))
      {
        fileServersTable = set.Tables[FileServersTableName];
        if (!fileServersTable.Columns.Contains(FileServerAddressColumnName) ||
          fileServersTable.Columns[FileServerAddressColumnName].DataType != typeof(string))
        {
          throw new ArgumentException();
        }
      }

      var row = table.Rows[0];
      // These are direct casts, so a required cell that holds DBNull throws InvalidCastException
      // here.
      var adapter = (string)row[AdapterColumnName];
      var id = (Guid)row[GuidColumnName];
      var name = (string)row[NameColumnName];

      DataVaultConnectionParameters connectionParameters;
      // String equality decides the branch. For example, a row whose Adapter holds any other text
      // yields LegacyDataVaultConnectionParameters with no connection details.
      if (adapter == Chromeleon7DataVaultConnectionParameters.Name)
      {
        var chromeleon7Parameters = new Chromeleon7DataVaultConnectionParameters();
        connectionParameters = chromeleon7Parameters;

        chromeleon7Parameters.AdoProvider = (string)row[AdoProviderColumnName];
        chromeleon7Parameters.ConnectionString = (string)row[ConnectionStringColumnName];
        chromeleon7Parameters.UserLevel = (DataSourceUserLevel)(int)row[UserLevelColumnName];
        // Missing optional columns get these defaults: RemoteConnections true, Encrypted false,
        // SchemaName empty, IsControllerVault false and OrgUnit empty.
        if (columns.Contains(RemoteConnectionsColumnName))
        {
          chromeleon7Parameters.RemoteConnections = (bool)row[RemoteConnectionsColumnName];
        }
        else
        {
          chromeleon7Parameters.RemoteConnections = true;
        }
        if (columns.Contains(EncryptedColumnName))
        {
          chromeleon7Parameters.Encrypted = (bool)row[EncryptedColumnName];
        }
        else
        {
          chromeleon7Parameters.Encrypted = false;
        }
        if (columns.Contains(SchemaColumnName))
        {
          chromeleon7Parameters.SchemaName = (string)row[SchemaColumnName];
        }
        else
        {
          chromeleon7Parameters.SchemaName = string.Empty;
        }
        if (columns.Contains(IsControllerVaultColumnName))
        {
          chromeleon7Parameters.IsControllerVault = (bool)row[IsControllerVaultColumnName];
        }
        else
        {
          chromeleon7Parameters.IsControllerVault = false;
        }
        if (columns.Contains(OrgUnitColumnName))
        {
          // A present OrgUnit cell that holds DBNull is not a string, so OrgUnit is left as the
          // newly created parameters object sets it.
          var orgUnit = row[OrgUnitColumnName];
          if (orgUnit is string)
          {
            chromeleon7Parameters.OrgUnit = (string)row[OrgUnitColumnName];
          }
        }
        else
        {
          chromeleon7Parameters.OrgUnit = string.Empty;
        }

        if (fileServersTable != null)
        {
          for (int serverRowIndex = 0; serverRowIndex < fileServersTable.Rows.Count; serverRowIndex++)
          {
            var serverRow = fileServersTable.Rows[serverRowIndex];
            // The as cast turns a DBNull Address into null before it reaches
            // FileServerConfiguration. Servers are added in table row order.
            chromeleon7Parameters.FileServers.Add(
              new FileServerConfiguration(serverRow[FileServerAddressColumnName] as string));
          }
        }
      }
      else
      {
        var legacyParameters = new LegacyDataVaultConnectionParameters();
        connectionParameters = legacyParameters;
        // Legacy parameters carry only the name, copied from the Name column.
        legacyParameters.Name = name;
      }

      var configuration = new DataVaultConfiguration(id, name, connectionParameters);
      return configuration;
    }

    private static DataTable TemplateDataTable
    {
      get { return s_TemplateDataTable; }
    }

    private static DataTable TemplateFileServersTable
    {
      get { return s_TemplateFileServersTable; }
    }
  }
}
