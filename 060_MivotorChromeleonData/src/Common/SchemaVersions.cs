using System;

namespace Mivotor.Chromeleon.Data.Common {
  /// <summary>
  /// Known schema and server assembly release numbers, used to decide which upgrade steps and
  /// features apply. Several names share one value because the same release brought all of those
  /// changes.
  /// </summary>
  public class SchemaVersions {
    /// <summary>
    /// Entries are not kept in numeric order. For example, VersionWithCompressedColumns
    /// (7.1.1.1034) comes after Version72Base, so compare values rather than relying on their
    /// position in the list.
    /// </summary>
    public static readonly Version Version70Final = new Version("7.0.0.179");

    /// <summary>Version 7.1.0 without hotfixes with new tables.</summary>
    public static readonly Version VersionWithSstTable = new Version("7.1.0.560");

    /// <summary>Database version which added a new compatibility table.</summary>
    public static readonly Version VersionWithCompatibilityTable =
      VersionWithSstTable;

    /// <summary>Database version which added an additional column to the version table.</summary>
    public static readonly Version VersionWithTypeVersion = VersionWithSstTable;

    /// <summary>
    /// A version which added an additional column to the signal instance table.
    /// </summary>
    public static readonly Version VersionWithSpectralFieldDetectorType =
      VersionWithSstTable;

    /// <summary>
    /// Database version which added an new column to the sample plan table. 
    /// </summary>
    public static readonly Version VersionWithQueryPreferredChannel =
      VersionWithSstTable;

    /// <summary>
    /// Database version which added an new column to the sample plan table. 
    /// </summary>
    public static readonly Version VersionWithSequenceOriginalProcedure =
      VersionWithSstTable;

    /// <summary>
    /// Database version which added an new generic comment column to the version table. 
    /// </summary>
    public static readonly Version VersionWithGeneralComment = VersionWithSstTable;

    /// <summary>
    /// Database version which added a time zone offset column for the inject time.
    /// </summary>
    public static readonly Version VersionWithInjectTimeTimeZoneOffset =
      VersionWithSstTable;

    /// <summary>
    /// Database version which added electronic report fields.
    /// </summary>
    public static readonly Version VersionWithElectronicReport = new Version("7.1.0.632");

    /// <summary>
    /// Database version with the schema compatible with oracle.
    /// </summary>
    public static readonly Version VersionOracleCompatible = new Version("7.1.0.634");

    /// <summary>
    /// Database version which added electronic signatures.
    /// </summary>
    public static readonly Version VersionWithElectronicSignature = new Version("7.1.0.657");

    /// <summary>
    /// Database version supporting file redirection.
    /// </summary>
    public static readonly Version VersionWithRedirectInfo = new Version("7.1.0.686");

    /// <summary>
    /// Version supporting <see cref="CJStoredObject"/>.IsSstObject.
    /// </summary>
    public static readonly Version VersionWithSstItemType = new Version("7.1.0.753");

    /// <summary>
    /// Version supporting copied objects.
    /// </summary>
    public static readonly Version VersionWithCopiedId = new Version("7.1.0.761");

    /// <summary>
    /// Version supporting hash value columns.
    /// </summary>
    public static readonly Version VersionWithHashValues = new Version("7.1.0.780");

    /// <summary>
    /// Version supporting hash value columns for unversioned instances.
    /// </summary>
    public static readonly Version VersionWithUnversionedHashValues =
      new Version("7.1.0.785");

    /// <summary>
    /// Version supporting signature user data.
    /// </summary>
    public static readonly Version VersionWithSignatureUserData = new Version("7.1.0.803");

    /// <summary>
    /// Database version which added UTC datetime columns.
    /// </summary>
    public static readonly Version VersionWithLocalAndUtcDateTime =
      new Version("7.1.0.814");

    /// <summary>
    /// Database version which added additional columns to the spectrum table.
    /// </summary>
    public static readonly Version VersionWithAdditionalSpectrumColumns =
      new Version("7.1.0.825");

    /// <summary>
    /// Database version which added a new column to the sample plan table.
    /// </summary>
    public static readonly Version VersionWithLastReportUpdateColumn =
      new Version("7.1.0.832");

    /// <summary>
    /// Database version which refactored the transaction number columns.
    /// </summary>
    public static readonly Version VersionWithRefactoredTransactionColumns =
      new Version("7.1.0.844");

    /// <summary>
    /// Database version which fixed the name of the "user name column" of approve signature.
    /// </summary>
    public static readonly Version VersionWithFixedApproveUserColumnName =
      new Version("7.1.0.855");

    // Version 7.1.0 bugfix branch
    public static readonly Version Version71SR0 = new Version("7.1.0.898");

    /// <summary>
    /// Database version which allows new compressed audit trail storage. 
    /// </summary>
    public static readonly Version VersionWithCompressedAuditTrail =
      new Version("7.1.1.1010");

