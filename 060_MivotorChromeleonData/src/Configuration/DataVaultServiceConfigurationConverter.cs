/*
 * Converts data vault service settings to and from a one-row PROPERTIES table with Version,
 * LoadBalancingEnabled and OrgUnit columns. Both ToDataTable overloads clone the same static
 * template. The three-argument overload fills every column, while the settings-only overload fills
 * just LoadBalancingEnabled and leaves Version and OrgUnit as DBNull. Each reader takes the first
 * row and checks only the column it reads: Version is required, while a missing
 * LoadBalancingEnabled or OrgUnit column yields false or an empty string.
 */
using System;
using System.Data;

namespace Mivotor.Chromeleon.Data.Configuration
{
  internal class DataVaultServiceConfigurationConverter
  {
    public const string PropertiesTableName = "PROPERTIES";

    private const string VersionColumnName = "Version";
    private const string LoadBalancingColumnName = "LoadBalancingEnabled";
    private const string OrgUnitColumnName = "OrgUnit";

    /// <summary>
    /// The column types are kept in fields so that the readers compare against the same types the
    /// template declares.
    /// </summary>
    private static readonly System.Type s_VersionColumnType;
    private static readonly System.Type s_LoadBalancingColumnType;
    private static readonly System.Type s_OrgUnitColumnType;
    private static readonly DataTable s_TemplateDataTable;

    static DataVaultServiceConfigurationConverter()
    {
      s_VersionColumnType = typeof(string);
      s_LoadBalancingColumnType = typeof(Boolean);
      s_OrgUnitColumnType = typeof(string);

      s_TemplateDataTable = new DataTable(PropertiesTableName);
      s_TemplateDataTable.Columns.Add(new DataColumn(VersionColumnName, s_VersionColumnType));
      s_TemplateDataTable.Columns.Add(new DataColumn(LoadBalancingColumnName, s_LoadBalancingColumnType));
      s_TemplateDataTable.Columns.Add(new DataColumn(OrgUnitColumnName, s_OrgUnitColumnType));
    }

    public DataTable ToDataTable(System.Version version, DataVaultServiceSettings settings, string orgUnit)
    {
      if (settings == null)
      {
        throw new ArgumentNullException("settings");
      }

      var table = s_TemplateDataTable.Clone();
      var row = table.NewRow();

      // Version is stored as text; for example, version 7.2.10 becomes "7.2.10" and is parsed back
      // by the Version string constructor.
      row[VersionColumnName] = version.ToString();
      row[LoadBalancingColumnName] = settings.LoadBalancingEnabled;
      row[OrgUnitColumnName] = orgUnit;

      table.Rows.Add(row);
      return table;
    }
    public DataTable ToDataTable(DataVaultServiceSettings settings)
    {
      if (settings == null)
      {
        throw new ArgumentNullException("settings");
      }

      var table = s_TemplateDataTable.Clone();
      var row = table.NewRow();
      
      row[LoadBalancingColumnName] = settings.LoadBalancingEnabled;

      table.Rows.Add(row);
      return table;
    }

    public System.Version GetVersionFromDataTable(DataTable table)
    {
      if (table == null)
      {
        throw new ArgumentNullException("table");
      }

      // Only the first row is read and extra rows are ignored, but an empty table throws
      // ArgumentException.
      if (table.Rows.Count < 1)
      {
        throw new ArgumentException();
      }

      DataColumnCollection columns = table.Columns;
      if (!columns.Contains(VersionColumnName) || columns[VersionColumnName].DataType != s_VersionColumnType)
      {
        throw new ArgumentException();
      }

      string versionString = (string) table.Rows[0][VersionColumnName];

     // The Version constructor throws if the stored text is not a valid version string, for
     // example "7", which has a single component.
     System.Version version = new System.Version(versionString);
      return version;
    }

    public DataVaultServiceSettings GetSettingsFromDataTable(DataTable table)
    {
      if (table == null)
      {
        throw new ArgumentNullException("table");
      }

      if (table.Rows.Count < 1)
      {
        throw new ArgumentException();
      }

      

      bool loadBalancingEnabled;
      
      DataColumnCollection columns = table.Columns;
      // A present column must be Boolean; a missing column means load balancing is off.
      if (columns.Contains(LoadBalancingColumnName))
      {
        if (columns[LoadBalancingColumnName].DataType != s_LoadBalancingColumnType)
        {
          throw new ArgumentException();
        }
        loadBalancingEnabled = (bool) table.Rows[0][LoadBalancingColumnName];
      }
      else
      {
        // Default in cases where no load balancing column present.
        loadBalancingEnabled = false;
      }
 
      return new DataVaultServiceSettings(loadBalancingEnabled);
    }

    public string GetOrgUnitFromTable(DataTable table)
    {
      if (table == null)
      {
        throw new ArgumentNullException("table");
      }

      if (table.Rows.Count < 1)
      {
        throw new ArgumentException();
      }

      DataColumnCollection columns = table.Columns;
      if (columns.Contains(OrgUnitColumnName))
      {
        // OrgUnit is checked against the version column type, which is also string.
        if (columns[OrgUnitColumnName].DataType != s_VersionColumnType)
        {
          throw new ArgumentException();
        }

        // A DBNull cell, as the settings-only ToDataTable leaves it, makes this cast throw
        // InvalidCastException.
        return (string)table.Rows[0][OrgUnitColumnName];
      }
      else
      {
        return string.Empty;
      }
    }
  }
}
