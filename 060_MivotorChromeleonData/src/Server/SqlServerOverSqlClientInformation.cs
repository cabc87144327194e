/*
 * Reports size facts for a SQL Server database reached through SqlClient: whether the edition caps
 * database size, what that cap is, and how much space is reserved. The cap is chosen once in the
 * constructor from the product version. Edition and used size are queried again on each call,
 * through commands created by the ConnectionManager.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace Mivotor.Chromeleon.Data.Server
{
  internal class SqlServerOverSqlClientInformation : DatabaseInformation
  {
    private const long SizeLimit2005 = 4L * 1024 * 1024 * 1024;
    private const long SizeLimit2008R2 = 10L * 1024 * 1024 * 1024;
    private static readonly Version Version2008R2 = new Version(10, 50);

    public SqlServerOverSqlClientInformation(ConnectionManager connectionManager, DatabaseAttributes attributes)
    {
      if (connectionManager == null)
        throw new ArgumentNullException("connectionManager");
      ConnectionManager = connectionManager;

      // Product version 10.50 or later selects the 10 GiB cap (10,737,418,240 bytes); any earlier
      // version selects 4 GiB (4,294,967,296 bytes).
      var version = new Version(attributes.ProductVersionNormalized);
      if (version >= Version2008R2)
      {
        SizeLimit = SizeLimit2008R2;
      }
      else
      {
        SizeLimit = SizeLimit2005;
      }
    }

    public override bool GetIsSizeLimitedEdition()
    {
      var command = ConnectionManager.CreateCommand(-1);
      command.CommandText = "select serverproperty('edition')";
      object value = command.ExecuteScalar();
      var editionString = value as string;
      // Matching is case-insensitive, so any edition name containing Express Edition counts as
      // size-limited.
      return editionString.IndexOf("Express Edition", StringComparison.OrdinalIgnoreCase) != -1;
    }

    public override long GetEditionDatabaseSizeLimit()
    {
      if (GetIsSizeLimitedEdition())
        return SizeLimit;
      // -1 means the edition sets no size cap.
      return -1;
    }

    public override long GetUsedDatabaseSize()
    {
      var command = ConnectionManager.CreateCommand(-1);
      command.CommandText = "sp_spaceused";
      command.CommandType = CommandType.StoredProcedure;

      string size;
      using (DbDataReader reader = command.ExecuteReader())
      {
        // sp_spaceused returns two result sets and reserved is in the second, so the reader skips
        // the first before reading its single row.
        reader.NextResult();
        reader.Read();
        object value = reader["reserved"];
        size = value as string;
      }
      // The value is a number followed by a two-letter unit, such as "2048 KB". The number part
      // "2048 " parses because integer parsing allows trailing white space, and the KB unit gives
      // 2048 * 1024 = 2,097,152 bytes. An unrecognised unit leaves the factor at 1.
      Int64 intSize = Int64.Parse(size.Substring(0, size.Length - 2), CultureInfo.InvariantCulture);
      string unit = size.Substring(size.Length - 2, 2).ToUpperInvariant();
      long factor = 1;
      switch (unit)
      {
        case "KB":
          factor = 1024;
          break;
        case "MB":
          factor = 1024 * 1024;
          break;
        case "GB":
          factor = 1024 * 1024 * 1024;
          break;
        case "TB":
          factor = 1024L * 1024 * 1024 * 1024;
          break;
      }
      intSize *= factor;
      return intSize;
    }

    private ConnectionManager ConnectionManager { get; set; }

    private long SizeLimit { get; set; }
  }
}