    /// <summary>
    /// Database version which allows new signal format. 
    /// </summary>
    public static readonly Version VersionWithNewSignalFormat =
      VersionWithCompressedAuditTrail;

    /// <summary>
    /// Version of server/proxy assemblies with the support for new compressed audit trail format.
    /// </summary>
    internal static readonly Version AssemblyVersionWithCompressedAuditTrail =
      new Version("7.1.1.1031");

    /// <summary>
    /// Base of the 7.2.0 numbering. Entries below with a 7.1.x number belong to the 7.1 branch even
    /// though they appear after this one.
    /// </summary>
    public static readonly Version Version72Base = new Version("7.2.0.0");

    /// <summary>
    /// Version of server/proxy assemblies with the support for new compressed audit trail format.
    /// </summary>
    internal static readonly Version AssemblyVersionWithCompressedAuditTrail_7_2 =
      new Version("7.2.0.2025");

    /// <summary>
    /// Version of server/proxy assemblies with the support for GetSignalInfo command.
    /// </summary>
    internal static readonly Version AssemblyVersionWithGetSignalInfoCommand =
      new Version("7.2.0.2105");

    /// <summary>
    /// Version of server/proxy assemblies with the support for GetSignalInfo command.
    /// </summary>
    internal static readonly Version AssemblyVersionWithGetSignalInfoCommand_7_1 =
      new Version("7.1.1.1046");

    /// <summary>
    /// Database version which allows new compressed column storage. 
    /// </summary>
    public static readonly Version VersionWithCompressedColumns =
      new Version("7.1.1.1034");

    /// <summary>
    /// Database version which allows workflows with single injections.
    /// </summary>
    public static readonly Version VersionWithSingleInjectionWorkflow =
      new Version("7.1.1.1042");

    /// <summary>
    /// Database version which allows Chromeleon 6 data point encoding in signal
    /// items.
    /// </summary>
    public static readonly Version VersionWithChromeleon6DataPointEncoding =
      new Version("7.1.1.1042");

    // Legacy name for the version which added "Chromeleon 6" data point encoding
    public static readonly Version VersionWithCompressedPointEncoding =
      VersionWithSingleInjectionWorkflow;

    /// <summary>
    /// Server version which implements default values when the linked
    /// Injection is missing for new signal items.
    /// </summary>
    public static readonly Version VersionWithSingleInjectionWorkflow_7_2 =
      new Version("7.2.0.2098");

    /// <summary>
    /// Database version which add an index on the audit trail relation table.
    /// </summary>
    public static readonly Version VersionWithAuditTrailRelationIndex =
      new Version("7.1.1.1118");

    /// <summary>
    /// Database version for Chromeleon 7.1 SR1.
    /// </summary>
    public static readonly Version Version71SR1 = new Version("7.1.1.1127");

    /// <summary>
    /// Database version for Chromeleon 7.1 SR1 Multi-User, hotfix a.
    /// </summary>
    public static readonly Version Version71SR1MUa = new Version("7.1.1.1220");

    /// <summary>
    /// Database version for Chromeleon 7.1 SR2.
    /// </summary>
    public static readonly Version Version71SR2 = new Version("7.1.2.1478");

    // Database version for Chromeleon 7.2 SR0
    public static readonly Version Version72SR0 = new Version("7.2.0.3765");

    /// <summary>
    /// Version 7.2.0 branch which added injection GUIDs.
    /// </summary>
    public static readonly Version VersionWithInjectionGuid = new Version("7.2.0.2301");

    /// <summary>
    /// Version 7.2.0 branch which added MSRaw items.
    /// </summary>
    public static readonly Version VersionWithMSRawItem = new Version("7.2.0.2303");

    /// <summary>
    /// Version of server/proxy assemblies with the support for MS commands.
    /// </summary>
    public static readonly Version AssemblyVersionWithMSCommands =
      new Version("7.2.0.2349");

    /// <summary>
    /// Version 7.2.0 branch which added various infrastructure to prevent locks with multiple users.
    /// </summary>
    public static readonly Version VersionWithPreventionOfDatabaseLocks =
      new Version("7.2.0.2306");

    /// <summary>
    /// Version 7.2.0 branch which added statistic table to raw data.
    /// </summary>
    public static readonly Version AssemblyVersionWithRawDataStatistic =
      new Version("7.2.0.2336");

    /// <summary>
    /// Version 7.2.2 branch which added the extraction of scan statistics.
    /// </summary>
    public static readonly Version AssemblyVersionWithExtractScanStatistics = new Version("7.2.2.2");

    /// <summary>
    /// Version 7.2.0 branch which added additional data for processing method.
    /// </summary>
    public static readonly Version VersionWithProcessingMethodAdditionalData =
      new Version("7.2.0.2343");

