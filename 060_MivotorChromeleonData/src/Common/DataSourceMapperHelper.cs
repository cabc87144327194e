/*
 * Reads data source settings and the schema version through a CommandManager, each as a single-row
 * select built from a list of wanted columns and a map of equality conditions passed to
 * SelectFirst. A null row is turned into a DataException; otherwise values are taken from the
 * returned column-to-value dictionary and converted. Both methods are static and share no state,
 * so the caller must supply a CommandManager already set up for the table it reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data.Common
{
  internal class DataSourceMapperHelper
  {
    public DataSourceMapperHelper()
    {
    }

    /// <summary>
    /// Only the row whose item id equals id is read. Its columns are type-checked and then copied
    /// into a new settings object.
    /// </summary>
    public static Chromeleon7DataVaultSettingsAndConfiguration LoadConfigurationSettings(CommandManager manager, Guid id)
    {
      Chromeleon7DataVaultSettingsAndConfiguration configurationSettings = new Chromeleon7DataVaultSettingsAndConfiguration();

      IList<DataColumn> columns = new List<DataColumn>();
      IDictionary<DataColumn, object> conditions = new Dictionary<DataColumn, object>();

      conditions.Add(DatabaseSchema.ItemIdColumn, id);
      columns.Add(DatabaseSchema.DataSourceFileServerAddressColumn);
      columns.Add(DatabaseSchema.DataSourceFileRootPathColumn);
      columns.Add(DatabaseSchema.DataSourceAuditTrailEnabledColumn);
      columns.Add(DatabaseSchema.DataSourceVersioningEnabledColumn);
      columns.Add(DatabaseSchema.DataSourceSaveCommentRequiredColumn);
      // The conditions map holds a single entry, so the select filters only on the item id.
      IDictionary<DataColumn, object> result = manager.SelectFirst(conditions, columns);
      if (result == null)
        throw new DataException(ErrorMessages.NoRowReturned);
      // These checks run before the casts below, so each column is checked against the type it is
      // then cast to.
      CommandManager.CheckResultColumn(result, DatabaseSchema.DataSourceFileServerAddressColumn, typeof(string));
      CommandManager.CheckResultColumn(result, DatabaseSchema.DataSourceFileRootPathColumn, typeof(string));
      CommandManager.CheckResultColumn(result, DatabaseSchema.DataSourceAuditTrailEnabledColumn, typeof(bool));
      CommandManager.CheckResultColumn(result, DatabaseSchema.DataSourceVersioningEnabledColumn, typeof(bool));
      CommandManager.CheckResultColumn(result, DatabaseSchema.DataSourceSaveCommentRequiredColumn, typeof(bool));
      configurationSettings.FileRootPath = (string)result[DatabaseSchema.DataSourceFileRootPathColumn];
      configurationSettings.ItemAuditTrailEnabled = (bool)result[DatabaseSchema.DataSourceAuditTrailEnabledColumn];
      configurationSettings.VersioningEnabled = (bool)result[DatabaseSchema.DataSourceVersioningEnabledColumn];
      configurationSettings.PrivilegedActionsEnabled = (bool)result[DatabaseSchema.DataSourceSaveCommentRequiredColumn];
      return configurationSettings;
    }

    public static Version LoadSchemaVersion(CommandManager manager)
    {
      List<DataColumn> columns = new List<DataColumn>();
      columns.Add(DatabaseSchema.DataSourceSchemaVersionColumn);
      IDictionary<DataColumn, object> conditions = new Dictionary<DataColumn, object>();
      // The condition map is empty, so no filter is applied and the first row SelectFirst returns
      // supplies the version.
      IDictionary<DataColumn, object> result = manager.SelectFirst(conditions, columns);
      if (result == null)
        throw new DataException(ErrorMessages.NoRowReturned);
      object value = result[DatabaseSchema.DataSourceSchemaVersionColumn];
      // Version parsing needs at least major.minor: a stored "3.2.1" gives Version 3.2.1, while
      // "3" or an empty string such as DBNull's throws ArgumentException.
      return new Version(value.ToString());
    }
  }
}
