/*
 * Builds SQL schema statements as strings from ADO.NET metadata (DataTable, DataColumn,
 * UniqueConstraint, ForeignKeyConstraint and DataIndex) and runs schema creation. The format
 * constants below are the templates that the private builders fill. Identifiers are quoted through
 * SyntaxHelper, and the database-specific pieces come from DatabaseAttributes. The builders only
 * return text and do not run it. The constructor sets up the ordered table of version-to-version
 * upgrade steps. CreateSchema turns on row versioning and then creates the schema, inside a
 * transaction when the database can roll back schema changes.
 */
namespace Mivotor.Chromeleon.Data.Server
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.Common;
  using System.Globalization;
  using System.Linq;

  using Mivotor.Chromeleon.Data.Common;

  using log4net;

  internal partial class SchemaManager
  {
    #region Constants and Fields

    /// <summary>
    /// {0} is the quoted table name and {1} is the column list that CreateTableCommandText builds,
    /// one tab-indented definition per line, joined by ",\n".
    /// </summary>
    private const string CreateTableFormat = "CREATE TABLE {0}\n(\n{1}\n)\n";

    /// <summary>
    /// The slots are name, type, default clause and nullability. The default slot sits directly
    /// after the type because DefaultClause adds its own leading space or returns empty, so a
    /// column with no default reads "name type NULL".
    /// </summary>
    private const string ColumnFormat = "{0} {1}{2} {3}";

    /// <summary>
    /// Appends a length to the mapped type name, for example type name T with MaxLength 40 becomes
    /// "T(40)".
    /// </summary>
    private const string ColumnLengthFormat = "{0}({1})";

    private const string NullableClause = "NULL";

    private const string NotNullableClause = "NOT NULL";

    /// <summary>
    /// The default's name is built from the column name only, not the table name, and is passed as
    /// {1} to DatabaseAttributes.ColumnDefaultFormat.
    /// </summary>
    private const string DefaultNameFormat = "DF_{0}";

    /// <summary>
    /// Primary key names are "PK_" plus the table name, cut to 30 characters. The add, drop and
    /// page-lock builders apply the same cut so they all name the same constraint.
    /// </summary>
    private const string PrimaryKeyNameFormat = "PK_{0}";

    private const string AddPrimaryKeyFormat = "ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY ({2})";

    /// <summary>
    /// {0} is either UniqueClause, which carries its trailing space, or empty, giving "CREATE
    /// UNIQUE INDEX" or "CREATE INDEX".
    /// </summary>
    private const string CreateIndexFormat = "CREATE {0}INDEX {1} ON {2} ({3})";

    /// <summary>
    /// Appended after the key column list only when the database supports included non-key columns.
    /// </summary>
    private const string IndexNonKeyColumnsFormat = " INCLUDE ({0})";

    private const string UniqueClause = "UNIQUE ";

    /// <summary>
    /// AddForeignKeyCommandText fills {5} with String.Empty, so the statement ends right after the
    /// referenced column list.
    /// </summary>
    private const string AddForeignKeyFormat =
      "ALTER TABLE {0} ADD CONSTRAINT {1} FOREIGN KEY ({2}) REFERENCES {3} ({4}){5}";

    private const string DropPrimaryKeyFormat = "ALTER TABLE {0} DROP CONSTRAINT {1}";

    private const string DropForeignKeyFormat = "ALTER TABLE {0} DROP CONSTRAINT {1}";

    private const string AddColumnFormat = "ALTER TABLE {0} ADD {1}";

    private const string DropColumnFormat = "ALTER TABLE {0} DROP COLUMN {1}";

    /// <summary>
    /// Sets one column of every row to an expression, with no WHERE clause.
    /// </summary>
    private const string UpdateColumnFormat = "UPDATE {0} SET {1} = {2}";

    /// <summary>
    /// CopyColumnCommandText fills {2} with the old column's quoted name, so every row copies its
    /// own old value into the new column.
    /// </summary>
    private const string CopyColumnFormat = "UPDATE {0} SET {1} = {2}";

    private const int LongSqlTimeoutFactor = 20;

    private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(SchemaManager)));

    /// <summary>
    /// Set once in the constructor, which rejects null.
    /// </summary>
    private readonly CommandManager m_CommandManager;

    /// <summary>
    /// Each entry pairs a starting schema version with a target version and the method that moves
    /// the schema between them. Several entries share a target so that databases on different
    /// branches converge.
    /// </summary>
    private readonly UpgradeStep[] m_UpgradeSteps;

    /// <summary>
    /// Steps kept apart from the main chain. The single entry starts and ends at the same version.
    /// </summary>
    private readonly UpgradeStep[] m_SilentUpgradeSteps;

    private bool m_SkipCompatibilityRulesSchemaCheck;

    #endregion

    #region Constructor

    public SchemaManager(CommandManager commandManager)
    {
      // Fails at construction rather than on the first command that would use the manager.
      if (commandManager == null)
      {
        throw new ArgumentNullException("commandManager");
      }

      m_CommandManager = commandManager;

      m_UpgradeSteps = new UpgradeStep[]
        {
          // Upgrade from 7.0 to 7.1
          new UpgradeStep(new Version(7, 0, 0, 179), new Version(7, 1, 0, 560), Upgrade_7_0_0_179__7_1_0_560),
          new UpgradeStep(
            new Version(7, 1, 0, 538), new Version(7, 1, 0, 560), Upgrade_7_1_0_538__7_1_0_560),

          new UpgradeStep(new Version(7, 1, 0, 560), new Version(7, 1, 0, 632), Upgrade_7_1_0_560__7_1_0_632),
          new UpgradeStep(new Version(7, 1, 0, 632), new Version(7, 1, 0, 634), Upgrade_7_1_0_632__7_1_0_634),
          new UpgradeStep(new Version(7, 1, 0, 634), new Version(7, 1, 0, 657), Upgrade_7_1_0_634__7_1_0_657),
          new UpgradeStep(new Version(7, 1, 0, 657), new Version(7, 1, 0, 686), Upgrade_7_1_0_657__7_1_0_686),
          new UpgradeStep(new Version(7, 1, 0, 686), new Version(7, 1, 0, 753), Upgrade_7_1_0_686__7_1_0_753),
          new UpgradeStep(new Version(7, 1, 0, 753), new Version(7, 1, 0, 761), Upgrade_7_1_0_753__7_1_0_761),
          new UpgradeStep(new Version(7, 1, 0, 761), new Version(7, 1, 0, 780), Upgrade_7_1_0_761__7_1_0_780),
          new UpgradeStep(new Version(7, 1, 0, 780), new Version(7, 1, 0, 785), Upgrade_7_1_0_780__7_1_0_785),
          new UpgradeStep(new Version(7, 1, 0, 785), new Version(7, 1, 0, 803), Upgrade_7_1_0_785__7_1_0_803),
          new UpgradeStep(
            SchemaVersions.VersionWithSignatureUserData, 
            SchemaVersions.VersionWithLocalAndUtcDateTime, 
            UpgradeToUtcAndLocalTimes),
          new UpgradeStep(
            SchemaVersions.VersionWithLocalAndUtcDateTime, 
            SchemaVersions.VersionWithAdditionalSpectrumColumns, 
            UpgradeAddMissingSpectrumColumns),
          new UpgradeStep(
            SchemaVersions.VersionWithAdditionalSpectrumColumns, 
            SchemaVersions.VersionWithLastReportUpdateColumn, 
            UpgradeAddLastReportUpdateColumn),
          new UpgradeStep(
            SchemaVersions.VersionWithLastReportUpdateColumn, 
            SchemaVersions.VersionWithRefactoredTransactionColumns, 
            UpgradeRefactorTransactionReferences),
          new UpgradeStep(
            SchemaVersions.VersionWithRefactoredTransactionColumns, 
            SchemaVersions.VersionWithFixedApproveUserColumnName, 
            UpgradeFixApproveUserNameColumn),
          new UpgradeStep(
            SchemaVersions.VersionWithFixedApproveUserColumnName,
            SchemaVersions.VersionWithCompressedColumns,
            UpgradeAddCompressedColumns),
          new UpgradeStep(
            SchemaVersions.VersionWithCompressedAuditTrail,
            SchemaVersions.VersionWithCompressedColumns,
            UpgradeAddCompressedColumns),

          new UpgradeStep(
            SchemaVersions.VersionWithCompressedColumns,
            SchemaVersions.VersionWithSingleInjectionWorkflow,
            UpgradeSingleInjectionWorkflow),
          new UpgradeStep(
            SchemaVersions.VersionWithSingleInjectionWorkflow,
            SchemaVersions.VersionWithAuditTrailRelationIndex,
            UpgradeAddAuditTrailRelationIndex),
          new UpgradeStep(
            SchemaVersions.VersionWithAuditTrailRelationIndex,
            SchemaVersions.VersionWithInjectionGuid,
            UpgradeInjectionGuid),
          new UpgradeStep(
            SchemaVersions.VersionWithInjectionGuid,
            SchemaVersions.VersionWithMSRawItem,
            UpgradeAddMSRawItem),
            new UpgradeStep(
            SchemaVersions.VersionWithMSRawItem,
            SchemaVersions.VersionWithPreventionOfDatabaseLocks,
            UpgradePreventDatebaseLocks),
            new UpgradeStep(
            SchemaVersions.VersionWithPreventionOfDatabaseLocks,
            SchemaVersions.VersionWithProcessingMethodAdditionalData,
            UpgradeProcessingMethodAdditionalData),
            new UpgradeStep(
            SchemaVersions.VersionWithProcessingMethodAdditionalData,
            SchemaVersions.VersionWithSignalAdditionalData,
            UpgradeSignalAdditionalData),
            new UpgradeStep(
            SchemaVersions.VersionWithSignalAdditionalData,
            SchemaVersions.VersionWithSignalAdditionalDataAllow71,
            UpgradeSignalAdditionalDataAllow71),

            new UpgradeStep(
            SchemaVersions.VersionWithSignalAdditionalDataAllow71,
            SchemaVersions.VersionWithUnversionedAdditionalItemData,
            UpgradeItemUnversionedAdditionalData),

            new UpgradeStep(
            SchemaVersions.VersionWithUnversionedAdditionalItemData,
            SchemaVersions.VersionWithSampleIRC,
            UpgradeSampleIRC),

            new UpgradeStep(
            SchemaVersions.VersionWithSampleIRC,
            SchemaVersions.VersionWithInjectionGuidDefaultValue,
            UpgradeInjectionGuidDefaultValue),

            new UpgradeStep(
            SchemaVersions.VersionWithInjectionGuidDefaultValue,
            SchemaVersions.VersionWithInjectionGuidDefaultValueAllow71,
            UpgradeInjectionGuidDefaultValueAllow71),
            new UpgradeStep(
            SchemaVersions.VersionWithInjectionGuidDefaultValueAllow71,
            SchemaVersions.VersionWithDisabledLockEscalation,
            UpgradeDisableLockEscalation),
            new UpgradeStep(
            SchemaVersions.VersionWithDisabledLockEscalation,
            SchemaVersions.VersionWithLongCommentColumn,
            UpgradeLongCommentColumn),
            new UpgradeStep(
            SchemaVersions.VersionWithLongCommentColumn,
            SchemaVersions.VersionWithRowVersioning, 
            UpgradeEnableRowVersioning, 
            false),
            new UpgradeStep(
            SchemaVersions.VersionWithRowVersioning,
            SchemaVersions.VersionWithCacheData,
            UpgradeCacheDataColumn),
            new UpgradeStep(
            SchemaVersions.VersionWithCacheData,
            SchemaVersions.VersionWithCustomRawItem,
            UpgradeCustomRawItemTable),
            new UpgradeStep(
            SchemaVersions.VersionWithCustomRawItem,
            SchemaVersions.VersionWithWanReplicationV1,
            UpgradeWanReplicationV1),
            new UpgradeStep(
            SchemaVersions.VersionWithCustomRawItem73,
            SchemaVersions.VersionWithWanReplicationV1,
            UpgradeWanReplicationV1),
            new UpgradeStep(
            SchemaVersions.VersionWithWanReplicationV1,
            SchemaVersions.VersionWithWanReplication,
            UpgradeWanReplication),
            new UpgradeStep(
            SchemaVersions.VersionWithWanReplication73V1,
            SchemaVersions.VersionWithWanReplication,
            UpgradeWanReplication),
            new UpgradeStep(
            SchemaVersions.VersionWithWanReplication,
            SchemaVersions.VersionWithLongUrls,
            UpgradeLongUrls),
            new UpgradeStep(
            SchemaVersions.VersionWithWanReplication73,
            SchemaVersions.VersionWithLongUrls,
            UpgradeLongUrls),
            new UpgradeStep(
            SchemaVersions.VersionWithLongUrls,
            SchemaVersions.VersionWithDataAuditTrailDetails,
            UpgradeAuditTrailDetails),
            new UpgradeStep(
            SchemaVersions.VersionWithLongUrls73,
            SchemaVersions.VersionWithDataAuditTrailDetails,
            UpgradeAuditTrailDetails),
            new UpgradeStep(
            SchemaVersions.VersionWithDataAuditTrailDetails,
            SchemaVersions.VersionWithDeferredReplication,
            UpgradeDeferredReplication),
            new UpgradeStep(
            SchemaVersions.VersionWithDataAuditTrailDetails73,
            SchemaVersions.VersionWithDeferredReplication,
            UpgradeDeferredReplication),
            new UpgradeStep(
            SchemaVersions.VersionWithDeferredReplication,
            SchemaVersions.VersionWithImprovedInjectionQueryIndexes,
            UpgradeImprovedInjectionQueryIndexes),
            new UpgradeStep(
            SchemaVersions.VersionWithDeferredReplication73,
            SchemaVersions.VersionWithImprovedInjectionQueryIndexes,
            UpgradeImprovedInjectionQueryIndexes),
            new UpgradeStep(
            SchemaVersions.VersionWithImprovedInjectionQueryIndexes,
            SchemaVersions.VersionWithImprovedInjectionQueryIndexesV2,
            UpgradeImprovedInjectionQueryIndexesV2),
            new UpgradeStep(
            SchemaVersions.VersionWithImprovedInjectionQueryIndexes73,
            SchemaVersions.VersionWithImprovedInjectionQueryIndexesV2,
            UpgradeImprovedInjectionQueryIndexesV2),
            new UpgradeStep(
            SchemaVersions.VersionWithImprovedInjectionQueryIndexesV2,
            SchemaVersions.VersionWithRawFileHashing,
            UpgradeRawFileHashing),
            new UpgradeStep(
            SchemaVersions.VersionWithImprovedInjectionQueryIndexes73V2,
            SchemaVersions.VersionWithRawFileHashing,
            UpgradeRawFileHashing),
            new UpgradeStep(
            SchemaVersions.VersionWithRawFileHashing,
            SchemaVersions.VersionWithImprovedVersionIndexes,
            UpgradeVersionIndexes),
            new UpgradeStep(
            SchemaVersions.VersionWithRawFileHashing73,
            SchemaVersions.VersionWithImprovedVersionIndexes,
            UpgradeVersionIndexes),
            new UpgradeStep(
            SchemaVersions.VersionWithImprovedVersionIndexes,
            SchemaVersions.VersionWithDisabledLockEscalationOnLinkTable,
            UpgradeDisabledLockEscalationOnLinkTable),
            new UpgradeStep(
            SchemaVersions.VersionWithImprovedVersionIndexes73,
            SchemaVersions.VersionWithDisabledLockEscalationOnLinkTable,
            UpgradeDisabledLockEscalationOnLinkTable),
            new UpgradeStep(
            SchemaVersions.VersionWithDisabledLockEscalationOnLinkTable,
            SchemaVersions.VersionWithDisabledPageLocks,
            UpgradeDisabledPageLocks),
            new UpgradeStep(
            SchemaVersions.VersionWithDisabledLockEscalationOnLinkTable73,
            SchemaVersions.VersionWithDisabledPageLocks,
            UpgradeDisabledPageLocks)
        };

      m_SilentUpgradeSteps = new UpgradeStep[]
        {
          new UpgradeStep(new Version(7, 0, 0, 179), new Version(7, 0, 0, 179), SilentUpgrade_7_0_0_179)
        };
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Builds a full CREATE TABLE statement from the DataTable's columns. Each column is written
    /// with its real nullability and its default. Columns not used by the schema at RecentVersion
    /// are skipped, so a table with columns A and B where only A is current yields "CREATE TABLE
    /// t\n(\n\tA ...\n)\n".
    /// </summary>
    private string CreateTableCommandText(DataTable table)
    {
      if (table == null)
      {
        throw new ArgumentNullException("table");
      }

      string columns = String.Empty;

      foreach (DataColumn column in table.Columns)
      {
        // This filter keeps columns that belong to older or other schema versions out of newly
        // created tables.
        if (!DatabaseSchema.IsUsedBySchema(column, SchemaVersions.RecentVersion))
        {
          continue;
        }

        // The separator goes only between entries, so the last definition has no trailing comma.
        // If every column is skipped, the parentheses enclose an empty line.
        if (columns.Length != 0)
        {
          columns += ",\n";
        }

        columns += "\t" + ColumnCommandText(column, false, false, false);
      }

      return String.Format(CreateTableFormat, SyntaxHelper.GetQuotedTableName(table), columns);
    }

    /// <summary>
    /// Passes the unquoted TableName into the database-specific lock escalation template.
    /// </summary>
    private string DisableLockEscalationCommandText(DataTable table)
    {
      return String.Format(DatabaseAttributes.DisableLockEscalationFormat, table.TableName);
    }

    /// <summary>
    /// Derives the primary key name exactly as AddPrimaryKeyCommandText does, so the page-lock
    /// statement targets the constraint created there.
    /// </summary>
    private string DisallowPrimaryKeyPageLocksCommandText(DataTable table)
    {
      string primaryKeyName = String.Format(PrimaryKeyNameFormat, table.TableName);
      // For example, a 31-character table name gives a 34-character "PK_" name, which is cut to
      // its first 30 characters.
      if (primaryKeyName.Length > 30)
      {
        primaryKeyName = primaryKeyName.Substring(0, 30);
      }

      return DisallowPageLocksCommandText(table, primaryKeyName);
    }

    /// <summary>
    /// Uses the constraint's own name, which CreateUniqueIndexCommandText also uses as the index
    /// name.
    /// </summary>
    private string DisallowPageLocksCommandText(UniqueConstraint index)
      => DisallowPageLocksCommandText(index.Table, index.ConstraintName);

    private string DisallowPageLocksCommandText(DataIndex index) 
      => DisallowPageLocksCommandText(index.Table, index.IndexName);

    /// <summary>
    /// The format receives the index name first and the table name second, and neither is quoted
    /// here.
    /// </summary>
    private string DisallowPageLocksCommandText(DataTable table, string indexName)
    {
      return String.Format(DatabaseAttributes.DisallowIndexPageLocksFormat, indexName, table.TableName);
    }

    /// <summary>
    /// Emits ALTER TABLE ... ADD CONSTRAINT ... PRIMARY KEY with the columns in table.PrimaryKey
    /// order. An empty PrimaryKey array yields an empty column list "()".
    /// </summary>
    private string AddPrimaryKeyCommandText(DataTable table)
    {
      if (table == null)
      {
        throw new ArgumentNullException("table");
      }

      // The cut to 30 characters must match DropPrimaryKeyCommandText and
      // DisallowPrimaryKeyPageLocksCommandText, or later statements would name a different
      // constraint.
      string constraintName = String.Format(PrimaryKeyNameFormat, table.TableName);
      if (constraintName.Length > 30)
      {
        constraintName = constraintName.Substring(0, 30);
      }

      string columns = String.Empty;

      foreach (DataColumn column in table.PrimaryKey)
      {
        if (columns.Length != 0)
        {
          columns += ", ";
        }

        columns += SyntaxHelper.GetQuotedColumnName(column);
      }

      return String.Format(
        AddPrimaryKeyFormat,
        SyntaxHelper.GetQuotedTableName(table),
        SyntaxHelper.GetQuotedIdentifier(constraintName),
        columns);
    }

    /// <summary>
    /// Expresses a UniqueConstraint as a CREATE UNIQUE INDEX named after the constraint, not as a
    /// table constraint. Columns keep the constraint's order.
    /// </summary>
    private string CreateUniqueIndexCommandText(UniqueConstraint constraint)
    {
      if (constraint == null)
      {
        throw new ArgumentNullException("constraint");
      }

      string columns = String.Empty;

      foreach (DataColumn column in constraint.Columns)
      {
        if (columns.Length != 0)
        {
          columns += ", ";
        }

        columns += SyntaxHelper.GetQuotedColumnName(column);
      }

      return String.Format(
        CreateIndexFormat, 
        UniqueClause, 
        SyntaxHelper.GetQuotedIdentifier(constraint.ConstraintName), 
        SyntaxHelper.GetQuotedTableName(constraint.Table), 
        columns);
    }

    /// <summary>
    /// Builds a FOREIGN KEY constraint by pairing child and parent columns by position, Columns[i]
    /// with RelatedColumns[i].
    /// </summary>
    private string AddForeignKeyCommandText(ForeignKeyConstraint constraint)
    {
      if (constraint == null)
      {
        throw new ArgumentNullException("constraint");
      }

      string childColumns = String.Empty;
      string parentColumns = String.Empty;

      // For child columns (A, B) referencing (X, Y), the lists become "A", "B" and "X", "Y", with
      // both separators added on the same iterations so the positions stay aligned.
      for (var i = 0; i < constraint.Columns.Length; i++)
      {
        if (i > 0)
        {
          childColumns += ", ";
          parentColumns += ", ";
        }

        childColumns += SyntaxHelper.GetQuotedColumnName(constraint.Columns[i]);
        parentColumns += SyntaxHelper.GetQuotedColumnName(constraint.RelatedColumns[i]);
      }

      return String.Format(
        AddForeignKeyFormat, 
        SyntaxHelper.GetQuotedTableName(constraint.Table), 
        SyntaxHelper.GetQuotedIdentifier(constraint.ConstraintName), 
        childColumns, 
        SyntaxHelper.GetQuotedTableName(constraint.RelatedTable), 
        parentColumns,
        String.Empty);
    }

    /// <summary>
    /// Builds a non-unique index. Key columns come first. Non-key columns become an INCLUDE list
    /// when the database supports one, become extra key columns when it does not and the index opts
    /// in, and are left out otherwise.
    /// </summary>
    private string CreateIndexCommandText(DataIndex index)
    {
      if (index == null)
      {
        throw new ArgumentNullException("index");
      }

      var columns = string.Empty;

      IEnumerable<DataColumn> allColumns = index.KeyColumns;
      // When included columns are unsupported and UseNonKeyAsKeyColumnsIfUnsupported is set, the
      // non-key columns are appended after the key columns. For example, key (A) and non-key (B)
      // give the key list (A, B).
      if (!DatabaseAttributes.CanIncludeAdditionalColumnsInIndex && index.UseNonKeyAsKeyColumnsIfUnsupported)
      {
        allColumns = allColumns.Concat(index.NonKeyColumns);
      }

      foreach (DataColumn column in allColumns)
      {
        if (columns.Length != 0)
        {
          columns += ", ";
        }

        columns += SyntaxHelper.GetQuotedColumnName(column);
      }

      var sql = String.Format(
          CreateIndexFormat,
          string.Empty,
          SyntaxHelper.GetQuotedIdentifier(index.IndexName),
          SyntaxHelper.GetQuotedTableName(index.Table),
          columns);

      // This test mirrors the one above, so non-key columns never appear both as key columns and
      // as included columns.
      if (DatabaseAttributes.CanIncludeAdditionalColumnsInIndex && index.NonKeyColumns.Length > 0)
      {
        var inclusions = string.Empty;
        foreach (var col in index.NonKeyColumns)
        {
          if (inclusions.Length != 0)
          {
            inclusions += ", ";
          }

          inclusions += SyntaxHelper.GetQuotedColumnName(col);
        }

        sql += string.Format(
          IndexNonKeyColumnsFormat,  // " INCLUDE ({0})";
          inclusions);
      }

      return sql;
    }

    /// <summary>
    /// Builds one "name type default nullability" definition. forceNullable makes the column NULL
    /// regardless of AllowDBNull, ignoreDefault drops the default clause, and ignoreNullable leaves
    /// out both NULL and NOT NULL.
    /// </summary>
    private string ColumnCommandText(
      DataColumn column, 
      bool forceNullable, 
      bool ignoreDefault,
      bool ignoreNullable)
    {
      if (column == null)
      {
        throw new ArgumentNullException("column");
      }

      // The base type name comes from the column's type mapping, and a length is added only for
      // strings and byte arrays.
      string typeName = TypeInformation.GetTypeMapping(column).CreateName;

      Type type = column.DataType;
      // A MaxLength of -1 is DataColumn's value for no limit, so no length is written and the
      // mapped type name stands alone.
      if (type == typeof(string) || type == typeof(byte[]))
      {
        if (column.MaxLength != -1)
        {
          typeName = String.Format(ColumnLengthFormat, typeName, column.MaxLength);
        }
      }

      bool nullable;

      // On databases that store empty strings as NULL, a NOT NULL string column would reject empty
      // values, so string columns are always declared NULL there. This takes priority over both
      // forceNullable and AllowDBNull.
      if (type == typeof(string) && DatabaseAttributes.HandlesEmptyStringAsNull)
      {
        nullable = true;
      }
      else if (forceNullable)
      {
        nullable = true;
      }
      else
      {
        nullable = column.AllowDBNull;
      }

      // With ignoreNullable the slot stays empty, and the result ends in a space after the type or
      // default.
      string nullability = string.Empty;
      if (!ignoreNullable)
      {
        nullability = nullable ? NullableClause : NotNullableClause;
      }

      // The default is taken from the column's DefaultValue unless the caller suppresses it.
      string defaultClause = ignoreDefault ? string.Empty : DefaultClause(column);

      return String.Format(
        ColumnFormat, SyntaxHelper.GetQuotedColumnName(column), typeName, defaultClause, nullability);
    }

    /// <summary>
    /// Returns " " followed by the database-specific default syntax, or an empty string when the
    /// column has no usable default.
    /// </summary>
    private string DefaultClause(DataColumn column)
    {
      if (column == null)
      {
        throw new ArgumentNullException("column");
      }

      string clause = string.Empty;

      // DataColumn reports a missing default as DBNull, and both null and DBNull produce no
      // clause.
      if (column.DefaultValue != null && column.DefaultValue != DBNull.Value)
      {
        bool quote = column.DataType == typeof(string);

        if (quote &&
          DatabaseAttributes.DatabaseSystem == DatabaseSystem.Oracle &&
          String.IsNullOrEmpty((string)column.DefaultValue))
        {
          // Oracle treats empty strings as NULL values.
          // Because of this, additional NOT NULLs would not be checked and upgraded
          // correctly by the SchemaManager. Hence this disables setting these defaults.
          return String.Empty;
        }

        // Invariant culture keeps numbers database-readable regardless of machine locale, for
        // example 1.5 rather than "1,5". Only string defaults are wrapped in single quotes.
        string defaultValue = String.Format(CultureInfo.InvariantCulture, quote ? "'{0}'" : "{0}",
                                            column.DefaultValue);
        // The same "DF_" name is produced for the same column name in any table.
        var defaultName = String.Format(DefaultNameFormat, column.ColumnName);

        clause = " " + String.Format(DatabaseAttributes.ColumnDefaultFormat, defaultValue, defaultName);
      }

      return clause;
    }

    /// <summary>
    /// Wraps a column definition in the database's ALTER COLUMN syntax. Defaults are left out when
    /// the database cannot change them this way, and those then go through
    /// AlterColumnDefaultCommandText.
    /// </summary>
    private string AlterColumnCommandText(DataColumn column, bool ignoreNullable = false)
    {
      if (column == null)
      {
        throw new ArgumentNullException("column");
      }

      bool ignoreDefaults = !DatabaseAttributes.CanAlterColumnDefaults;

      return String.Format(
        DatabaseAttributes.AlterColumnFormat,
        SyntaxHelper.GetQuotedTableName(column.Table),
        ColumnCommandText(column, false, ignoreDefaults, ignoreNullable));
    }

    /// <summary>
    /// Changes only the default. When DefaultClause returns empty, the format receives an empty
    /// clause.
    /// </summary>
    private string AlterColumnDefaultCommandText(DataColumn column)
    {
      if (column == null)
      {
        throw new ArgumentNullException("column");
      }

      string defaultClause = DefaultClause(column);

      return String.Format(
        DatabaseAttributes.AlterColumnDefaultFormat, 
        SyntaxHelper.GetQuotedTableName(column.Table), 
        SyntaxHelper.GetQuotedColumnName(column), 
        defaultClause);
    }

    /// <summary>
    /// Works from a table name alone, so it can drop a key without a DataTable for that table.
    /// </summary>
    private string DropPrimaryKeyCommandText(string tableName)
    {
      if (tableName == null)
      {
        throw new ArgumentNullException("tableName");
      }

      // The table name is quoted for the table reference; the "PK_" constraint name is cut to 30
      // characters as when the key was added.
      string constraintName = String.Format(PrimaryKeyNameFormat, tableName);
      if (constraintName.Length > 30)
      {
        constraintName = constraintName.Substring(0, 30);
      }

      return String.Format(
        DropPrimaryKeyFormat,
        SyntaxHelper.GetQuotedIdentifier(tableName),
        SyntaxHelper.GetQuotedIdentifier(constraintName));
    }

    /// <summary>
    /// Both names are quoted as given. No "PK_"-style prefix or length cut is applied to foreign
    /// key names.
    /// </summary>
    private string DropForeignKeyCommandText(string tableName, string constraintName)
    {
      if (tableName == null)
      {
        throw new ArgumentNullException("tableName");
      }

      if (constraintName == null)
      {
        throw new ArgumentNullException("constraintName");
      }

      return String.Format(
        DropForeignKeyFormat, 
        SyntaxHelper.GetQuotedIdentifier(tableName), 
        SyntaxHelper.GetQuotedIdentifier(constraintName));
    }

    // The column as the current reference schema declares it.
    private string AddColumnCommandText(string tableName, string columnName, bool forceNullable = false)
      => AddColumnCommandText(DatabaseSchema.ReferenceSchema.DataSet.Tables[tableName].Columns[columnName], forceNullable);

    /// <summary>
    /// Adds one column to an existing table. With forceNullable the column is declared NULL even
    /// when AllowDBNull is false, while its default clause is still emitted.
    /// </summary>
    private string AddColumnCommandText(DataColumn column, bool forceNullable)
    {
      if (column == null)
      {
        throw new ArgumentNullException("column");
      }

      return String.Format(
        AddColumnFormat, 
        SyntaxHelper.GetQuotedTableName(column.Table), 
        ColumnCommandText(column, forceNullable, false, false));
    }

    /// <summary>
    /// Both table and column are quoted as passed, so the names must match the database spelling.
    /// </summary>
    private string DropColumnCommandText(string tableName, string columnName)
    {
      if (tableName == null)
      {
        throw new ArgumentNullException("tableName");
      }

      if (columnName == null)
      {
        throw new ArgumentNullException("columnName");
      }

      return String.Format(
        DropColumnFormat, 
        SyntaxHelper.GetQuotedIdentifier(tableName), 
        SyntaxHelper.GetQuotedIdentifier(columnName));
    }

    /// <summary>
    /// The database-specific drop format receives the index name first and the table name second.
    /// </summary>
    private string DropIndexCommandText(string tableName, string indexName)
    {
      if (tableName == null)
      {
        throw new ArgumentNullException("tableName");
      }

      if (indexName == null)
      {
        throw new ArgumentNullException("indexName");
      }

      return String.Format(
        DatabaseAttributes.DropIndexFormat,
        SyntaxHelper.GetQuotedIdentifier(indexName),
        SyntaxHelper.GetQuotedIdentifier(tableName));
    }

    /// <summary>
    /// Produces "UPDATE t SET new = old", copying each row's value between two columns of the same
    /// table.
    /// </summary>
    private string CopyColumnCommandText(DataColumn newColumn, DataColumn oldColumn)
    {
      if (newColumn == null)
      {
        throw new ArgumentNullException("newColumn");
      }

      if (oldColumn == null)
      {
        throw new ArgumentNullException("oldColumn");
      }

      // The two columns must come from the same DataTable instance, because the statement names
      // only one table.
      if (newColumn.Table != oldColumn.Table)
      {
        throw new ArgumentException();
      }

      string tableName = SyntaxHelper.GetQuotedTableName(newColumn.Table);
      string newName = SyntaxHelper.GetQuotedColumnName(newColumn);
      string oldName = SyntaxHelper.GetQuotedColumnName(oldColumn);

      return String.Format(CopyColumnFormat, tableName, newName, oldName);
    }

    /// <summary>
    /// Row versioning is enabled first. The schema is then created inside a transaction when the
    /// database can roll back schema changes, and without one otherwise. Any failure is logged with
    /// the connection id and rethrown.
    /// </summary>
    public void CreateSchema()
    {
      try
      {
        Log.InfoFormat("[{0}] CreateSchema", ConnectionManager.ConnectionId);

        // This runs before the transaction begins, so a later rollback does not undo it.
        EnableRowVersioning();

        if (DatabaseAttributes.CanRollbackSchemaChanges)
        {
          ConnectionManager.BeginTransaction();

          try
          {
            CreateDatabaseSchema();

            ConnectionManager.Commit();
          }
          catch (Exception)
          {
            // Rolls back the partial schema, then rethrows the original exception for the outer
            // handler to log.
            ConnectionManager.Rollback();

            throw;
          }
        }
        else
        {
          // Without rollback support, any changes made before a failure stay in the database.
          CreateDatabaseSchema();
        }
      }
      catch (Exception ex)
      {
        // The outer handler also catches failures from EnableRowVersioning and BeginTransaction,
        // and rethrows after logging.
        Log.Error(String.Format("[{0}] CreateSchema", ConnectionManager.ConnectionId), ex);

        throw;
      }
    }
    #endregion
  }
}