    /// <summary>
    /// Version 7.2.0 branch which added additional data for signals.
    /// </summary>
    public static readonly Version VersionWithSignalAdditionalData =
      new Version("7.2.0.2344");

    /// <summary>
    /// Version 7.2.0 allowing previously released 7.1.0 databases.
    /// </summary>
    public static readonly Version VersionWithSignalAdditionalDataAllow71 =
      new Version("7.2.0.2345");

    /// <summary>
    /// Version 7.2.0 branch which added some support for unversioned additional item data.
    /// </summary>
    public static readonly Version VersionWithUnversionedAdditionalItemData =
      new Version("7.2.0.2604");

    /// <summary>
    /// Version 7.2.0 branch which added support for sample IRCs.
    /// </summary>
    public static readonly Version VersionWithSampleIRC = new Version("7.2.0.2605");

    /// <summary>
    /// Version 7.2.0 branch which added default values for the injection GUID column.
    /// </summary>
    public static readonly Version VersionWithInjectionGuidDefaultValue =
      new Version("7.2.0.2636");

    /// <summary>
    /// Version 7.2.0 branch which added default values for the injection GUID column.
    /// </summary>
    public static readonly Version VersionWithInjectionGuidDefaultValueAllow71 =
      new Version("7.2.0.2648");

    /// <summary>
    /// Version 7.2.0 branch which disables lock escalation.
    /// </summary>
    public static readonly Version VersionWithDisabledLockEscalation =
      new Version("7.2.0.3158");

    /// <summary>
    /// Version 7.2.0 branch which makes the comment column of processing methods NVARCHAR(4000).
    /// </summary>
    public static readonly Version VersionWithLongCommentColumn = new Version("7.2.0.3469");

    /// <summary>
    /// Version 7.2.0 branch which enables row versioning if it is missing.
    /// </summary>
    public static readonly Version VersionWithRowVersioning = new Version("7.2.0.3479");

    /// <summary>
    /// Version 7.2.0 branch which fixes the hashes of 7.1 databases to make Actable queries work.
    /// </summary>
    public static readonly Version Version72FieldsHashFix = new Version("7.2.0.3766");

    // Database version for Chromeleon 7.2 SR1 build BASE
    public static readonly Version Version72SR1Base = new Version("7.2.1.0");

    /// <summary>
    /// Version 7.2.1 branch which adds binary cache data to signals and additional item data.
    /// </summary>
    public static readonly Version VersionWithCacheData = new Version("7.2.1.3");

    // Database version for Chromeleon 7.2 SR2 build BASE
    public static readonly Version Version72SR2Base = new Version("7.2.2.0");

    /// <summary>
    /// Version 7.2.2 branch supporting CustomRawItem.
    /// </summary>
    public static readonly Version VersionWithCustomRawItem = new Version("7.2.2.2");

    /// <summary>
    /// Version 7.2.2 branch that server behaves like 7.3.0 supporting CustomRawItem.
    /// </summary>
    public static readonly Version VersionWithCustomRawItem73 = new Version("7.3.0.4");

    // Database version for Chromeleon 7.2 SR3 build BASE
    public static readonly Version Version72SR3Base = new Version("7.2.3.0");

    /// <summary>
    /// Version 7.2.3 branch which allows absolute linking to files.
    /// </summary>
    public static readonly Version VersionWithAbsoluteLinking = new Version("7.2.3.0");

    /// <summary>
    /// Version 7.2.3 branch which supports WAN replication with odd and even numbers for the same object.
    /// </summary>
    public static readonly Version VersionWithWanReplicationV1 = new Version("7.2.3.2");

    /// <summary>
    /// Version 7.2.3 branch which supports WAN replication with unique numbers.
    /// </summary>
    public static readonly Version VersionWithWanReplication = new Version("7.2.3.3");

    /// <summary>
    /// Version 7.2.3 branch which adds support for very long URLs (FILEREFS).
    /// </summary>
    public static readonly Version VersionWithLongUrls = new Version("7.2.3.4");

    /// <summary>
    /// Version 7.2.5 branch which adds details to the data audit trail.
    /// </summary>
    public static readonly Version VersionWithDataAuditTrailDetails = new Version("7.2.5.3");

    /// <summary>
    /// Version 7.2.5 branch which adds deferred replication.
    /// </summary>
    public static readonly Version VersionWithDeferredReplication = new Version("7.2.5.4");

    /// <summary>
    /// Version 7.2.5 branch which improves indexes on injection query columns.
    /// </summary>
    public static readonly Version VersionWithImprovedInjectionQueryIndexes =
      new Version("7.2.5.5");

    /// <summary>
    /// Version 7.2.5 branch which further improves indexes on injection query columns.
    /// </summary>
    public static readonly Version VersionWithImprovedInjectionQueryIndexesV2 =
      new Version("7.2.5.6");

    /// <summary>
    /// Version 7.2.5 branch which adds indexes to extract MS peaks and spectra.
    /// </summary>
    public static readonly Version VersionWithExtractMSSignals = new Version("7.2.5.7");

    /// <summary>
    /// Version 7.2.5 branch which adds signals hash option.
    /// </summary>
    public static readonly Version VersionWithRawFileHashing = new Version("7.2.5.8");

    /// <summary>
    /// Version 7.2.5 branch which adds average scan indexes.
    /// </summary>
    public static readonly Version VersionWithExtractAverageScan = new Version("7.2.5.10");

    /// <summary>
    /// Version 7.2.5 branch which adds improved save command item order.
    /// </summary>
    public static readonly Version VersionWithImprovedSaveCommandItemOrder =
      new Version("7.2.5.11");

    /// <summary>
    /// Version 7.2.5 branch which adds version indexes.
    /// </summary>
    public static readonly Version VersionWithImprovedVersionIndexes = new Version("7.2.5.12");

    /// <summary>
    /// Version 7.2.5 branch which disabled lock escalation for Link table.
    /// </summary>
    public static readonly Version VersionWithDisabledLockEscalationOnLinkTable =
      new Version("7.2.5.13");

    /// <summary>
    /// Version 7.2.5 branch which disables page locks for some specific tables.
    /// </summary>
    public static readonly Version VersionWithDisabledPageLocks = new Version("7.2.5.14");

    // Database version for Chromeleon 7.3.0 build BASE
    public static readonly Version Version73Base = new Version("7.3.0.0");

    /// <summary>
    /// Version 7.3.0 release which supports single number replication,
    /// improved fragmented replication support, and truncated signal replication.
    /// </summary>
    public static readonly Version VersionWithWanReplication73V1 = new Version("7.3.0.5");

    /// <summary>
    /// Version 7.3.0 release which supports dual number replication,
    /// improved fragmented replication support, and truncated signal replication.
    /// </summary>
    public static readonly Version VersionWithWanReplication73 = new Version("7.3.0.6");

    /// <summary>
    /// Version 7.3.0 branch which adds support for very long URLs (FILEREFS).
    /// </summary>
    public static readonly Version VersionWithLongUrls73 = new Version("7.3.0.7");

    /// <summary>
    /// Version 7.3.0 branch which adds the ability to append additional details and
    /// redirected files to the data audit trail.
    /// </summary>
    public static readonly Version VersionWithDataAuditTrailDetails73 =
      new Version("7.3.0.9");

    /// <summary>
    /// Version 7.3.0 branch which adds the ability to defer replication until the injection is replicated.
    /// </summary>
    public static readonly Version VersionWithDeferredReplication73 =
      new Version("7.3.0.10");

    /// <summary>
    /// Version 7.3.0 branch which improves indexes on injection query columns.
    /// </summary>
    public static readonly Version VersionWithImprovedInjectionQueryIndexes73 =
      new Version("7.3.0.11");

    /// <summary>
    /// Version 7.3.0 branch which further improves indexes on injection query columns.
    /// </summary>
    public static readonly Version VersionWithImprovedInjectionQueryIndexes73V2 =
      new Version("7.3.0.12");

    /// <summary>
    /// Version 7.3.0 branch which adds indexes to extract MS peaks and spectra.
    /// </summary>
    public static readonly Version VersionWithExtractMSSignals73 =
      new Version("7.3.0.13");

    /// <summary>
    /// Version 7.3.0 branch which adds signals hash option.
    /// </summary>
    public static readonly Version VersionWithRawFileHashing73 =
      new Version("7.3.0.14");

    /// <summary>
    /// Version 7.3.0 branch which adds improved save command item order.
    /// </summary>
    public static readonly Version VersionWithImprovedSaveCommandItemOrder73 =
      new Version("7.3.0.15");

    /// <summary>
    /// Version 7.3.0 branch which adds average scan indexes.
    /// </summary>
    public static readonly Version VersionWithExtractAverageScan73 = new Version("7.3.0.16");
    /// <summary>
    /// Version 7.3.0 branch which adds version indexes.
    /// </summary>
    public static readonly Version VersionWithImprovedVersionIndexes73 = new Version("7.3.0.17");

    /// <summary>
    /// Version 7.3.0 branch which disabled lock escalation for Link table.
    /// </summary>
    public static readonly Version VersionWithDisabledLockEscalationOnLinkTable73 =
      new Version("7.3.0.18");

    /// <summary>
    /// Version 7.3.0 branch which disables page locks for some specific tables.
    /// </summary>
    public static readonly Version VersionWithDisabledPageLocks73 = new Version("7.3.0.19");

    public static readonly Version RecentVersion = VersionWithDisabledPageLocks;
  }
}
