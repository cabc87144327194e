/*
 * Declares every table of the server's reference schema in a static constructor that runs once,
 * before DatabaseSchema is first used. Each block adds a table to ReferenceDataSet and keeps its
 * columns in static fields, then sets the primary key and adds foreign keys, unique constraints
 * and DataIndex entries in Indices. ExtendedProperties carry schema-version tags:
 * MinimumSchemaVersionPropertyKey gives the version a table or column first belongs to, and
 * RecalledSchemaVersionPropertyKey the version at which it is retired. Renamed columns pair one
 * tag of each kind at the same version. Blocks must stay in this order, because foreign keys read
 * column fields and PrimaryKey arrays of tables declared earlier, which are still null or empty
 * before their block runs. Lookup tables are filled from enums only at the end, after every table
 * and key exists.
 */
using System;
using System.Data;

using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Creates the database schema and declares its tables.
	/// </summary>
	internal static partial class DatabaseSchema
	{
		/// <summary>
		/// C# runs this static constructor once, before the first access to any static member of
		/// DatabaseSchema. If it throws, for example on a duplicate column name or on a foreign key
		/// built from a column field that is still null, every later use of the type fails with a
		/// TypeInitializationException for the rest of the process.
		/// </summary>
		static DatabaseSchema()
		{
			#region Prepare schema

			// Created first, ahead of every ReferenceDataSet.AddTable call in the rest of the
			// constructor.
			ReferenceSchema = new Schema("REFERENCE");

			#endregion

			#region Create tables

			#region Static (not versioned) tables

			#region CD_OBJECTTYPE table declaration /type can be determined through the table name using enum ItemTypeId (UI.xsd)/

			// Lookup table keyed by the integer value of ItemTypeId. Its rows are added only at
			// the end of this constructor, in the CD_OBJECTTYPE fill loop, after every table that
			// points at it has been declared.
			ItemTypeTable = ReferenceDataSet.AddTable("CD_OBJECTTYPE");

			// TYPE holds the enum's integer value. It is the column referenced by CJ_VERSION.TYPE,
			// CR_ITEM_ORDER.CHILD_TYPE, CJ_TYPE_DEFINITION.ITEM_TYPE and
			// CR_ITEM_AUDITTRAIL.ITEM_TYPE, so this block must stay ahead of all four.
			ItemTypeTypeColumn = ItemTypeTable.AddColumn("TYPE", typeof(int));
			// NAME receives the "I"-prefixed member name built in the fill loop at the bottom of
			// the constructor.
			ItemTypeNameColumn = ItemTypeTable.AddColumn("NAME", typeof(string), false, 32);

			ItemTypeTable.SetPrimaryKey(ItemTypeTypeColumn);

			#endregion //CD_OBJECTTYPE table declaration

			#region CD_SAMPLETYPE table declaration /sample type/

			// Lookup for SampleType values: it is filled from the enum at the end, plus one extra
			// row, -1 "Any". Both CJ_SAMPLE.SAMPLE_TYPE and CJ_DETECTION_SETTING.SAMPLE_TYPE
			// reference its TYPE column.
			SampleTypeTable = ReferenceDataSet.AddTable("CD_SAMPLETYPE");

			SampleTypeTypeColumn = SampleTypeTable.AddColumn("TYPE", typeof(int));
			SampleTypeNameColumn = SampleTypeTable.AddColumn("NAME", typeof(string), false, 16);

			SampleTypeTable.SetPrimaryKey(SampleTypeTypeColumn);

			#endregion //CD_SAMPLETYPE table declaration

			#region CD_SAMPLESTATUS table declaration /status of a sample/

			// The fields are named InjectionStatus, but the table is declared as CD_SAMPLESTATUS
			// with a STATUS key. It is filled from the InjectionStatus enum and is the target of
			// CJ_SAMPLE.SAMPLE_STATUS through InjectionSampleStatusColumn.
			InjectionStatusTable = ReferenceDataSet.AddTable("CD_SAMPLESTATUS");

			InjectionStatusStatusColumn = InjectionStatusTable.AddColumn("STATUS", typeof(int));
			InjectionStatusNameColumn = InjectionStatusTable.AddColumn("NAME", typeof(string), false, 16);

			InjectionStatusTable.SetPrimaryKey(InjectionStatusStatusColumn);

			#endregion //CD_SAMPLESTATUS table declaration

			#region CD_LINK_TYPE table declaration /type can be determined through the table name using enum Mivotor.Chromeleon.Data.Common.LinkType (DataInterfaces.xsd)/

			// Filled from LinkType at the end. CR_LINKED_ITEM.LINK_TYPE has a Rule.None foreign
			// key to this TYPE column, so a link's type has to be one of those enum values.
			LinkTypeTable = ReferenceDataSet.AddTable("CD_LINK_TYPE");

			LinkTypeTypeColumn = LinkTypeTable.AddColumn("TYPE", typeof(int));
			LinkTypeDescriptionColumn = LinkTypeTable.AddColumn("DESCRIPTION", typeof(string), false, 64);

			LinkTypeTable.SetPrimaryKey(LinkTypeTypeColumn);

			#endregion //CD_LINK_TYPE table declaration

			#region CD_LINK_USAGE table declaration /type can be determined through the table name using enum Mivotor.Chromeleon.Data.Common.LinkUsage (DataServerInterfaces.xsd)/

			// Filled from LinkUsage. LINKUSAGE is referenced by CR_LINKED_ITEM.LINK_USAGE, which
			// is also the second column of that table's primary key.
			LinkUsageTable = ReferenceDataSet.AddTable("CD_LINK_USAGE");

			LinkUsageLinkUsageColumn = LinkUsageTable.AddColumn("LINKUSAGE", typeof(int));
			LinkUsageDescriptionColumn = LinkUsageTable.AddColumn("DESCRIPTION", typeof(string), false, 64);

			LinkUsageTable.SetPrimaryKey(LinkUsageLinkUsageColumn);

			#endregion //CD_LINK_USAGE table declaration

			#region CD_DATA_TYPE table declaration /type can be determined through the table name using enum ValueTypeId/

			// Filled from ValueTypeId. CJ_TYPE_DEFINITION.DATA_TYPE and CR_CUSTOM_VALUE.DATA_TYPE
			// both point at DATA_TYPE here, so a custom property's definition and its stored
			// values draw on the same set of data types.
			DataTypeTable = ReferenceDataSet.AddTable("CD_DATA_TYPE");

			DataTypeDataTypeColumn = DataTypeTable.AddColumn("DATA_TYPE", typeof(int));
			DataTypeNameColumn = DataTypeTable.AddColumn("NAME", typeof(string), false, 32);

			DataTypeTable.SetPrimaryKey(DataTypeDataTypeColumn);

			#endregion //CD_DATA_TYPE table declaration

			#region CD_IDENTITY_TYPE table declaration /type can be determined through the table name using enum Mivotor.Chromeleon.Data.Common.IdentityType/

			// Filled from IdentityType. It is declared before CT_IDENTITY because FK_IDENTITY_TYPE
			// reads IdentityTypeTypeColumn, and that field is null until this block has run.
			IdentityTypeTable = ReferenceDataSet.AddTable("CD_IDENTITY_TYPE");

			IdentityTypeTypeColumn = IdentityTypeTable.AddColumn("IDENTITY_TYPE", typeof(int));
			IdentityTypeNameColumn = IdentityTypeTable.AddColumn("NAME", typeof(string), false, 16);

			IdentityTypeTable.SetPrimaryKey(IdentityTypeTypeColumn);

			#endregion //CD_IDENTITY_TYPE table declaration

			#region CD_ACCESS_CONTROL_TYPE table declaration /type can be determined through the table name using enum Mivotor.Chromeleon.Common.UserManagement.AccessControl.AccessControlEntryType/

			// Filled from AccessControlEntryType, which comes from the AccessControl namespace
			// imported at the top of the file. CR_ACCESS_CONTROL_ENTRY.ACCESS_CONTROL_TYPE
			// references this key.
			AccessControlTypeTable = ReferenceDataSet.AddTable("CD_ACCESS_CONTROL_TYPE");

			AccessControlTypeTypeColumn = AccessControlTypeTable.AddColumn("ACCESS_CONTROL_TYPE", typeof(int));
			AccessControlTypeNameColumn = AccessControlTypeTable.AddColumn("NAME", typeof(string), false, 16);

			AccessControlTypeTable.SetPrimaryKey(AccessControlTypeTypeColumn);

			#endregion //CD_ACCESS_CONTROL_TYPE table declaration

			#region CT_CONSECUTIVE_NUMBER table declaration

			// Keyed by CATEGORY alone, so there is at most one LAST_VALUE counter per category
			// string. The counter is a long, like the transaction numbers.
			ConsecutiveNumberTable = ReferenceDataSet.AddTable("CT_CONSECUTIVE_NUMBER");

			ConsecutiveNumberCategoryColumn = ConsecutiveNumberTable.AddColumn("CATEGORY", typeof(string), false, 255);
			ConsecutiveNumberLastValueColumn = ConsecutiveNumberTable.AddColumn("LAST_VALUE", typeof(long));

			ConsecutiveNumberTable.SetPrimaryKey(ConsecutiveNumberCategoryColumn);

			#endregion //CT_CONSECUTIVE_NUMBER table declaration

			#region CT_LOCK table declaration

			// Keyed by PATH, so at most one row, and with it one TRANSACTION_ID, exists per path.
			// No foreign key in this file is declared from this TRANSACTION_ID to CT_TRANSACTION.
			LockTable = ReferenceDataSet.AddTable("CT_LOCK");

			LockPathColumn = LockTable.AddColumn("PATH", typeof(string), false, 255);
			LockTransactionIdColumn = LockTable.AddColumn("TRANSACTION_ID", typeof(Guid));

			LockTable.SetPrimaryKey(LockPathColumn);

			#endregion //CT_LOCK table declaration

			#region CT_COMPATIBILITY table declaration

			// Only table in this constructor declared without SetPrimaryKey. Its PrimaryKey array
			// therefore stays empty, and no foreign key below targets it.
			CompatibilityTable = ReferenceDataSet.AddTable("CT_COMPATIBILITY");

			CompatibilityRuleTypeColumn = CompatibilityTable.AddColumn("RULE_TYPE", typeof(int));
			CompatibilityRuleDefinitionColumn = CompatibilityTable.AddColumn("RULE_DEFINITION", typeof(string));

			#endregion //CT_COMPATIBILITY table declaration

			#region CT_IDENTITY table declaration

			// Identity rows are keyed by IDENTITY_ID. Their IDENTITY_TYPE must match a
			// CD_IDENTITY_TYPE row through FK_IDENTITY_TYPE.
			IdentityTable = ReferenceDataSet.AddTable("CT_IDENTITY");

			IdentityTypeColumn = IdentityTable.AddColumn("IDENTITY_TYPE", typeof(int));
			// IDENTITY_ID is the column referenced by CT_TRANSACTION.USER_ID,
			// CJ_SEQUENCE.REDIRECT_USER and CR_ACCESS_CONTROL_ENTRY.IDENTITY_ID, which is why
			// CT_IDENTITY is declared before all three.
			IdentityIdColumn = IdentityTable.AddColumn("IDENTITY_ID", typeof(Guid));
			IdentityNameColumn = IdentityTable.AddColumn("IDENTITY_NAME", typeof(string), false, 64);

			IdentityTable.SetPrimaryKey(IdentityIdColumn);

			// AddForeignKey takes the referenced column first and the referencing column second,
			// here CD_IDENTITY_TYPE.IDENTITY_TYPE, then CT_IDENTITY.IDENTITY_TYPE. Every call in
			// this file keeps that order, and the Rule.None overload only inserts the rule before
			// the two columns.
			IdentityTable.AddForeignKey("FK_IDENTITY_TYPE", IdentityTypeTypeColumn, IdentityTypeColumn);

			#endregion //CT_IDENTITY table declaration

			#region CT_ROLE table declaration

			// Roles are keyed by ROLE_ID. Within this file only CR_ACCESS_CONTROL_ENTRY.ROLE_ID
			// references them.
			RoleTable = ReferenceDataSet.AddTable("CT_ROLE");

			RoleIdColumn = RoleTable.AddColumn("ROLE_ID", typeof(Guid));
			RoleNameColumn = RoleTable.AddColumn("ROLE_NAME", typeof(string), false, 64);

			RoleTable.SetPrimaryKey(RoleIdColumn);

			#endregion //CT_ROLE table declaration

			#region CT_TRANSACTION table declaration

			// Transaction table. Its TRANSACTION_ID is the target of the *_TXN_ID foreign keys on
			// CT_OBJECT, CJ_VERSION, CJ_LOGICAL_VERSION, CJ_SAMPLE, CJ_ELECTRONICREPORT,
			// CR_ITEM_AUDITTRAIL and CJ_ELECTRONIC_SIGNATURE, so it has to be declared before
			// them.
			TransactionTable = ReferenceDataSet.AddTable("CT_TRANSACTION");

			TransactionIdColumn = TransactionTable.AddColumn("TRANSACTION_ID", typeof(Guid));
			// No foreign key in this file points at TRANSACTION_NO. Constrained links to a
			// transaction all go through the Guid TRANSACTION_ID, while the *_TXN_NO columns
			// elsewhere hold the number without a constraint. Both columns get an index in Indices
			// below.
			TransactionNumberColumn = TransactionTable.AddColumn("TRANSACTION_NO", typeof(long));
			TransactionDataSourceNameColumn = TransactionTable.AddColumn("DATASOURCE_NAME", typeof(string), false, 128);
			TransactionStartTimeColumn = TransactionTable.AddColumn("START_TIME", typeof(DateTime));
			TransactionStartTimeLocalColumn = TransactionTable.AddColumn("START_TIME_LOCAL", typeof(DateTime));
			// START_TIME_LOCAL starts at VersionWithLocalAndUtcDateTime, the same version that
			// recalls TIMEZONE_OFFSET below. The two tags split the version range between the
			// offset column and the local-time column.
			TransactionStartTimeLocalColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithLocalAndUtcDateTime);
			TransactionDurationColumn = TransactionTable.AddColumn("DURATION", typeof(double));
			TransactionUserIdColumn = TransactionTable.AddColumn("USER_ID", typeof(Guid));
			TransactionClientComputerColumn = TransactionTable.AddColumn("CLIENT_COMPUTER", typeof(string), false, 128);
			TransactionCommentColumn = TransactionTable.AddColumn("COMMENT", typeof(string), false, 255);
			TransactionTimeZoneOffsetColumn = TransactionTable.AddColumn("TIMEZONE_OFFSET", typeof(int));
			// The column stays declared after its recall version so that schemas older than
			// VersionWithLocalAndUtcDateTime are still fully described. CJ_AUDITTRAIL repeats the
			// same pairing.
			TransactionTimeZoneOffsetColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithLocalAndUtcDateTime);

			TransactionTable.SetPrimaryKey(TransactionIdColumn);

			// USER_ID must name a CT_IDENTITY row. This uses the two-column overload, not the
			// Rule.None one that the foreign keys into CD_* lookup tables mostly use.
			TransactionTable.AddForeignKey("FK_TRANSACTION_IDENTITY", IdentityIdColumn, TransactionUserIdColumn);

			// Indices is a list kept apart from the DataTable constraints: a DataIndex is added
			// there, not to TransactionTable. This table gets one single-column index on
			// START_TIME and one on TRANSACTION_NO.
			Indices.Add(new DataIndex("IX_TRANSACTION_START_TIME", TransactionStartTimeColumn));
			Indices.Add(new DataIndex("IX_TRANSACTION_NO", TransactionNumberColumn));

			#endregion //CT_TRANSACTION table declaration

			#region CR_REPLICATION_TRANSACTION table declaration

			// One row per replicated transaction. TRANSACTION_ID is both this table's primary key
			// and a foreign key to CT_TRANSACTION, so the table extends CT_TRANSACTION one to one.
			ReplicationTransactionTable = ReferenceDataSet.AddTable("CR_REPLICATION_TRANSACTION");
			// The whole table has the minimum VersionWithWanReplicationV1, and its two Guid
			// columns repeat that tag. ORDER_NO and DEFERRED carry their own minimums,
			// VersionWithWanReplication and VersionWithDeferredReplication.
			ReplicationTransactionTable.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithWanReplicationV1);

			ReplicationTransactionIdColumn = ReplicationTransactionTable.AddColumn("TRANSACTION_ID", typeof(Guid));
			ReplicationTransactionIdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithWanReplicationV1);
			ReplicationSourceItemIdColumn = ReplicationTransactionTable.AddColumn("SOURCE_ITEM_ID", typeof(Guid));
			ReplicationSourceItemIdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithWanReplicationV1);
			ReplicationOrderNoColumn = ReplicationTransactionTable.AddColumn("ORDER_NO", typeof(int));
			ReplicationOrderNoColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithWanReplication);
			ReplicationDeferredColumn = ReplicationTransactionTable.AddColumn("DEFERRED", typeof(bool), true);
			ReplicationDeferredColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithDeferredReplication);

			ReplicationTransactionTable.SetPrimaryKey(ReplicationTransactionIdColumn);

			ReplicationTransactionTable.AddForeignKey("FK_REPLICATION_TRANSACTION", TransactionIdColumn, ReplicationTransactionIdColumn);
			// IX_REPLICATION_ORDER makes (SOURCE_ITEM_ID, ORDER_NO) unique. Source item S may have
			// order numbers 1, 2 and 3 on three transactions, but a second transaction with S and
			// 2 collides.
			ReplicationTransactionTable.AddUniqueConstraint("IX_REPLICATION_ORDER", ReplicationSourceItemIdColumn, ReplicationOrderNoColumn);

			#endregion //CR_REPLICATION_TRANSACTION table declaration

			#region CT_OBJECT table declaration

			// One row per item, regardless of how many versions it has. CJ_VERSION, CR_ITEM_ORDER,
			// CJ_LOGICAL_VERSION, CJ_CONTAINER, CJ_DATASOURCE, CR_LINKED_ITEM targets,
			// CR_AUDITTRAIL_ITEM and CR_ACCESS_CONTROL_ENTRY all point at its ID.
			ItemTable = ReferenceDataSet.AddTable("CT_OBJECT");
			// Table-level flags live in ExtendedProperties, next to the version tags.
			// DisallowPageLocksPropertyKey is set here and on CJ_VERSION, CJ_SAMPLE, CJ_SPECTRUM,
			// CJ_CHROMATOGRAM, CR_LINKED_ITEM, CR_AUDITTRAIL_ITEM and the three CJ_VERSION unique
			// constraints.
			ItemTable.ExtendedProperties.Add(DisallowPageLocksPropertyKey, true);

			ItemIdColumn = ItemTable.AddColumn("ID", typeof(Guid));
			ItemCreateTransactionIdColumn = ItemTable.AddColumn("CREATE_TXN_ID", typeof(Guid));
			// CREATE_TXN_ID and LAST_UPDATE_TXN_ID both start at
			// VersionWithRefactoredTransactionColumns. Each gets a Rule.None foreign key to
			// CT_TRANSACTION at the end of this block.
			ItemCreateTransactionIdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRefactoredTransactionColumns);
			ItemLastUpdateTransactionIdColumn = ItemTable.AddColumn("LAST_UPDATE_TXN_ID", typeof(Guid));
			ItemLastUpdateTransactionIdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRefactoredTransactionColumns);
			// LAST_UPDATE_TXN_NO and LAST_ITEM_UPDATE_TXN_NO carry no version tag, unlike the Guid
			// transaction columns around them, and no foreign key.
			ItemLastUpdateTransactionNumberColumn = ItemTable.AddColumn("LAST_UPDATE_TXN_NO", typeof(long));
			ItemLastItemUpdateTransactionNumberColumn = ItemTable.AddColumn("LAST_ITEM_UPDATE_TXN_NO", typeof(long));
			//Database schema version 8.00.1009 (Versions.VersionWithElectronicReport and higher),
			//empty string for child state caching is no longer supported
			//also, explicit nulls are no longer written to the database server
			ChildInfoColumn = ItemTable.AddColumn("CHILD_INFO", typeof(string), true);
			// VersionWithElectronicReport is also the table-level minimum of CJ_ELECTRONICREPORT
			// and CJ_ELECTRONICINJECTIONREPORT, so CHILD_INFO arrives in the same schema version
			// as those tables.
			ChildInfoColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithElectronicReport);
			ItemHashColumn = ItemTable.AddColumn("ITEM_HASH", typeof(byte[]), true);
			// This ITEM_HASH needs VersionWithUnversionedHashValues, a different constant from the
			// VersionWithHashValues that gates CJ_VERSION.ITEM_HASH and DATA_HASH.
			ItemHashColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithUnversionedHashValues);

			//unreleased columns
			ItemCreateTransactionNumberColumn = ItemTable.AddColumn("CREATE_TXN_NO", typeof(long));
			// CREATE_TXN_NO is recalled at the same version that introduces CREATE_TXN_ID above,
			// so it describes only the older schemas.
			ItemCreateTransactionNumberColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithRefactoredTransactionColumns);

			ItemUnversionedAdditionalDataColumn = ItemTable.AddColumn("ADDITIONAL_ITEM_DATA", typeof(byte[]), true);
			// Additional data is kept on the item row itself, which has no versions, under its own
			// minimum version.
			ItemUnversionedAdditionalDataColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithUnversionedAdditionalItemData);

			CacheDataColumn = ItemTable.AddColumn("CACHE_DATA", typeof(byte[]), true);
			// CACHE_DATA is another blob on the item row, with its own minimum,
			// VersionWithCacheData.
			CacheDataColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithCacheData);

			// Rule.None is System.Data.Rule.None. Both transaction links of CT_OBJECT use this
			// overload, while links between items, such as FK_VERSION_OBJECT, use the overload
			// without a rule.
			ItemTable.AddForeignKey("FK_CREATETXN_TXNID", Rule.None, TransactionIdColumn, ItemCreateTransactionIdColumn);
			ItemTable.AddForeignKey("FK_LASTUPDATETXN_TXNID", Rule.None, TransactionIdColumn, ItemLastUpdateTransactionIdColumn);

			// Set after the foreign keys in this block, whereas most tables set the key first. No
			// call in this block reads ItemTable.PrimaryKey, but CJ_CONTAINER and CJ_DATASOURCE
			// do, so it must be set before those blocks run.
			ItemTable.SetPrimaryKey(ItemIdColumn);

			//No indices yet

			#endregion //CT_OBJECT table declaration

			#region CJ_VERSION table declaration

			VersionTable = ReferenceDataSet.AddTable("CJ_VERSION");
			// CJ_VERSION gets both lock flags, as do CJ_SPECTRUM, CR_LINKED_ITEM and
			// CR_AUDITTRAIL_ITEM.
			VersionTable.ExtendedProperties.Add(DisableLockEscalationPropertyKey, true);
			VersionTable.ExtendedProperties.Add(DisallowPageLocksPropertyKey, true);

			// VERSION_ID is the key that every per-version class table below, such as CJ_SEQUENCE
			// and CJ_SAMPLE, reuses as its own ID through a foreign key from
			// VersionTable.PrimaryKey. CR_LINKED_ITEM, CJ_TYPE_DEFINITION and CR_CUSTOM_VALUE
			// reference it too.
			VersionIdColumn = VersionTable.AddColumn("VERSION_ID", typeof(Guid));
			// Ties the version to its CT_OBJECT row. Nothing here makes VERSION_OBJECT_ID unique,
			// so one object can have many rows, told apart by their transaction numbers in
			// IX_VERSION_OBJID_TXNNOS.
			VersionItemIdColumn = VersionTable.AddColumn("VERSION_OBJECT_ID", typeof(Guid));
			// Declared with 23 as the fourth argument, the same as CJ_DATASOURCE.SCHEMA_VERSION.
			VersionTypeVersionColumn = VersionTable.AddColumn("ITEM_TYPE_VERSION", typeof(string), false, 23);
			VersionCreateTransactionNumberColumn = VersionTable.AddColumn("VERSION_CREATE_TXN_NO", typeof(long));
			VersionInvalidateTransactionNumberColumn = VersionTable.AddColumn("VERSION_INVALIDATE_TXN_NO", typeof(long));
			// VERSION_LAST_SIBLINGS_TXN_NO is the second column of all three unique constraints
			// below. That is what lets sibling rows with equal names or ids coexist when this
			// number differs.
			VersionLastSiblingsTransactionNumberColumn = VersionTable.AddColumn("VERSION_LAST_SIBLINGS_TXN_NO", typeof(long));
			//Backwards compatibility: In versions prior to 8.0, the versioning columns of the transaction table were
			//the transaction id, not the number.
			//Version-to-version upgrades are impossible (access would have to change from a static reference to a function
			//if any number of transactions are allowed). So we do the next best thing: We use additional columns to create
			//the proper foreign keys in the new version, at the cost of a slight performance penalty when creating new versions 
			VersionCreateTransactionIdColumn = VersionTable.AddColumn("VERSION_CREATE_TXN_ID", typeof(Guid));
			// Carries VersionWithRefactoredTransactionColumns, the same minimum as the *_TXN_ID
			// columns of CT_OBJECT and CJ_LOGICAL_VERSION. Its Rule.None foreign key to
			// CT_TRANSACTION is added after the unique constraints.
			VersionCreateTransactionIdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRefactoredTransactionColumns);
			VersionInvalidateTransactionIdColumn = VersionTable.AddColumn("VERSION_INVALIDATE_TXN_ID", typeof(Guid));
			VersionInvalidateTransactionIdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRefactoredTransactionColumns);
			VersionDisplaySettingsColumn = VersionTable.AddColumn("DISPLAY_SETTINGS", typeof(byte[]), true);
			VersionExtensionDataColumn = VersionTable.AddColumn("EXTENSION_DATA", typeof(byte[]), true);
			// EXTENSION_DATA shares VersionWithSingleInjectionWorkflow with
			// CJ_SAMPLE.LOCKED_STATUS and LOCK_TXN_ID.
			VersionExtensionDataColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithSingleInjectionWorkflow);
			VersionCommentColumn = VersionTable.AddColumn("COMMENT", typeof(string), false, 1024);
			// COMMENT starts at VersionWithGeneralComment. That is the version at which the TITLE,
			// COMMENT or DESCRIPTION columns of CJ_SEQUENCE, CJ_SAMPLE, CJ_PROCESSINGMETHOD,
			// CJ_INSTRUMENTMETHOD, CJ_SPECTRALIBRARY, CJ_SPECTRUM, CJ_PROCEDURE,
			// CJ_SEQUENCE_DEFINITION and CJ_PEAKIDENTIFICATION are recalled.
			VersionCommentColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithGeneralComment);
			VersionDataHashColumn = VersionTable.AddColumn("DATA_HASH", typeof(byte[]), true);
			VersionDataHashColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithHashValues);
			VersionItemHashColumn = VersionTable.AddColumn("ITEM_HASH", typeof(byte[]), true);
			// DATA_HASH and ITEM_HASH share VersionWithHashValues with
			// CJ_LOGICAL_VERSION.VERSION_HASH.
			VersionItemHashColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithHashValues);
			VersionNameColumn = VersionTable.AddColumn("NAME", typeof(string), false, 128);
			// UNIQUE_NAME, not NAME, is the column in IX_VERSION_NAME_TYPE_PARENT, so the
			// uniqueness of names among siblings is checked on UNIQUE_NAME.
			VersionUniqueNameColumn = VersionTable.AddColumn("UNIQUE_NAME", typeof(string), false, 128);
			// TYPE has a Rule.None foreign key to CD_OBJECTTYPE. It also appears in two of the
			// three sibling constraints.
			VersionTypeColumn = VersionTable.AddColumn("TYPE", typeof(int));
			// PARENT_ID references CT_OBJECT.ID, an item rather than a version, through
			// FK_VERSION_PARENTOBJECT.
			VersionParentIdColumn = VersionTable.AddColumn("PARENT_ID", typeof(Guid));
			// RELATIVE_ID is an int that has to be unique among siblings through
			// IX_VERSION_RELID_TYPE_PARENT.
			VersionRelativeIdColumn = VersionTable.AddColumn("RELATIVE_ID", typeof(int));
			VersionCopiedIdColumn = VersionTable.AddColumn("COPIED_ID", typeof(Guid));
			// COPIED_ID shares VersionWithCopiedId with the *_COPIED_ID columns of
			// CJ_CALIBRATION_SETTING.
			VersionCopiedIdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithCopiedId);
			// PARENT_RELATION_TYPE is the last column of all three sibling constraints, so the
			// same name, relative id or copied id may repeat under one parent when the relation
			// type differs.
			VersionParentRelationTypeColumn = VersionTable.AddColumn("PARENT_RELATION_TYPE", typeof(int));

			VersionTable.SetPrimaryKey(VersionIdColumn);

			// Every version must belong to an existing CT_OBJECT row. This key and the PARENT_ID
			// key on the next lines both need CT_OBJECT to be declared first.
			VersionTable.AddForeignKey("FK_VERSION_OBJECT", ItemIdColumn, VersionItemIdColumn);
			//this is a 'downwards' FK but we add it to ensure referential integrity in case our code has a bug
			VersionTable.AddForeignKey("FK_VERSION_PARENTOBJECT", ItemIdColumn, VersionParentIdColumn);
			// Every TYPE value must match a row added to CD_OBJECTTYPE at the end of the
			// constructor. ItemTypeId.UnknownEnumValue gets no row there, so there is nothing for
			// it to reference.
			VersionTable.AddForeignKey("FK_VERSION_OBJECTTYPE", Rule.None, ItemTypeTypeColumn, VersionTypeColumn);
			//Make sure that there can only be one version at a time with the same path (for multi version item types),
			//the same relative id  under a common parent
			//(for item types than may be freely copied or a combination of both). For item types that may not be freely
			//copied there is a separate FK that ensures uniqueness in conjunction with CJ_VERSION.COPIED_ID. ***This rule MUST be
			//maintained in the server code, since we cannot create an enum containing all contained item types to a given 
			//parent at compile time.
			var versionUniqueNameConstraint = VersionTable.AddUniqueConstraint(
				"IX_VERSION_NAME_TYPE_PARENT", VersionParentIdColumn,
				VersionLastSiblingsTransactionNumberColumn,
				VersionUniqueNameColumn, VersionTypeColumn, VersionParentRelationTypeColumn);
			// The constraint covers (PARENT_ID, VERSION_LAST_SIBLINGS_TXN_NO, UNIQUE_NAME, TYPE,
			// PARENT_RELATION_TYPE). Two versions under parent P named "a", with type T and
			// relation R, collide only when their sibling transaction numbers are equal: 5 and 5
			// clash, while 5 and 7 may coexist. AddUniqueConstraint returns the constraint, which
			// gets the page-lock flag.
			versionUniqueNameConstraint.ExtendedProperties.Add(DisallowPageLocksPropertyKey, true);

			var versionIdConstraint = VersionTable.AddUniqueConstraint(
				"IX_VERSION_RELID_TYPE_PARENT", VersionParentIdColumn,
				VersionLastSiblingsTransactionNumberColumn,
				VersionRelativeIdColumn, VersionTypeColumn, VersionParentRelationTypeColumn);
			// Same shape, with RELATIVE_ID in place of UNIQUE_NAME. Children of one type and
			// relation under one parent need distinct relative ids within one
			// VERSION_LAST_SIBLINGS_TXN_NO.
			versionIdConstraint.ExtendedProperties.Add(DisallowPageLocksPropertyKey, true);

			//since we need to add existing parent objects to objects that we copy in order to be able to paste them
			//into other parents, the parent's item id might not be unique anymore, so we 
			//need to ensure uniqueness here
			var versionCopiedIdConstraint = VersionTable.AddUniqueConstraint(
				"IX_VERSION_COPIEDID_PARENT", VersionParentIdColumn,
				VersionLastSiblingsTransactionNumberColumn,
				VersionCopiedIdColumn, VersionParentRelationTypeColumn);
			// Leaves out TYPE, so a COPIED_ID may appear only once per parent, relation and
			// sibling transaction number, whatever the item type.
			versionCopiedIdConstraint.ExtendedProperties.Add(DisallowPageLocksPropertyKey, true);

			// Rule.None foreign keys from both Guid transaction columns. The matching *_TXN_NO
			// columns stay without a constraint.
			VersionTable.AddForeignKey("FK_VERSION_CREATETXN_TXNID", Rule.None, TransactionIdColumn, VersionCreateTransactionIdColumn);
			VersionTable.AddForeignKey("FK_VERSION_INVALIDATETXN_TXNID", Rule.None, TransactionIdColumn, VersionInvalidateTransactionIdColumn);

			//All of the below indices are necessary to maintain good performance with SQL Server in large databases
			Indices.Add(new DataIndex("IX_VERSION_OBJID_TXNNOS", new DataColumn[] 
				{ VersionItemIdColumn, VersionInvalidateTransactionNumberColumn, VersionCreateTransactionNumberColumn}, true));
			// The first index leads with VERSION_OBJECT_ID and this one with PARENT_ID, each
			// followed by the invalidate and create numbers. This one adds TYPE as a fourth
			// column, and both pass true as their last argument.
			Indices.Add(new DataIndex("IX_VERSION_PARENT_TXNNOS_TYPE", new DataColumn[]
				{ VersionParentIdColumn, VersionInvalidateTransactionNumberColumn, VersionCreateTransactionNumberColumn, VersionTypeColumn }, true));

			#endregion //CJ_VERSION table declaration

			#region CR_ITEM_ORDER table declaration

			// Ordered child lists: one row per child position under a parent. The create and
			// invalidate transaction numbers are stored as VALID_TXN_NO and INVALID_TXN_NO.
			ItemOrderTable = ReferenceDataSet.AddTable("CR_ITEM_ORDER");

			ItemOrderParentIdColumn = ItemOrderTable.AddColumn("PARENT_ID", typeof(Guid));
			ItemOrderChildIdColumn = ItemOrderTable.AddColumn("CHILD_ID", typeof(Guid));
			ItemOrderSequentialNumberColumn = ItemOrderTable.AddColumn("SEQUENTIAL_NUMBER", typeof(int));
			ItemOrderChildTypeColumn = ItemOrderTable.AddColumn("CHILD_TYPE", typeof(int));
			ItemOrderRelationColumn = ItemOrderTable.AddColumn("RELATION_TYPE", typeof(int));
			// VALID_TXN_NO is part of the primary key. Parent P, position 3, child type T and
			// relation R can therefore have one row created in transaction 10 and another in
			// transaction 12 without a key collision.
			ItemOrderCreateTransactionNumberColumn = ItemOrderTable.AddColumn("VALID_TXN_NO", typeof(long));
			ItemOrderInvalidateTransactionNumberColumn = ItemOrderTable.AddColumn("INVALID_TXN_NO", typeof(long));

			//There can be only one child with a given position under a given parent of a given type and
			//relationship
			//we do not really need a fk for the next part of the primary key - it just ensures referential
			//integrity in 
			//the case of a bug in our code
			ItemOrderTable.SetPrimaryKey(ItemOrderParentIdColumn,
				ItemOrderSequentialNumberColumn, ItemOrderChildTypeColumn, ItemOrderRelationColumn, ItemOrderCreateTransactionNumberColumn);

			// Parent and child both point at CT_OBJECT.ID, not at CJ_VERSION, so an order row
			// names items rather than particular versions.
			ItemOrderTable.AddForeignKey("FK_ORDER_PARENT", ItemIdColumn, ItemOrderParentIdColumn);
			//allow no children without corresponding objects
			ItemOrderTable.AddForeignKey("FK_ORDER_CHILD", ItemIdColumn, ItemOrderChildIdColumn);
			//this part is purely for sanity checks - we're only inserting rows of the 
			//child combinations that are allowed by enum ItemOrderChildType
			//if this reference could not be maintained, it would mean a bug, since we provide
			//this enum type to the client code
			ItemOrderTable.AddForeignKey("FK_ORDER_CHILD_TYPE", Rule.None, ItemTypeTypeColumn, ItemOrderChildTypeColumn);

			// Indexes the two transaction numbers, with CHILD_ID and SEQUENTIAL_NUMBER passed as a
			// second column array.
			Indices.Add(new DataIndex("IX_ITEMORDER_TXNNOS",
				new DataColumn[] { ItemOrderInvalidateTransactionNumberColumn, ItemOrderCreateTransactionNumberColumn },
				new DataColumn[] { ItemOrderChildIdColumn, ItemOrderSequentialNumberColumn }));
			// Separate single-column indexes on PARENT_ID and CHILD_ID follow, one for each
			// direction of lookup.
			Indices.Add(new DataIndex("IX_ITEMORDER_PARENTID", ItemOrderParentIdColumn));
			Indices.Add(new DataIndex("IX_ITEMORDER_CHILDID", ItemOrderChildIdColumn));
			#endregion

			#region CJ_LOGICAL_VERSION table declaration

			//this table is used to allow references between items without using versions;
			//it is used for new /unreleased/ features only when
			//referential integrity is not needed or could not be implemented and switching 
			//to versions would be too expensive. This table isn't controlled by the version
			//checker mechanism and is used as an exception to many rules regarding versions
			//USE sparingly.
			LogicalVersionTable = ReferenceDataSet.AddTable("CJ_LOGICAL_VERSION");

			// OBJECT_ID has a foreign key to CT_OBJECT.ID. This table has no link to CJ_VERSION.
			LogicalVersionItemIdColumn = LogicalVersionTable.AddColumn("OBJECT_ID", typeof(Guid));

			// Together with OBJECT_ID, VERSION_NO forms the primary key. Object O can have logical
			// versions 1, 2 and 3, but never two rows numbered 2.
			LogicalVersionNumberColumn = LogicalVersionTable.AddColumn("VERSION_NO", typeof(int));
			LogicalVersionCreateTransactionNumberColumn = LogicalVersionTable.AddColumn("VERSION_CREATE_TXN_NO", typeof(long));
			LogicalVersionInvalidateTransactionNumberColumn = LogicalVersionTable.AddColumn("VERSION_INVALIDATE_TXN_NO", typeof(long));
			// Only the invalidate number carries VersionWithRefactoredTransactionColumns.
			// VERSION_CREATE_TXN_NO above has no version tag.
			LogicalVersionInvalidateTransactionNumberColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRefactoredTransactionColumns);
			//Backwards compatibility: In versions prior to 8.0, the versioning columns of the transaction table were
			//the transaction id, not the number.
			//Version-to-version upgrades are impossible (access would have to change from a static reference to a function
			//if any number of transactions are allowed). So we do the next best thing: We use additional columns to create
			//the proper foreign keys in the new version, at the cost of a slight performance penalty when creating new versions 
			LogicalVersionCreateTransactionIdColumn = LogicalVersionTable.AddColumn("VERSION_CREATE_TXN_ID", typeof(Guid));
			// The Guid pair mirrors CJ_VERSION, and each column gets a Rule.None foreign key to
			// CT_TRANSACTION below.
			LogicalVersionCreateTransactionIdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRefactoredTransactionColumns);
			LogicalVersionInvalidateTransactionIdColumn = LogicalVersionTable.AddColumn("VERSION_INVALIDATE_TXN_ID", typeof(Guid));
			LogicalVersionInvalidateTransactionIdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRefactoredTransactionColumns);
			LogicalVersionHashColumn = LogicalVersionTable.AddColumn("VERSION_HASH", typeof(byte[]), true);
			// VERSION_HASH shares VersionWithHashValues with the CJ_VERSION hash columns.
			LogicalVersionHashColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithHashValues);

			// Composite key (OBJECT_ID, VERSION_NO). Unlike CJ_VERSION, no sibling unique
			// constraint is declared for this table.
			LogicalVersionTable.SetPrimaryKey(LogicalVersionItemIdColumn, LogicalVersionNumberColumn);

			LogicalVersionTable.AddForeignKey("FK_LOGVER_OBJECT", ItemIdColumn, LogicalVersionItemIdColumn);
			LogicalVersionTable.AddForeignKey("FK_LOGVER_CREATETXN_TXNID", Rule.None, TransactionIdColumn, LogicalVersionCreateTransactionIdColumn);
			LogicalVersionTable.AddForeignKey("FK_LOGVER_INVALIDATETXN_TXNID", Rule.None, TransactionIdColumn, LogicalVersionInvalidateTransactionIdColumn);

			#endregion //CJ_LOGICAL_VERSION table declaration

			#endregion

			#region Non-versioned class tables

			#region CJ_CONTAINER table declaration

			// CJ_CONTAINER and CJ_DATASOURCE are tied to CT_OBJECT, not CJ_VERSION, through their
			// ID, so they hold at most one row per item rather than one per version.
			ContainerTable = ReferenceDataSet.AddTable("CJ_CONTAINER");

            ContainerIdColumn = ContainerTable.AddColumn("ID", typeof(Guid));
			ContainerLockedColumn = ContainerTable.AddColumn("LOCKED", typeof(bool));
            // PATH is declared with true and 450 where most string columns here pass false, and
            // IX_CONTAINER_PATH indexes it below.
            ContainerPathColumn = ContainerTable.AddColumn("PATH", typeof(string), true, 450);
            
            ContainerTable.SetPrimaryKey(ContainerIdColumn);

			// Passes whole PrimaryKey arrays. ItemTable.PrimaryKey was set in the CT_OBJECT block
			// and ContainerTable.PrimaryKey two lines up. A DataTable whose key was never set
			// returns an empty array, so moving SetPrimaryKey below this call would hand
			// AddForeignKey no columns.
			ContainerTable.AddForeignKey("FK_CONTAINER_OBJECT", ItemTable.PrimaryKey, ContainerTable.PrimaryKey);

			Indices.Add(new DataIndex("IX_CONTAINER_PATH", ContainerPathColumn));
			#endregion //CJ_CONTAINER table declaration

			#region CJ_DATASOURCE table declaration

			DataSourceTable = ReferenceDataSet.AddTable("CJ_DATASOURCE");

			DataSourceIdColumn = DataSourceTable.AddColumn("ID", typeof(Guid));
			// SCHEMA_VERSION is a string column, declared like CJ_VERSION.ITEM_TYPE_VERSION.
			DataSourceSchemaVersionColumn = DataSourceTable.AddColumn("SCHEMA_VERSION", typeof(string), false, 23);
			DataSourceFileServerAddressColumn = DataSourceTable.AddColumn("FILESERVER_ADDRESS", typeof(string), false,
				255);
			DataSourceFileRootPathColumn = DataSourceTable.AddColumn("FILE_ROOT_PATH", typeof(string), false, 255);
			// The three bool flags, AUDITTRAIL_ENABLED, VERSIONING_ENABLED and
			// SAVE_COMMENT_REQUIRED, carry no version tag.
			DataSourceAuditTrailEnabledColumn = DataSourceTable.AddColumn("AUDITTRAIL_ENABLED", typeof(bool));
			DataSourceVersioningEnabledColumn = DataSourceTable.AddColumn("VERSIONING_ENABLED", typeof(bool));
			DataSourceSaveCommentRequiredColumn = DataSourceTable.AddColumn("SAVE_COMMENT_REQUIRED", typeof(bool));

			DataSourceTable.SetPrimaryKey(DataSourceIdColumn);

			// A data source row shares its ID with a CT_OBJECT row, the same one-to-one pattern as
			// CJ_CONTAINER.
			DataSourceTable.AddForeignKey("FK_DATASOURCE_OBJECT", ItemTable.PrimaryKey,
				DataSourceTable.PrimaryKey);

			#endregion

			#region CJ_SEQUENCE table declaration

			// First per-version class table. ID references CJ_VERSION.VERSION_ID through
			// FK_SEQUENCE_VERSION, so each row extends one version, and a version has at most one
			// CJ_SEQUENCE row.
			SequenceTable = ReferenceDataSet.AddTable("CJ_SEQUENCE");

			SequenceIdColumn = SequenceTable.AddColumn("ID", typeof(Guid));
			SequenceInstrumentColumn = SequenceTable.AddColumn("INSTRUMENT", typeof(string), false, 255);
			SequenceServerColumn = SequenceTable.AddColumn("SERVER", typeof(string), false, 160);
			SequencePrefChannelColumn = SequenceTable.AddColumn("PREF_CHANNEL", typeof(string), false, 32);
			SequenceOriginalProcedureColumn = SequenceTable.AddColumn("ORIGINAL_PROCEDURE", typeof(string), false, 255);
			// ORIGINAL_PROCEDURE starts at VersionWithSequenceOriginalProcedure.
			// DESIGNATED_SIGNATURE_STATES, on the next lines, starts at
			// VersionWithElectronicSignature, like the same column in CJ_SEQUENCE_DEFINITION.
			SequenceOriginalProcedureColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithSequenceOriginalProcedure);
			SequenceDesignatedSignatureStatesColumn = SequenceTable.AddColumn("DESIGNATED_SIGNATURE_STATES", typeof(int));
			SequenceDesignatedSignatureStatesColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithElectronicSignature);
			SequenceRedirectUrlColumn = SequenceTable.AddColumn("REDIRECT_URL", typeof(string), false, 1023);
			SequenceOriginalUrlColumn = SequenceTable.AddColumn("ORIGINAL_URL", typeof(string), false, 1023);
			// REDIRECT_USER is a Guid with true as the third argument, and
			// FK_SEQUENCE_REDIRECT_USER links it to CT_IDENTITY.
			SequenceRedirectUserColumn = SequenceTable.AddColumn("REDIRECT_USER", typeof(Guid), true);
			SequenceOriginalDataVaultInfoColumn = SequenceTable.AddColumn("ORIGINAL_DATAVAULT_INFO", typeof(string), false);

			// The four redirect columns are created above and tagged together here with
			// VersionWithRedirectInfo. ExtendedProperties holds the same entries whether a tag is
			// added right after its column or later in the block.
			SequenceRedirectUrlColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRedirectInfo);
			SequenceOriginalUrlColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRedirectInfo);
			SequenceRedirectUserColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRedirectInfo);
			SequenceOriginalDataVaultInfoColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRedirectInfo);

			SequenceTitleColumn = SequenceTable.AddColumn("TITLE", typeof(string), false, 255);
			// TITLE is recalled at VersionWithGeneralComment, where CJ_VERSION.COMMENT begins.
			SequenceTitleColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithGeneralComment);

			SequenceTable.SetPrimaryKey(SequenceIdColumn);

			SequenceTable.AddForeignKey("FK_SEQUENCE_VERSION", VersionTable.PrimaryKey,
				SequenceTable.PrimaryKey);
			// The sequence's key is tied to CJ_VERSION, and its redirect user is tied to
			// CT_IDENTITY.
			SequenceTable.AddForeignKey("FK_SEQUENCE_REDIRECT_USER", IdentityIdColumn, SequenceRedirectUserColumn);

			#endregion

			#region CJ_SAMPLE table declaration

			// One row per sample version, flagged to disallow page locks like CT_OBJECT and
			// CJ_VERSION.
			SampleTable = ReferenceDataSet.AddTable("CJ_SAMPLE");
			SampleTable.ExtendedProperties.Add(DisallowPageLocksPropertyKey, true);

			SampleIdColumn = SampleTable.AddColumn("ID", typeof(Guid));
			// SAMPLE_TYPE has a Rule.None foreign key to CD_SAMPLETYPE, whose rows include the
			// extra -1 "Any" added at the end.
			SampleSampleTypeColumn = SampleTable.AddColumn("SAMPLE_TYPE", typeof(int));
			// InjectionSampleStatusColumn is the SAMPLE_STATUS column. It references
			// CD_SAMPLESTATUS.STATUS through InjectionStatusStatusColumn.
			InjectionSampleStatusColumn = SampleTable.AddColumn("SAMPLE_STATUS", typeof(int));
			SampleConcentrationLevelColumn = SampleTable.AddColumn("CONCENTRATION_LEVEL", typeof(string), false, 255);
			SampleSamplePositionColumn = SampleTable.AddColumn("SAMPLE_POSITION", typeof(string), false, 24);
			SampleInjectVolumeColumn = SampleTable.AddColumn("INJECT_VOLUME", typeof(double));
			SampleInjectTimeColumn = SampleTable.AddColumn("INJECT_TIME", typeof(DateTime), true);
			SampleInjectTimeUtcColumn = SampleTable.AddColumn("INJECT_TIME_UTC", typeof(DateTime), true);
			// INJECT_TIME_UTC starts at VersionWithLocalAndUtcDateTime, next to the INJECT_TIME
			// column, which has no tag.
			SampleInjectTimeUtcColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithLocalAndUtcDateTime);
			SampleSpikeGroupColumn = SampleTable.AddColumn("SPIKE_GROUP", typeof(string), false, 32);
			SampleWeightColumn = SampleTable.AddColumn("WEIGHT", typeof(double), true);
			SampleDilutionFactorColumn = SampleTable.AddColumn("DILUTION_FACTOR", typeof(double), true);
			SampleIstdAmountColumn = SampleTable.AddColumn("ISTD_AMOUNT", typeof(double), true);
			SampleIdentificationColumn = SampleTable.AddColumn("IDENTIFICATION", typeof(string), false, 255);
			SampleReplicateIdColumn = SampleTable.AddColumn("REPLICATE_ID", typeof(string), false, 255);

			SampleLockedStatusColumn = SampleTable.AddColumn("LOCKED_STATUS", typeof(int));
			SampleLockedStatusColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithSingleInjectionWorkflow);
			// DefaultValue is the System.Data DataColumn default, so a new DataRow from
			// SampleTable starts with LOCKED_STATUS 0 unless a value is set.
			SampleLockedStatusColumn.DefaultValue = 0;
			SampleSingleInjectionLockTransactionColumn = SampleTable.AddColumn("LOCK_TXN_ID", typeof(Guid), true);
			// LOCK_TXN_ID is added under the same minimum as LOCKED_STATUS. It gets a Rule.None
			// foreign key to CT_TRANSACTION at the end of the block.
			SampleSingleInjectionLockTransactionColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithSingleInjectionWorkflow);
			SampleGuidColumn = SampleTable.AddColumn("GUID", typeof(string), false, 255);
			// GUID is a string column, declared with 255 as the fourth argument and introduced at
			// VersionWithInjectionGuid.
			SampleGuidColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithInjectionGuid);
			SampleGuidColumn.DefaultValue = "";
			SampleNumberOfReinjectionsColumn = SampleTable.AddColumn("NUM_OF_REINJECTIONS", typeof(int));
			SampleNumberOfReinjectionsColumn.DefaultValue = 0;
			// NUM_OF_REINJECTIONS gets 0 as its DataColumn default and starts at
			// VersionWithSampleIRC.
			SampleNumberOfReinjectionsColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithSampleIRC);

			// NUMBER_OF_INJECTIONS and CATEGORY are kept in CJ_SAMPLE even though their fields
			// carry the Procedure prefix.
			ProcedureSampleNumberOfInjectionsColumn = SampleTable.AddColumn("NUMBER_OF_INJECTIONS", typeof(int), true);
			ProcedureSampleCategoryColumn = SampleTable.AddColumn("CATEGORY", typeof(string), false, 255);
			SampleCommentColumn = SampleTable.AddColumn("COMMENT", typeof(string), false, 255);
			// COMMENT is recalled at VersionWithGeneralComment, where CJ_VERSION.COMMENT begins.
			SampleCommentColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithGeneralComment);
			SampleInjectTimeTimeZoneOffsetColumn = SampleTable.AddColumn("INJECT_TIME_TIMEZONEOFFSET", typeof(int), true);
			SampleInjectTimeTimeZoneOffsetColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithInjectTimeTimeZoneOffset);
			// This column carries both tags: it is present from
			// VersionWithInjectTimeTimeZoneOffset and recalled at VersionWithLocalAndUtcDateTime,
			// the version that adds INJECT_TIME_UTC.
			SampleInjectTimeTimeZoneOffsetColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithLocalAndUtcDateTime);

			SampleTable.SetPrimaryKey(SampleIdColumn);

			// The sample's ID is the VERSION_ID of its CJ_VERSION row.
			SampleTable.AddForeignKey("FK_SAMPLE_VERSION", VersionTable.PrimaryKey, SampleTable.PrimaryKey);

			// Both lookup keys use Rule.None, and both lookup tables are declared earlier in the
			// constructor.
			SampleTable.AddForeignKey("FK_SAMPLE_SAMPLETYPE", Rule.None, SampleTypeTypeColumn, SampleSampleTypeColumn);
			SampleTable.AddForeignKey("FK_SAMPLE_SAMPLESTATUS", Rule.None, InjectionStatusStatusColumn,
				InjectionSampleStatusColumn);

			// Links the single-injection lock transaction to CT_TRANSACTION with Rule.None.
			SampleTable.AddForeignKey("FK_SAMPLE_LOCK_TXNID", Rule.None, TransactionIdColumn,
				SampleSingleInjectionLockTransactionColumn);

			#endregion //Table: CJ_SAMPLE
			#region CJ_ITEM_QUERY table declaration

			// One row per query version. XML_DATA and PREF_CHANNEL hold the query data.
			ItemQueryTable = ReferenceDataSet.AddTable("CJ_ITEM_QUERY");

			ItemQueryIdColumn = ItemQueryTable.AddColumn("ID", typeof(Guid));
			ItemQueryXmlDataColumn = ItemQueryTable.AddColumn("XML_DATA", typeof(string));
			ItemQueryPrefChannelColumn = ItemQueryTable.AddColumn("PREF_CHANNEL", typeof(string), false, 32);
			// PREF_CHANNEL starts at VersionWithQueryPreferredChannel.
			ItemQueryPrefChannelColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithQueryPreferredChannel);


			ItemQueryTable.SetPrimaryKey(ItemQueryIdColumn);

			ItemQueryTable.AddForeignKey("FK_ITEMQUERY_VERSION", VersionTable.PrimaryKey, ItemQueryTable.PrimaryKey);

			#endregion //CJ_ITEM_QUERY table declaration

			#region CJ_PROCESSINGMETHOD table declaration

			// One row per processing method version. Most settings are scalar columns, and later
			// additions go into ADDITIONAL_DATA.
			ProcessingMethodTable = ReferenceDataSet.AddTable("CJ_PROCESSINGMETHOD");

			ProcessingMethodIdColumn = ProcessingMethodTable.AddColumn("ID", typeof(Guid));
			ProcessingMethodBlankRunSubtractionModeColumn = ProcessingMethodTable.AddColumn("BLANKRUN_SUBTRACTION_MODE", typeof(int));
			ProcessingMethodMatrixBlankSubtractionEnabledColumn = ProcessingMethodTable.AddColumn("MATRIXBLANKSUBTRACTION_ENABLED", typeof(bool));
			ProcessingMethodRetentionTimeDeterminationColumn = ProcessingMethodTable.AddColumn("RETENTIONTIME_DETERMINATION", typeof(int));
			ProcessingMethodAppearanceColumn = ProcessingMethodTable.AddColumn("APPEARANCE", typeof(string));
			ProcessingMethodDetectionAlgorithmColumn = ProcessingMethodTable.AddColumn("DETECTION_ALGORITHM", typeof(int));
			ProcessingMethodInjectVolumeColumn = ProcessingMethodTable.AddColumn("INJECT_VOLUME", typeof(double));
			ProcessingMethodReferenceInjectVolumeTypeColumn = ProcessingMethodTable.AddColumn("REFERENCEINJECTVOLUME_TYPE", typeof(int));
			ProcessingMethodCalibrationModeColumn = ProcessingMethodTable.AddColumn("CALIBRATION_MODE", typeof(int));
			ProcessingMethodCurveFittingColumn = ProcessingMethodTable.AddColumn("CURVE_FITTING", typeof(int));
			ProcessingMethodSeparateCalibrationColumn = ProcessingMethodTable.AddColumn("SEPARATE_CALIBRATION", typeof(bool));
			// DEADTIME is one of the few double columns in this table declared with true as the
			// third argument, along with the four UV_RANGE columns.
			ProcessingMethodDeadTimeColumn = ProcessingMethodTable.AddColumn("DEADTIME", typeof(double), true);
			ProcessingMethodSecondDetectorDelaytimeColumn = ProcessingMethodTable.AddColumn("SECOND_DETECTOR_DELAYTIME", typeof(double));
			ProcessingMethodThirdDetectorDelaytimeColumn = ProcessingMethodTable.AddColumn("THIRD_DETECTOR_DELAYTIME", typeof(double));
			ProcessingMethodSecondDetectorColumn = ProcessingMethodTable.AddColumn("SECOND_DETECTOR", typeof(string), false, 255);
			ProcessingMethodThirdDetectorColumn = ProcessingMethodTable.AddColumn("THIRD_DETECTOR", typeof(string), false, 255);
			ProcessingMethodScreeningSearchInAllSpectraLibrariesColumn = ProcessingMethodTable.AddColumn("SCREENING_SEARCH_ALL_SPECLIBS", typeof(bool));
			ProcessingMethodScreeningThresholdColumn = ProcessingMethodTable.AddColumn("SCREENING_THRESHOLD", typeof(double));
			ProcessingMethodScreeningMatchCriterionColumn = ProcessingMethodTable.AddColumn("SCREENING_CRITERION", typeof(int));
			ProcessingMethodScreeningRestrictWavelengthRangeColumn = ProcessingMethodTable.AddColumn("SCREENING_RESTRICT_WAVELENGTH", typeof(bool));
			ProcessingMethodScreeningSpectrumDerivativeColumn = ProcessingMethodTable.AddColumn("SCREENING_SPECTRUM_DERIVATIVE", typeof(int));
			ProcessingMethodScreeningWavelengthRangeMinColumn = ProcessingMethodTable.AddColumn("SCREENING_WAVELENGTH_RANGE_MIN", typeof(double));
			ProcessingMethodScreeningWavelengthRangeMaxColumn = ProcessingMethodTable.AddColumn("SCREENING_WAVELENGTH_RANGE_MAX", typeof(double));
			ProcessingMethodScreeningCompareRestrictionsColumn = ProcessingMethodTable.AddColumn("SCREENING_COMPARE_RESTRICTIONS", typeof(string));
			ProcessingMethodUVBackgroundSubtractionModeColumn = ProcessingMethodTable.AddColumn("UV_BACKGROUND_SUBTRACTION_MODE", typeof(int));
			ProcessingMethodUVPeakSpectrumBunchColumn = ProcessingMethodTable.AddColumn("UV_PEAK_SPECTRUM_BUNCH", typeof(double));
			ProcessingMethodUVLeftRegionBunchColumn = ProcessingMethodTable.AddColumn("UV_LEFT_REGION_BUNCH", typeof(double));
			ProcessingMethodUVRightRegionBunchColumn = ProcessingMethodTable.AddColumn("UV_RIGHT_REGION_BUNCH", typeof(double));
			ProcessingMethodUVFirstRangeMinColumn = ProcessingMethodTable.AddColumn("UV_RANGE1_MIN", typeof(double), true);
			ProcessingMethodUVFirstRangeMaxColumn = ProcessingMethodTable.AddColumn("UV_RANGE1_MAX", typeof(double), true);
			ProcessingMethodUVSecondRangeMinColumn = ProcessingMethodTable.AddColumn("UV_RANGE2_MIN", typeof(double), true);
			ProcessingMethodUVSecondRangeMaxColumn = ProcessingMethodTable.AddColumn("UV_RANGE2_MAX", typeof(double), true);
			ProcessingMethodUVPeakPurityLimitColumn = ProcessingMethodTable.AddColumn("UV_PEAK_PURITY_LIMIT", typeof(double));
			ProcessingMethodUVMatchCriterionColumn = ProcessingMethodTable.AddColumn("UV_MATCH_CRITERION", typeof(int));
			ProcessingMethodUVRestrictWavelengthRangeColumn = ProcessingMethodTable.AddColumn("UV_RESTRICT_WAVELENGTH_RANGE", typeof(bool));
			ProcessingMethodUVSpectrumDerivativeColumn = ProcessingMethodTable.AddColumn("UV_SPECTRUM_DERIVATIVE", typeof(int));
			ProcessingMethodUVWavelengthRangeMinColumn = ProcessingMethodTable.AddColumn("UV_WAVELENGTH_RANGE_MIN", typeof(double));
			ProcessingMethodUVWavelengthRangeMaxColumn = ProcessingMethodTable.AddColumn("UV_WAVELENGTH_RANGE_MAX", typeof(double));
			ProcessingMethodSmartDetectionMinimumPeakWidthColumn = ProcessingMethodTable.AddColumn("SMARTDET_MINIMUM_PEAK_WIDTH", typeof(double));
			ProcessingMethodSmartDetectionConsiderVoidPeakColumn = ProcessingMethodTable.AddColumn("SMARTDET_CONSIDER_VOID_PEAK", typeof(double));
			ProcessingMethodSmartDetectionBaselineNoiseStartTimeColumn = ProcessingMethodTable.AddColumn("SMARTDET_BASELINE_NOISE_START", typeof(double));
			ProcessingMethodSmartDetectionBaselineNoiseEndTimeColumn = ProcessingMethodTable.AddColumn("SMARTDET_BASELINE_NOISE_END", typeof(double));
			ProcessingMethodSmartDetectionBaselineNoiseAutoRangeColumn = ProcessingMethodTable.AddColumn("SMARTDET_BASELINE_NOISE_AUTO", typeof(bool));
			ProcessingMethodAdditionalDataColumn = ProcessingMethodTable.AddColumn("ADDITIONAL_DATA", typeof(byte[]), true);
			// ADDITIONAL_DATA starts at VersionWithProcessingMethodAdditionalData.
			ProcessingMethodAdditionalDataColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithProcessingMethodAdditionalData);

			ProcessingMethodTitleColumn = ProcessingMethodTable.AddColumn("TITLE", typeof(string), false, 255);
			// TITLE is recalled at VersionWithGeneralComment.
			ProcessingMethodTitleColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithGeneralComment);

			//since 2007A these columns have different names
			//recall compatibility
			ProcessingMethodScreeningSearchInAllSpectraLibrariesColumnObsolete = ProcessingMethodTable.AddColumn("SCREENING_SEARCH_IN_ALL_SPECTRA_LIBRARIES", typeof(bool));
			// Each obsolete column repeats a current column's type under its longer, earlier name
			// and is recalled at VersionOracleCompatible. The current column gets that same
			// version as its minimum further down, so each pair of names splits the version range
			// at VersionOracleCompatible.
			ProcessingMethodScreeningSearchInAllSpectraLibrariesColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);

			ProcessingMethodScreeningRestrictWavelengthRangeColumnObsolete = ProcessingMethodTable.AddColumn("SCREENING_RESTRICT_WAVELENGTH_RANGE", typeof(bool));
			ProcessingMethodScreeningRestrictWavelengthRangeColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);

			ProcessingMethodSmartDetectionMinimumPeakWidthColumnObsolete = ProcessingMethodTable.AddColumn("SMARTDETECTION_MINIMUM_PEAK_WIDTH", typeof(double));
			ProcessingMethodSmartDetectionMinimumPeakWidthColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);

			ProcessingMethodSmartDetectionConsiderVoidPeakColumnObsolete = ProcessingMethodTable.AddColumn("SMARTDETECTION_CONSIDER_VOID_PEAK", typeof(double));
			ProcessingMethodSmartDetectionConsiderVoidPeakColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);

			ProcessingMethodSmartDetectionBaselineNoiseStartTimeColumnObsolete = ProcessingMethodTable.AddColumn("SMARTDETECTION_BASELINE_NOISE_START_TIME", typeof(double));
			ProcessingMethodSmartDetectionBaselineNoiseStartTimeColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);

			ProcessingMethodSmartDetectionBaselineNoiseEndTimeColumnObsolete = ProcessingMethodTable.AddColumn("SMARTDETECTION_BASELINE_NOISE_END_TIME", typeof(double));
			ProcessingMethodSmartDetectionBaselineNoiseEndTimeColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);

			ProcessingMethodSmartDetectionBaselineNoiseAutoRangeColumnObsolete = ProcessingMethodTable.AddColumn("SMARTDETECTION_BASELINE_NOISE_AUTO_RANGE", typeof(bool));
			ProcessingMethodSmartDetectionBaselineNoiseAutoRangeColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);

			//write compatibility
			ProcessingMethodScreeningSearchInAllSpectraLibrariesColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			// Together with the line above, these seven minimum tags pair one for one with the
			// seven obsolete columns. A further rename needs both halves: a recalled column with
			// the old name and a minimum tag on the new one.
			ProcessingMethodScreeningRestrictWavelengthRangeColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ProcessingMethodSmartDetectionMinimumPeakWidthColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ProcessingMethodSmartDetectionConsiderVoidPeakColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ProcessingMethodSmartDetectionBaselineNoiseStartTimeColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ProcessingMethodSmartDetectionBaselineNoiseEndTimeColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ProcessingMethodSmartDetectionBaselineNoiseAutoRangeColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);

			ProcessingMethodTable.SetPrimaryKey(ProcessingMethodIdColumn);

			// The processing method's ID is its CJ_VERSION row's ID. CJ_CALIBRATION_SETTING later
			// references this key.
			ProcessingMethodTable.AddForeignKey("FK_PROCESSINGMETHOD_VERSION", VersionTable.PrimaryKey,
				ProcessingMethodTable.PrimaryKey);

			#endregion //CJ_PROCESSINGMETHOD table declaration

			#region CJ_INSTRUMENTMETHOD table declaration

			// One row per instrument method version, holding XML_DATA and, from
			// VersionWithCompressedColumns, a COMP_DATA blob.
			InstrumentMethodTable = ReferenceDataSet.AddTable("CJ_INSTRUMENTMETHOD");

			InstrumentMethodIdColumn = InstrumentMethodTable.AddColumn("ID", typeof(Guid));
			// INSTRUMENT is declared with 24, whereas CJ_SEQUENCE.INSTRUMENT uses 255.
			InstrumentMethodInstrumentColumn = InstrumentMethodTable.AddColumn("INSTRUMENT", typeof(string), false, 24);
			InstrumentMethodServerColumn = InstrumentMethodTable.AddColumn("SERVER", typeof(string), false, 160);
			InstrumentMethodXmlDataColumn = InstrumentMethodTable.AddColumn("XML_DATA", typeof(string));
			InstrumentMethodTitleColumn = InstrumentMethodTable.AddColumn("TITLE", typeof(string), false, 255);
			// TITLE is recalled at VersionWithGeneralComment.
			InstrumentMethodTitleColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithGeneralComment);
			InstrumentMethodCompDataColumn = InstrumentMethodTable.AddColumn("COMP_DATA", typeof(byte[]), true);
			// COMP_DATA shares VersionWithCompressedColumns with CJ_REPORTDEFINITION and
			// CJ_DATA_PRESENTATION_LAYOUT. In all three tables the string XML_DATA column remains
			// alongside it.
			InstrumentMethodCompDataColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithCompressedColumns);

			InstrumentMethodTable.SetPrimaryKey(InstrumentMethodIdColumn);

			InstrumentMethodTable.AddForeignKey("FK_INSTRUMENTMETHOD_VERSION", VersionTable.PrimaryKey,
				InstrumentMethodTable.PrimaryKey);

			#endregion //CJ_INSTRUMENTMETHOD table declaration

			#region CJ_REPORTDEFINITION table declaration

			// One row per report definition version, with the same XML_DATA and COMP_DATA pair as
			// instrument methods.
			ReportDefinitionTable = ReferenceDataSet.AddTable("CJ_REPORTDEFINITION");

			ReportDefinitionIdColumn = ReportDefinitionTable.AddColumn("ID", typeof(Guid));
			ReportDefinitionXmlDataColumn = ReportDefinitionTable.AddColumn("XML_DATA", typeof(string));
			ReportDefinitionCompDataColumn = ReportDefinitionTable.AddColumn("COMP_DATA", typeof(byte[]), true);
			ReportDefinitionCompDataColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithCompressedColumns);

			ReportDefinitionTable.SetPrimaryKey(ReportDefinitionIdColumn);

			ReportDefinitionTable.AddForeignKey("FK_REPORTDEFINITION_VERSION", VersionTable.PrimaryKey,
				ReportDefinitionTable.PrimaryKey);

			#endregion //CJ_REPORTDEFINITION table declaration

			#region CJ_SPECTRALIBRARY table declaration

			// A spectra library holds only its ID and a TITLE that is recalled at
			// VersionWithGeneralComment.
			SpectraLibraryTable = ReferenceDataSet.AddTable("CJ_SPECTRALIBRARY");

			SpectraLibraryIdColumn = SpectraLibraryTable.AddColumn("ID", typeof(Guid));
			SpectraLibraryTitleColumn = SpectraLibraryTable.AddColumn("TITLE", typeof(string), false, 255);
			SpectraLibraryTitleColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithGeneralComment);

			SpectraLibraryTable.SetPrimaryKey(SpectraLibraryIdColumn);

			SpectraLibraryTable.AddForeignKey("FK_SPECTRALIBRARY_VERSION", VersionTable.PrimaryKey,
				SpectraLibraryTable.PrimaryKey);

			#endregion //CJ_SPECTRALIBRARY table declaration

			#region CJ_SPECTRUM table declaration

			// One row per spectrum version. The table gets both lock flags, like CJ_VERSION.
			SpectrumTable = ReferenceDataSet.AddTable("CJ_SPECTRUM");
			SpectrumTable.ExtendedProperties.Add(DisableLockEscalationPropertyKey, true);
			SpectrumTable.ExtendedProperties.Add(DisallowPageLocksPropertyKey, true);

			SpectrumIdColumn = SpectrumTable.AddColumn("ID", typeof(Guid));
			// SPECTRUM_DATA is a byte[] declared without the extra arguments.
			SpectrumSpectrumDataColumn = SpectrumTable.AddColumn("SPECTRUM_DATA", typeof(byte[]));
			SpectrumRetentionTimeColumn = SpectrumTable.AddColumn("RETENTION_TIME", typeof(double));
			SpectrumTimeUnitColumn = SpectrumTable.AddColumn("TIME_UNIT", typeof(string), false, 32);
			SpectrumXAxisMinColumn = SpectrumTable.AddColumn("XAXIS_MIN", typeof(double));
			SpectrumXAxisMaxColumn = SpectrumTable.AddColumn("XAXIS_MAX", typeof(double));
			SpectrumXAxisUnitColumn = SpectrumTable.AddColumn("XAXIS_UNIT", typeof(string), false, 32);
			SpectrumXAxisQuantityColumn = SpectrumTable.AddColumn("XAXIS_QUANTITY", typeof(string), false, 32);
			SpectrumStepMinColumn = SpectrumTable.AddColumn("STEP_MIN", typeof(double));
			SpectrumStepMaxColumn = SpectrumTable.AddColumn("STEP_MAX", typeof(double));
			SpectrumSignalAxisMinColumn = SpectrumTable.AddColumn("SIGNALAXIS_MIN", typeof(double));
			SpectrumSignalAxisMaxColumn = SpectrumTable.AddColumn("SIGNALAXIS_MAX", typeof(double));
			SpectrumSignalAxisUnitColumn = SpectrumTable.AddColumn("SIGNALAXIS_UNIT", typeof(string), false, 32);
			SpectrumSignalAxisQuantityColumn = SpectrumTable.AddColumn("SIGNALAXIS_QUANTITY", typeof(string), false, 32);
			SpectrumDetectorDeviceColumn = SpectrumTable.AddColumn("DETECTOR_DEVICE", typeof(string), false, 255);
			SpectrumIntegrationTimeColumn = SpectrumTable.AddColumn("INTEGRATION_TIME", typeof(double), true);
			// INTEGRATION_TIME and the three columns after it share
			// VersionWithAdditionalSpectrumColumns.
			SpectrumIntegrationTimeColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithAdditionalSpectrumColumns);
			SpectrumReferenceScanAxisValueColumn = SpectrumTable.AddColumn("REFERENCE_SCAN_AXIS_VALUE", typeof(double), true);
			SpectrumReferenceScanAxisValueColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithAdditionalSpectrumColumns);
			SpectrumReferenceBandwidthColumn = SpectrumTable.AddColumn("REFERENCE_BANDWIDTH", typeof(double), true);
			SpectrumReferenceBandwidthColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithAdditionalSpectrumColumns);
			SpectrumAdditionalMetadataColumn = SpectrumTable.AddColumn("ADDITIONAL_METADATA", typeof(string));
			SpectrumAdditionalMetadataColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithAdditionalSpectrumColumns);
            SpectrumCommentColumn = SpectrumTable.AddColumn("COMMENT", typeof(string), false, 255);
            // COMMENT is recalled at VersionWithGeneralComment.
            SpectrumCommentColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithGeneralComment);

			// SpectrumTable.PrimaryKey must be set here, because CJ_LIBRARYSPECTRUM's foreign key
			// reads it.
			SpectrumTable.SetPrimaryKey(SpectrumIdColumn);

			//No indices, since this table will only contain binary blobs.

			//Define the version foreign key.
			SpectrumTable.AddForeignKey("FK_SPECTRUM_VERSION", VersionTable.PrimaryKey, SpectrumTable.PrimaryKey);

			#endregion //CJ_SPECTRUM table declaration

			#region CJ_LIBRARYSPECTRUM table declaration

			// A library spectrum extends a CJ_SPECTRUM row: its ID references
			// SpectrumTable.PrimaryKey rather than CJ_VERSION directly, so CJ_SPECTRUM has to be
			// declared first.
			LibrarySpectrumTable = ReferenceDataSet.AddTable("CJ_LIBRARYSPECTRUM");

            LibrarySpectrumIdColumn = LibrarySpectrumTable.AddColumn("ID", typeof(Guid));
            LibrarySpectrumTitleColumn = LibrarySpectrumTable.AddColumn("TITLE", typeof(string), false, 255);
			LibrarySpectrumExtremumCountColumn = LibrarySpectrumTable.AddColumn("EXTREMUM_COUNT", typeof(int), true);
			LibrarySpectrumAcquisitionDateColumn = LibrarySpectrumTable.AddColumn("ACQUISITION_DATE", typeof(DateTime));
			// ACQUISITION_DATE_UTC and EXTRACT_DATE_UTC start at VersionWithLocalAndUtcDateTime,
			// next to their local columns, which carry no tag.
			LibrarySpectrumAcquisitionDateUtcColumn = LibrarySpectrumTable.AddColumn("ACQUISITION_DATE_UTC", typeof(DateTime), true);
			LibrarySpectrumAcquisitionDateUtcColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithLocalAndUtcDateTime);
			LibrarySpectrumExtractDateColumn = LibrarySpectrumTable.AddColumn("EXTRACT_DATE", typeof(DateTime));
			LibrarySpectrumExtractDateUtcColumn = LibrarySpectrumTable.AddColumn("EXTRACT_DATE_UTC", typeof(DateTime), true);
			LibrarySpectrumExtractDateUtcColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithLocalAndUtcDateTime);
			LibrarySpectrumExtractUserColumn = LibrarySpectrumTable.AddColumn("EXTRACT_USER", typeof(string), false, 255); 
			LibrarySpectrumOriginalInjectionUrlColumn = LibrarySpectrumTable.AddColumn("ORIGINAL_SAMPLE_URL", typeof(string), false, 1023); 
			LibrarySpectrumKovatsIndexColumn = LibrarySpectrumTable.AddColumn("KOVATS_INDEX", typeof(double), true); 
			LibrarySpectrumRetentionIndexColumn = LibrarySpectrumTable.AddColumn("RETENTION_INDEX", typeof(double), true);
			LibrarySpectrumDetectorSerialNoColumn = LibrarySpectrumTable.AddColumn("DETECTOR_SERIAL_NO", typeof(string), false, 64); 
			LibrarySpectrumInstrumentColumn = LibrarySpectrumTable.AddColumn("INSTRUMENT", typeof(string), false, 128); 
			LibrarySpectrumInstrumentMethodNameColumn = LibrarySpectrumTable.AddColumn("INSTRUMENT_METHOD_NAME", typeof(string), false, 255); 
			LibrarySpectrumSolventCompositionColumn = LibrarySpectrumTable.AddColumn("SOLVENT_COMPOSITION", typeof(string), false, 255); 


			
			// The key is set before the foreign key that passes LibrarySpectrumTable.PrimaryKey.
			LibrarySpectrumTable.SetPrimaryKey(LibrarySpectrumIdColumn);

			//Link the library spectrum to its spectrum...
			LibrarySpectrumTable.AddForeignKey("FK_LIBRARYSPECTRUM_SPECTRUM", SpectrumTable.PrimaryKey,
				LibrarySpectrumTable.PrimaryKey);

			#endregion //CJ_LIBRARYSPECTRUM table declaration

			#region CJ_SIGNAL table declaration

			// One row per signal version. META_DATA and RAW_DATA hold the content, and the
			// remaining columns describe axes, detector and raw file.
			SignalTable = ReferenceDataSet.AddTable("CJ_SIGNAL");

			SignalIdColumn = SignalTable.AddColumn("ID", typeof(Guid));
			SignalMetaDataColumn = SignalTable.AddColumn("META_DATA", typeof(string));
			SignalRawDataColumn = SignalTable.AddColumn("RAW_DATA", typeof(byte[]), true);
			SignalDataPointCountColumn = SignalTable.AddColumn("DATAPOINT_COUNT", typeof(int));
			SignalTimeAxisMinColumn = SignalTable.AddColumn("TIMEAXIS_MIN", typeof(double));
			SignalTimeAxisMaxColumn = SignalTable.AddColumn("TIMEAXIS_MAX", typeof(double));
			SignalTimeAxisUnitColumn = SignalTable.AddColumn("TIMEAXIS_UNIT", typeof(string), false, 32);
			SignalSignalAxisMinColumn = SignalTable.AddColumn("SIGNALAXIS_MIN", typeof(double));
			SignalSignalAxisMaxColumn = SignalTable.AddColumn("SIGNALAXIS_MAX", typeof(double));
			SignalSignalAxisUnitColumn = SignalTable.AddColumn("SIGNALAXIS_UNIT", typeof(string), false, 32);
			SignalSignalAxisQuantityColumn = SignalTable.AddColumn("SIGNALAXIS_QUANTITY", typeof(string), false,	32);
			SignalSignalLabelColumn = SignalTable.AddColumn("SIGNAL_LABEL", typeof(string), false,
				255);
			SignalIsEvaluatedColumn = SignalTable.AddColumn("IS_EVALUATED", typeof(bool));
			SignalIsContinuousColumn = SignalTable.AddColumn("IS_CONTINUOUS", typeof(bool));
			SignalIsFinishedColumn = SignalTable.AddColumn("IS_FINISHED", typeof(bool));
			SignalDetectorDeviceColumn = SignalTable.AddColumn("DETECTOR_DEVICE", typeof(string), false, 255);
			SignalDriverIdColumn = SignalTable.AddColumn("DRIVER_ID", typeof(string), false, 255);
			SignalSignalCreatorColumn = SignalTable.AddColumn("SIGNAL_CREATOR", typeof(string), false, 255);
			SignalLegacyDetectorRangeMaxColumn = SignalTable.AddColumn("LEGACY_DETECTOR_RANGE_MAX", typeof(double));
			SignalLegacyFactorColumn = SignalTable.AddColumn("LEGACY_FACTOR", typeof(double));
			SignalRawFileIdColumn = SignalTable.AddColumn("RAW_FILE_ID", typeof(string), false, 255);
			SignalRawFileHashColumn = SignalTable.AddColumn("RAW_FILE_HASH", typeof(byte[]), true);
			// RAW_FILE_HASH shares VersionWithRawFileHashing with CJ_AUDITTRAIL, CJ_SPECTRAL_FIELD
			// and CJ_CUSTOM_RAW_ITEM.
			SignalRawFileHashColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRawFileHashing);
			SignalAdditionalDataColumn = SignalTable.AddColumn("ADDITIONAL_DATA", typeof(byte[]), true);
			// ADDITIONAL_DATA starts at VersionWithSignalAdditionalData.
			SignalAdditionalDataColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithSignalAdditionalData);

			// The signal's key is set before FK_SIGNAL_VERSION reads SignalTable.PrimaryKey.
			SignalTable.SetPrimaryKey(SignalIdColumn);

			//No indices, since this table will only contain binary blobs.

			//Define the version foreign key.
			SignalTable.AddForeignKey("FK_SIGNAL_VERSION", VersionTable.PrimaryKey, SignalTable.PrimaryKey);

			#endregion

			#region CJ_CHROMATOGRAM table declaration

			// One row per chromatogram version, flagged to disallow page locks.
			ChromatogramTable = ReferenceDataSet.AddTable("CJ_CHROMATOGRAM");
			ChromatogramTable.ExtendedProperties.Add(DisallowPageLocksPropertyKey, true);

			ChromatogramIdColumn = ChromatogramTable.AddColumn("ID", typeof(Guid));
			// MODIFIED_FLAGS is an int. XML_DATA is declared with true as the third argument.
			ChromatogramModifiedFlagsColumn = ChromatogramTable.AddColumn("MODIFIED_FLAGS", typeof(int));
			ChromatogramXmlDataColumn = ChromatogramTable.AddColumn("XML_DATA", typeof(string), true);

			ChromatogramTable.SetPrimaryKey(ChromatogramIdColumn);

			ChromatogramTable.AddForeignKey("FK_CHROMATOGRAM_VERSION", VersionTable.PrimaryKey,
				ChromatogramTable.PrimaryKey);

			#endregion //CJ_CHROMATOGRAM table declaration

			#region CJ_AUDITTRAIL table declaration

			// Header row of one audit trail version. Its data is stored in CJ_AUDITTRAIL_BLOCK.
			AuditTrailTable = ReferenceDataSet.AddTable("CJ_AUDITTRAIL");

			AuditTrailIdColumn = AuditTrailTable.AddColumn("ID", typeof(Guid));
			AuditTrailStartTimeColumn = AuditTrailTable.AddColumn("AUDIT_DATE", typeof(DateTime));
			AuditTrailStartTimeLocalColumn = AuditTrailTable.AddColumn("AUDIT_DATE_LOCAL", typeof(DateTime));
			// AUDIT_DATE_LOCAL starts at VersionWithLocalAndUtcDateTime, the version at which
			// TIMEZONE_OFFSET below is recalled. This mirrors CT_TRANSACTION's START_TIME_LOCAL
			// and TIMEZONE_OFFSET.
			AuditTrailStartTimeLocalColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithLocalAndUtcDateTime);
			AuditTrailInstrumentColumn = AuditTrailTable.AddColumn("INSTRUMENT", typeof(string), false, 255);
			AuditTrailHighestSeverityColumn = AuditTrailTable.AddColumn("HIGHEST_SEVERITY", typeof(int));
			AuditTrailFileIdColumn = AuditTrailTable.AddColumn("RAW_FILE_ID", typeof(string), false, 255);
			AuditTrailFileHashColumn = AuditTrailTable.AddColumn("RAW_FILE_HASH", typeof(byte[]), true);
			// RAW_FILE_HASH starts at VersionWithRawFileHashing.
			AuditTrailFileHashColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRawFileHashing);
			AuditTrailTimeZoneOffsetColumn = AuditTrailTable.AddColumn("TIMEZONE_OFFSET", typeof(int));
			AuditTrailTimeZoneOffsetColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithLocalAndUtcDateTime);

			// Set before the block table's foreign key, which reads AuditTrailTable.PrimaryKey.
			AuditTrailTable.SetPrimaryKey(AuditTrailIdColumn);

			AuditTrailTable.AddForeignKey("FK_AUDITTRAIL_VERSION", VersionTable.PrimaryKey,
				AuditTrailTable.PrimaryKey);

			#endregion //CJ_AUDITTRAIL table declaration

			#region CJ_AUDITTRAIL_BLOCK table declaration

			// Audit data is split across rows keyed by (ID, START_OFFSET). Trail A may have rows
			// at offsets 0 and 4096, but not two rows at offset 0.
			AuditTrailBlockTable = ReferenceDataSet.AddTable("CJ_AUDITTRAIL_BLOCK");

			AuditTrailBlockIdColumn = AuditTrailBlockTable.AddColumn("ID", typeof(Guid));
			AuditTrailBlockStartOffsetColumn = AuditTrailBlockTable.AddColumn("START_OFFSET", typeof(int));
			// START_OFFSET and NEXT_OFFSET are ints. Only START_OFFSET is part of the key and gets
			// an index.
			AuditTrailBlockNextOffsetColumn = AuditTrailBlockTable.AddColumn("NEXT_OFFSET", typeof(int));
			AuditTrailBlockDataColumn = AuditTrailBlockTable.AddColumn("AUDIT_DATA", typeof(byte[]));

			AuditTrailBlockTable.SetPrimaryKey(AuditTrailBlockIdColumn, AuditTrailBlockStartOffsetColumn);

			// PrimaryKey[0] is ID, the first column passed to SetPrimaryKey above. Swapping those
			// arguments would make this foreign key use START_OFFSET.
			AuditTrailBlockTable.AddForeignKey("FK_BLOCK_AUDITTRAIL", AuditTrailTable.PrimaryKey,
				AuditTrailBlockTable.PrimaryKey[0]);

			// Single-column index on START_OFFSET, in addition to the composite primary key.
			Indices.Add(new DataIndex("IX_AUDITTRAILBLOCK_STARTOFFSET", AuditTrailBlockStartOffsetColumn));
			#endregion //CJ_AUDITTRAIL_BLOCK table declaration

			#region CJ_SPECTRAL_FIELD table declaration

			// One row per spectral field version, describing time, scan and signal axes. The
			// spectra themselves are stored in CJ_FIELD_SPECTRA.
			SpectralFieldTable = ReferenceDataSet.AddTable("CJ_SPECTRAL_FIELD");

			SpectralFieldIdColumn = SpectralFieldTable.AddColumn("ID", typeof(Guid));
			SpectralFieldMetaDataColumn = SpectralFieldTable.AddColumn("META_DATA", typeof(string));
			SpectralFieldTimeAxisMinColumn = SpectralFieldTable.AddColumn("TIMEAXIS_MIN", typeof(double));
			SpectralFieldTimeAxisMaxColumn = SpectralFieldTable.AddColumn("TIMEAXIS_MAX", typeof(double));
			SpectralFieldTimeAxisUnitColumn = SpectralFieldTable.AddColumn("TIMEAXIS_UNIT", typeof(string), false, 32);
			SpectralFieldTimeAxisQuantityColumn = SpectralFieldTable.AddColumn("TIMEAXIS_QUANTITY", typeof(string), false, 32);
			SpectralFieldScanAxisMinColumn = SpectralFieldTable.AddColumn("SCANAXIS_MIN", typeof(double));
			SpectralFieldScanAxisMaxColumn = SpectralFieldTable.AddColumn("SCANAXIS_MAX", typeof(double));
			SpectralFieldScanAxisUnitColumn = SpectralFieldTable.AddColumn("SCANAXIS_UNIT", typeof(string), false, 32);
			SpectralFieldScanAxisQuantityColumn = SpectralFieldTable.AddColumn("SCANAXIS_QUANTITY", typeof(string),	false, 32);
			SpectralFieldSignalAxisMinColumn = SpectralFieldTable.AddColumn("SIGNALAXIS_MIN", typeof(double));
			SpectralFieldSignalAxisMaxColumn = SpectralFieldTable.AddColumn("SIGNALAXIS_MAX", typeof(double));
			SpectralFieldSignalAxisUnitColumn = SpectralFieldTable.AddColumn("SIGNALAXIS_UNIT", typeof(string), false, 32);
			SpectralFieldSignalAxisQuantityColumn = SpectralFieldTable.AddColumn("SIGNALAXIS_QUANTITY", typeof(string),	false, 32);
			SpectralFieldStepMinColumn = SpectralFieldTable.AddColumn("STEP_MIN", typeof(double));
			SpectralFieldStepMaxColumn = SpectralFieldTable.AddColumn("STEP_MAX", typeof(double));
			SpectralFieldRawSpectraKindColumn = SpectralFieldTable.AddColumn("RAW_SPECTRA_KIND", typeof(int));
			SpectralFieldDetectorDeviceColumn = SpectralFieldTable.AddColumn("DETECTOR_DEVICE", typeof(string), false, 255);
			SpectralFieldDetectorTypeColumn = SpectralFieldTable.AddColumn("DETECTOR_TYPE", typeof(int));
			// DETECTOR_TYPE starts at VersionWithSpectralFieldDetectorType.
			SpectralFieldDetectorTypeColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithSpectralFieldDetectorType);
			SpectralFieldDriverIdColumn = SpectralFieldTable.AddColumn("DRIVER_ID", typeof(string), false, 255);
			SpectralFieldIsFinishedColumn = SpectralFieldTable.AddColumn("IS_FINISHED", typeof(bool));
            SpectralFieldIsTimeContinuousColumn = SpectralFieldTable.AddColumn("IS_TIME_CONTINUOUS", typeof(bool));
			// DETECTOR_SERIAL_NUMBER is the only string column in this table declared with true as
			// the third argument.
			SpectralFieldDetectorSerialNumberColumn = SpectralFieldTable.AddColumn("DETECTOR_SERIAL_NUMBER", typeof(string), true, 255);
			SpectralFieldFileIdColumn = SpectralFieldTable.AddColumn("RAW_FILE_ID", typeof(string), false, 255);
			SpectralFieldFileHashColumn = SpectralFieldTable.AddColumn("RAW_FILE_HASH", typeof(byte[]), true);
			// RAW_FILE_HASH starts at VersionWithRawFileHashing.
			SpectralFieldFileHashColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRawFileHashing);

			// SpectralFieldTable.PrimaryKey is read both by its own version foreign key and by
			// CJ_FIELD_SPECTRA below.
			SpectralFieldTable.SetPrimaryKey(SpectralFieldIdColumn);

			//No indices, since this table will only contain binary blobs.

			//Define the version foreign key.
			SpectralFieldTable.AddForeignKey("FK_SPECTRALFIELD_VERSION", VersionTable.PrimaryKey, SpectralFieldTable.PrimaryKey);
			#endregion //CJ_SPECTRAL_FIELD table declaration
			
			#region CJ_CUSTOM_RAW_ITEM table declaration

			// The whole table starts at VersionWithCustomRawItem.
			CustomRawItemTable = ReferenceDataSet.AddTable("CJ_CUSTOM_RAW_ITEM");
			CustomRawItemTable.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithCustomRawItem);

			CustomRawItemIdColumn = CustomRawItemTable.AddColumn("ID", typeof(Guid));
			CustomRawItemFileIdColumn = CustomRawItemTable.AddColumn("RAW_FILE_ID", typeof(string), false, 255);
			CustomRawItemFileHashColumn = CustomRawItemTable.AddColumn("RAW_FILE_HASH", typeof(byte[]), true);
			// Its hash column still carries its own minimum, VersionWithRawFileHashing, on top of
			// the table-level tag.
			CustomRawItemFileHashColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRawFileHashing);

			// CJ_CUSTOM_RAW_ITEM is keyed by ID, which also references CJ_VERSION.
			CustomRawItemTable.SetPrimaryKey(CustomRawItemIdColumn);

			//Define the version foreign key.
			CustomRawItemTable.AddForeignKey("FK_CUSTOMRAWITEM_VERSION", VersionTable.PrimaryKey, CustomRawItemTable.PrimaryKey);
			#endregion //CJ_CUSTOM_RAW_ITEM table declaration
			
			#region CJ_FIELD_SPECTRA table declaration

			// Spectra of a field are stored in chunks. Each row carries RETENTION_TIMES,
			// SPECTRA_OFFSETS and SPECTRA_DATA blobs together with FIRST_INDEX and NEXT_INDEX
			// ints.
			FieldSpectraTable = ReferenceDataSet.AddTable("CJ_FIELD_SPECTRA");

			FieldSpectraFieldIdColumn = FieldSpectraTable.AddColumn("FIELD_ID", typeof(Guid));
			FieldSpectraFirstIndexColumn = FieldSpectraTable.AddColumn("FIRST_INDEX", typeof(int));
			FieldSpectraNextIndexColumn = FieldSpectraTable.AddColumn("NEXT_INDEX", typeof(int));
			FieldSpectraRetentionTimesColumn = FieldSpectraTable.AddColumn("RETENTION_TIMES", typeof(byte[]));
			FieldSpectraOffsetsColumn = FieldSpectraTable.AddColumn("SPECTRA_OFFSETS", typeof(byte[]));
			FieldSpectraDataColumn = FieldSpectraTable.AddColumn("SPECTRA_DATA", typeof(byte[]));

			// Key (FIELD_ID, FIRST_INDEX): field F may have chunks starting at index 0 and at
			// index 100, but not two chunks starting at index 0.
			FieldSpectraTable.SetPrimaryKey(FieldSpectraFieldIdColumn, FieldSpectraFirstIndexColumn);

			// PrimaryKey[0] is FIELD_ID, the first column passed to SetPrimaryKey, so each chunk
			// must belong to an existing CJ_SPECTRAL_FIELD row.
			FieldSpectraTable.AddForeignKey("FK_FIELDSPECTRA_FIELD", SpectralFieldTable.PrimaryKey, FieldSpectraTable.PrimaryKey[0]);

		   
			// FIRST_INDEX and NEXT_INDEX each get a single-column index, apart from the composite
			// key.
			Indices.Add(new DataIndex("IX_FIELD_SPECTRA_FIRST_INDEX", FieldSpectraFirstIndexColumn));
			Indices.Add(new DataIndex("IX_FIELD_SPECTRA_NEXT_INDEX", FieldSpectraNextIndexColumn));
			#endregion

			#region CJ_PROCEDURE table declaration

			// One row per procedure version. TYPE and STATE are columns, and DESCRIPTION is
			// recalled at VersionWithGeneralComment.
			ProcedureTable = ReferenceDataSet.AddTable("CJ_PROCEDURE");

			ProcedureIdColumn = ProcedureTable.AddColumn("ID", typeof(Guid));
			ProcedureTypeColumn = ProcedureTable.AddColumn("TYPE", typeof(string), false, 255);
			ProcedureStateColumn = ProcedureTable.AddColumn("STATE", typeof(int));
			ProcedureDescriptionColumn = ProcedureTable.AddColumn("DESCRIPTION", typeof(string), false, 255);
			ProcedureDescriptionColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithGeneralComment);

			ProcedureTable.SetPrimaryKey(ProcedureIdColumn);

			ProcedureTable.AddForeignKey("FK_PROCEDURE_VERSION", VersionTable.PrimaryKey,
				ProcedureTable.PrimaryKey);

			#endregion //CJ_PROCEDURE table declaration

			#region CJ_SEQUENCE_DEFINITION table declaration

			// One row per sequence definition version, holding location, name and preferred
			// channel, report and layout.
			SequenceDefinitionTable = ReferenceDataSet.AddTable("CJ_SEQUENCE_DEFINITION");

			SequenceDefinitionIdColumn = SequenceDefinitionTable.AddColumn("ID", typeof(Guid));
			SequenceDefinitionSequenceLocationColumn = SequenceDefinitionTable.AddColumn("SEQUENCE_LOCATION", typeof(string), false, 255);
			SequenceDefinitionSequenceNameColumn = SequenceDefinitionTable.AddColumn("SEQUENCE_NAME", typeof(string), false, 255);
			SequenceDefinitionPreferredChannelColumn = SequenceDefinitionTable.AddColumn("PREFERRED_CHANNEL", typeof(string), false, 255);
			SequenceDefinitionPreferredReportDefinitionColumn = SequenceDefinitionTable.AddColumn("PREFERRED_REPORT_DEFINITION", typeof(string), false, 1023);
			SequenceDefinitionPreferredDataPresentationLayoutColumn = SequenceDefinitionTable.AddColumn("PREFERRED_DATA_PRESENT_LAYOUT", typeof(string), false, 1023);
			SequenceDefinitionDesignatedSignatureStatesColumn = SequenceDefinitionTable.AddColumn("DESIGNATED_SIGNATURE_STATES", typeof(int));
			// DESIGNATED_SIGNATURE_STATES starts at VersionWithElectronicSignature, as in
			// CJ_SEQUENCE.
			SequenceDefinitionDesignatedSignatureStatesColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithElectronicSignature);
			SequenceDefinitionDescriptionColumn = SequenceDefinitionTable.AddColumn("DESCRIPTION", typeof(string), false, 255);
			// DESCRIPTION is recalled at VersionWithGeneralComment.
			SequenceDefinitionDescriptionColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithGeneralComment);

			//obsolete columns for recall
			SequenceDefinitionPreferredDataPresentationLayoutColumnObsolete = SequenceDefinitionTable.AddColumn("PREFERRED_DATA_PRESENTATION_LAYOUT", typeof(string), false, 255);
			// The longer name is recalled at VersionOracleCompatible. The next statement gives
			// PREFERRED_DATA_PRESENT_LAYOUT that version as its minimum, so the two names split
			// the version range. The old column is declared with 255, the new one with 1023.
			SequenceDefinitionPreferredDataPresentationLayoutColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);

			//compat columns for write
			SequenceDefinitionPreferredDataPresentationLayoutColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);

			SequenceDefinitionTable.SetPrimaryKey(SequenceDefinitionIdColumn);

			SequenceDefinitionTable.AddForeignKey("FK_SEQUENCE_DEFINITION_VERSION", VersionTable.PrimaryKey, SequenceDefinitionTable.PrimaryKey);

			#endregion //CJ_SEQUENCE_DEFINITION table declaration

			#region CJ_SEQUENCE_LAYOUT table declaration

			// One row per sequence layout version, holding bracket counts and a flag.
			SequenceLayoutTable = ReferenceDataSet.AddTable("CJ_SEQUENCE_LAYOUT");

			SequenceLayoutIdColumn = SequenceLayoutTable.AddColumn("ID", typeof(Guid));
			SequenceLayoutMaxSamplesPerBracketColumn = SequenceLayoutTable.AddColumn("MAX_SAMPES_PER_BRACKET", typeof(int));
			SequenceLayoutMaxBracketsColumn = SequenceLayoutTable.AddColumn("MAX_BRACKETS", typeof(int));
			SequenceLayoutNumberOfAlternatingBrackets = SequenceLayoutTable.AddColumn("ALTERNATING_BRACKETS", typeof(int));
			SequenceLayoutUseBracketAfterSequenceHeaderColumn = SequenceLayoutTable.AddColumn("USE_BRACKET_AFTER_HEADER", typeof(bool));

			// The layout's ID is its CJ_VERSION row's ID.
			SequenceLayoutTable.SetPrimaryKey(SequenceLayoutIdColumn);

			SequenceLayoutTable.AddForeignKey("FK_SEQUENCE_LAYOUT_VERSION", VersionTable.PrimaryKey, SequenceLayoutTable.PrimaryKey);

			#endregion //CJ_SEQUENCE_LAYOUT table declaration

			#region CJ_ASSOCIATED_FILE table declaration

			// One row per associated file version. CONTENT is a byte[] declared with true.
			AssociatedFileTable = ReferenceDataSet.AddTable("CJ_ASSOCIATED_FILE");

			AssociatedFileIdColumn = AssociatedFileTable.AddColumn("ID", typeof(Guid));
			AssociatedFileShortcutPathColumn = AssociatedFileTable.AddColumn("SHORTCUT_PATH", typeof(string), false, 1023);
			AssociatedFileContentColumn = AssociatedFileTable.AddColumn("CONTENT", typeof(byte[]), true);

			AssociatedFileTable.SetPrimaryKey(AssociatedFileIdColumn);

			AssociatedFileTable.AddForeignKey("FK_ASSOCIATED_FILE_VERSION", VersionTable.PrimaryKey, AssociatedFileTable.PrimaryKey);

			#endregion //CJ_ASSOCIATED_FILE table declaration

			#region CJ_DATA_PRESENTATION_LAYOUT table declaration

			// One row per data presentation layout version, with XML_DATA and a COMP_DATA blob
			// from VersionWithCompressedColumns.
			DataPresentationLayoutTable = ReferenceDataSet.AddTable("CJ_DATA_PRESENTATION_LAYOUT");

			DataPresentationLayoutIdColumn = DataPresentationLayoutTable.AddColumn("ID", typeof(Guid));
			DataPresentationLayoutXmlDataColumn = DataPresentationLayoutTable.AddColumn("XML_DATA", typeof(string));
			DataPresentationLayoutCompDataColumn = DataPresentationLayoutTable.AddColumn("COMP_DATA", typeof(byte[]), true);
			DataPresentationLayoutCompDataColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithCompressedColumns);

			DataPresentationLayoutTable.SetPrimaryKey(DataPresentationLayoutIdColumn);
			DataPresentationLayoutTable.AddForeignKey("FK_DATAPRESENTLAYOUT_VERSION", VersionTable.PrimaryKey, DataPresentationLayoutTable.PrimaryKey);
			#endregion //CJ_DATA_PRESENTATION_LAYOUT table declaration

			#region CJ_ELECTRONICREPORT table declaration

			// The whole table starts at VersionWithElectronicReport.
			ElectronicReportTable = ReferenceDataSet.AddTable("CJ_ELECTRONICREPORT");
			ElectronicReportTable.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithElectronicReport);

			ElectronicReportIdColumn = ElectronicReportTable.AddColumn("ID", typeof(Guid));
			ElectronicReportXmlDataColumn = ElectronicReportTable.AddColumn("XML_DATA", typeof(string));
			ElectronicReportLastUpdateTransactionIdColumn = ElectronicReportTable.AddColumn("LAST_REPORT_UPDATE_TXN_ID", typeof(Guid));
			// LAST_REPORT_UPDATE_TXN_ID starts at VersionWithRefactoredTransactionColumns, the
			// same version that recalls LAST_REPORT_UPDATE_TXN_NO below.
			ElectronicReportLastUpdateTransactionIdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRefactoredTransactionColumns);
			ElectronicReportLastUpdateTransactionNumberColumn = ElectronicReportTable.AddColumn("LAST_REPORT_UPDATE_TXN_NO", typeof(long));
			ElectronicReportLastUpdateTransactionNumberColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithLastReportUpdateColumn);
			// LAST_REPORT_UPDATE_TXN_NO carries both tags: present from
			// VersionWithLastReportUpdateColumn and recalled at
			// VersionWithRefactoredTransactionColumns.
			ElectronicReportLastUpdateTransactionNumberColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithRefactoredTransactionColumns);
			
			ElectronicReportTable.SetPrimaryKey(ElectronicReportIdColumn);
			ElectronicReportTable.AddForeignKey("FK_ELECTRONICREPORT_VERSION", VersionTable.PrimaryKey, ElectronicReportTable.PrimaryKey);
			// Rule.None foreign key from the Guid last-update column to CT_TRANSACTION.
			ElectronicReportTable.AddForeignKey("FK_VERSION_LASTUPDATETXN_TXNID", Rule.None, TransactionIdColumn, ElectronicReportLastUpdateTransactionIdColumn);
			#endregion //CJ_ELECTRONICREPORT table declaration

			#region CJ_ELECTRONICINJREPORT table declaration

			// Declared as CJ_ELECTRONICINJECTIONREPORT, with the same table-level minimum as
			// CJ_ELECTRONICREPORT.
			ElectronicInjectionReportTable = ReferenceDataSet.AddTable("CJ_ELECTRONICINJECTIONREPORT");
			ElectronicInjectionReportTable.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithElectronicReport);

			ElectronicInjectionReportIdColumn = ElectronicInjectionReportTable.AddColumn("ID", typeof(Guid));
			ElectronicInjectionReportXmlDataColumn = ElectronicInjectionReportTable.AddColumn("XML_DATA", typeof(string));
			ElectronicInjectionReportSpreadsheetColumn = ElectronicInjectionReportTable.AddColumn("SPREADSHEET", typeof(byte[]));
			// REL_INJECTION_ID is an int with no foreign key in this file.
			ElectronicInjectionReportInjectionIdColumn = ElectronicInjectionReportTable.AddColumn("REL_INJECTION_ID", typeof(int));

			ElectronicInjectionReportTable.SetPrimaryKey(ElectronicInjectionReportIdColumn);
			ElectronicInjectionReportTable.AddForeignKey("FK_ELECTRONICINJREPORT_VERSION", VersionTable.PrimaryKey, ElectronicInjectionReportTable.PrimaryKey);
			#endregion //CJ_ELECTRONICINJREPORT table declaration

			#region CJ_PEAKIDENTIFICATION table declaration

			// One row per peak identification version, holding calibration and integration
			// settings. CJ_COMPONENT rows extend it.
			PeakIdentificationTable = ReferenceDataSet.AddTable("CJ_PEAKIDENTIFICATION");

			PeakIdentificationIdColumn = PeakIdentificationTable.AddColumn("ID", typeof(Guid));
			PeakIdentificationChannelColumn = PeakIdentificationTable.AddColumn("CHANNEL", typeof(string), false, 255);
			PeakIdentificationGroupColumn = PeakIdentificationTable.AddColumn("PEAK_GROUP", typeof(string), false, 255);
			PeakIdentificationFactorColumn = PeakIdentificationTable.AddColumn("FACTOR", typeof(double), true);
			// LINKED_ITEM is a Guid declared with true, with no foreign key in this file.
			PeakIdentificationLinkedItemColumn = PeakIdentificationTable.AddColumn("LINKED_ITEM", typeof(Guid), true);
			PeakIdentificationDiscretePropertiesColumn = PeakIdentificationTable.AddColumn("DISCRETE_PROPERTIES", typeof(string));
			PeakGroupStartTimeColumn = PeakIdentificationTable.AddColumn("START_TIME", typeof(double));
			PeakGroupEndTimeColumn = PeakIdentificationTable.AddColumn("END_TIME", typeof(double));
			PeakIdentificationIntegrationTypeColumn = PeakIdentificationTable.AddColumn("INTEGRATION_TYPE", typeof(int));
			PeakIdentificationIntegrationOptionColumn = PeakIdentificationTable.AddColumn("INTEGRATION_OPTION", typeof(int));
			PeakIdentificationExcludeIstdComponentsColumn = PeakIdentificationTable.AddColumn("EXCLUDE_ISTD_COMPONENTS", typeof(bool));
			PeakIdentificationCalibrationModeColumn = PeakIdentificationTable.AddColumn("CALIBRATION_MODE", typeof(int));
			PeakIdentificationCurveFitTypeColumn = PeakIdentificationTable.AddColumn("CURVE_FIT_TYPE", typeof(int));
			PeakIdentificationPolynomOrderColumn = PeakIdentificationTable.AddColumn("POLYNOM_ORDER", typeof(int));
			PeakIdentificationBaseFunctionColumn = PeakIdentificationTable.AddColumn("BASE_FUNCTION", typeof(int));
			PeakIdentificationCalibrationWeightColumn = PeakIdentificationTable.AddColumn("CALIBRATION_WEIGHT", typeof(int));
			PeakIdentificationCalibrationZeroTypeColumn = PeakIdentificationTable.AddColumn("CALIBRATION_ZERO_TYPE", typeof(int));
			PeakIdentificationAverageAllResponseValuesColumn = PeakIdentificationTable.AddColumn("AVERAGE_ALL_RESPONSE_VALUES", typeof(bool));
			// MANUAL_C0 to MANUAL_C3 are four double columns, each declared with true.
			PeakIdentificationManualC0Column = PeakIdentificationTable.AddColumn("MANUAL_C0", typeof(double), true);
			PeakIdentificationManualC1Column = PeakIdentificationTable.AddColumn("MANUAL_C1", typeof(double), true);
			PeakIdentificationManualC2Column = PeakIdentificationTable.AddColumn("MANUAL_C2", typeof(double), true);
			PeakIdentificationManualC3Column = PeakIdentificationTable.AddColumn("MANUAL_C3", typeof(double), true);
			PeakIdentificationCommentColumn = PeakIdentificationTable.AddColumn("COMMENT", typeof(string), false, 255);
			// COMMENT is recalled at VersionWithGeneralComment.
			PeakIdentificationCommentColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithGeneralComment);

			PeakIdentificationTable.SetPrimaryKey(PeakIdentificationIdColumn);

			// This key must be set before CJ_COMPONENT's foreign key reads
			// PeakIdentificationTable.PrimaryKey.
			PeakIdentificationTable.AddForeignKey("FK_PEAKIDENTIFICATION_VERSION", VersionTable.PrimaryKey,
				PeakIdentificationTable.PrimaryKey);

			#endregion

			#region CJ_COMPONENT table declaration

			// Components extend a peak identification row one to one: ID references
			// CJ_PEAKIDENTIFICATION's key, which in turn references CJ_VERSION.
			ComponentTable = ReferenceDataSet.AddTable("CJ_COMPONENT");

			ComponentIdColumn = ComponentTable.AddColumn("ID", typeof(Guid));
			ComponentLeftLimitColumn = ComponentTable.AddColumn("LEFT_LIMIT", typeof(double), true);
			ComponentRightLimitColumn = ComponentTable.AddColumn("RIGHT_LIMIT", typeof(double), true);
			ComponentComponentTypeColumn = ComponentTable.AddColumn("COMPONENT_TYPE", typeof(int));
			ComponentRetentionIndexColumn = ComponentTable.AddColumn("RETENTION_INDEX", typeof(double), true);
			ComponentConcentrationUnitColumn = ComponentTable.AddColumn("CONCENTRATION_UNIT", typeof(string),
				false, 255);
			ComponentLowerConfidenceLimitColumn = ComponentTable.AddColumn("LOWER_CONFIDENCE_LIMIT", typeof(double));
			ComponentUpperConfidenceLimitColumn = ComponentTable.AddColumn("UPPER_CONFIDENCE_LIMIT", typeof(double));
			ComponentRetentionTimeColumn = ComponentTable.AddColumn("RETENTION_TIME", typeof(double), true);
			ComponentRetentionInterpretationColumn = ComponentTable.AddColumn("RETENTION_INTERPRETATION", typeof(int));
			ComponentIsReferenceComponentColumn = ComponentTable.AddColumn("IS_REFERENCE_COMPONENT", typeof(bool));
			ComponentCheckBestHitsOnlyColumn = ComponentTable.AddColumn("CHECK_BEST_HITS_ONLY", typeof(bool));
			ComponentCheckMassRatioColumn = ComponentTable.AddColumn("CHECK_MASS_RATIO", typeof(bool));
			ComponentWindowWidthColumn = ComponentTable.AddColumn("WINDOW_WIDTH", typeof(double), true);
			ComponentWindowInterpretationColumn = ComponentTable.AddColumn("WINDOW_INTERPRETATION", typeof(int));
			ComponentComponentMatchColumn = ComponentTable.AddColumn("COMPONENT_MATCH", typeof(int));
			ComponentPreviousRetentionEnabledColumn = ComponentTable.AddColumn("PREVIOUS_RETENTION_ENABLED", typeof(bool));
			ComponentPreviousRetentionOptionColumn = ComponentTable.AddColumn("PREVIOUS_RETENTION_OPTION", typeof(int));
			ComponentPreviousRetentionModeColumn = ComponentTable.AddColumn("PREVIOUS_RETENTION_MODE", typeof(int));
			ComponentNumberOfInjectionsForAverageValueColumn = ComponentTable.AddColumn("NUMBER_OF_SAMPLES_FOR_AVG_VAL", typeof(int));
			
			// The old NUMBER_OF_SAMPLES_FOR_AVERAGE_VALUE name is recalled at
			// VersionOracleCompatible.
			ComponentNumberOfInjectionsForAverageValueColumnObsolete = ComponentTable.AddColumn("NUMBER_OF_SAMPLES_FOR_AVERAGE_VALUE", typeof(int));
			ComponentNumberOfInjectionsForAverageValueColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			// The current column, added above the obsolete one, gets VersionOracleCompatible as
			// its minimum. This follows the same pairing used in CJ_PROCESSINGMETHOD.
			ComponentNumberOfInjectionsForAverageValueColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			

			ComponentStandardMethodTypeColumn = ComponentTable.AddColumn("STANDARD_METHOD_TYPE", typeof(int));
			ComponentInternalStandardTypeColumn = ComponentTable.AddColumn("INTERNAL_STANDARD_TYPE", typeof(int));
			ComponentIsIstdComponentColumn = ComponentTable.AddColumn("IS_ISTD_COMPONENT", typeof(bool));
			ComponentStandardMethodUseChannelColumn = ComponentTable.AddColumn("STANDARD_METHOD_USE_CHANNEL", typeof(bool));
			ComponentStandardMethodChannelColumn = ComponentTable.AddColumn("STANDARD_METHOD_CHANNEL", typeof(string),
				false, 255);
			ComponentReferenceSpectrumMatchCriterionColumn = ComponentTable.AddColumn("REFSPEC_CRITERION", typeof(int));
			ComponentReferenceSpectrumRestrictWavelengthRangeColumn = ComponentTable.AddColumn("REFSPEC_RESTRICT_WAVELEN_RNG", typeof(bool));
			ComponentReferenceSpectrumSpectrumDerivativeColumn = ComponentTable.AddColumn("REFSPEC_DERIVATIVE", typeof(int));
			ComponentReferenceSpectrumWavelengthRangeMinColumn = ComponentTable.AddColumn("REFSPEC_WAVELENGTH_RANGE_MIN", typeof(double));
			ComponentReferenceSpectrumWavelengthRangeMaxColumn = ComponentTable.AddColumn("REFSPEC_WAVELENGTH_RANGE_MAX", typeof(double));
			ComponentReferenceSpectrumThresholdColumn = ComponentTable.AddColumn("REFSPEC_THRESHOLD", typeof(double));
			ComponentCheckNumberOfRelativeExtremaColumn = ComponentTable.AddColumn("REFSPEC_RELATIVE_EXTREMA", typeof(double));
			ComponentRelativeMaximumDeviationColumn = ComponentTable.AddColumn("REFSPEC_MAXIMUM_DEVIATION", typeof(double));
			
			ComponentReferenceSpectrumMatchCriterionColumnObsolete = ComponentTable.AddColumn(
				"REFERENCESPECTRUM_CRITERION", typeof(int));
			ComponentReferenceSpectrumRestrictWavelengthRangeColumnObsolete = ComponentTable.AddColumn("REFERENCESPECTRUM_RESTRICT_WAVELENGTH_RANGE", typeof(bool));
			ComponentReferenceSpectrumSpectrumDerivativeColumnObsolete = ComponentTable.AddColumn(
				"REFERENCESPECTRUM_DERIVATIVE", typeof(int));
			ComponentReferenceSpectrumWavelengthRangeMinColumnObsolete = ComponentTable.AddColumn("REFERENCESPECTRUM_WAVELENGTH_RANGE_MIN", typeof(double));
			ComponentReferenceSpectrumWavelengthRangeMaxColumnObsolete = ComponentTable.AddColumn("REFERENCESPECTRUM_WAVELENGTH_RANGE_MAX", typeof(double));
			ComponentReferenceSpectrumThresholdColumnObsolete = ComponentTable.AddColumn("REFERENCESPECTRUM_THRESHOLD", typeof(double));
			ComponentCheckNumberOfRelativeExtremaColumnObsolete = ComponentTable.AddColumn(
				"REFERENCESPECTRUM_RELATIVE_EXTREMA", typeof(double));
			ComponentRelativeMaximumDeviationColumnObsolete = ComponentTable.AddColumn("REFERENCESPECTRUM_MAXIMUM_DEVIATION", typeof(double));

			// These eight recalled tags cover the eight REFERENCESPECTRUM_* columns declared just
			// above.
			ComponentReferenceSpectrumMatchCriterionColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ComponentReferenceSpectrumRestrictWavelengthRangeColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ComponentReferenceSpectrumSpectrumDerivativeColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ComponentReferenceSpectrumWavelengthRangeMinColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ComponentReferenceSpectrumWavelengthRangeMaxColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ComponentReferenceSpectrumThresholdColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ComponentCheckNumberOfRelativeExtremaColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ComponentRelativeMaximumDeviationColumnObsolete.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);

			// These eight minimum tags mirror them one for one on the current REFSPEC_* columns,
			// so each pair of names splits the version range at VersionOracleCompatible.
			ComponentReferenceSpectrumMatchCriterionColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ComponentReferenceSpectrumRestrictWavelengthRangeColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ComponentReferenceSpectrumSpectrumDerivativeColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ComponentReferenceSpectrumWavelengthRangeMinColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ComponentReferenceSpectrumWavelengthRangeMaxColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ComponentReferenceSpectrumThresholdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ComponentCheckNumberOfRelativeExtremaColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			ComponentRelativeMaximumDeviationColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionOracleCompatible);
			
			ComponentCalibrationTypeReadOnlyColumn = ComponentTable.AddColumn("CALIBRATION_TYPE_READONLY", typeof(bool));
			ComponentWindowReadOnlyColumn = ComponentTable.AddColumn("WINDOW_READONLY", typeof(bool));
			ComponentRetentionReadOnlyColumn = ComponentTable.AddColumn("RETENTION_READONLY", typeof(bool));
			// CHECKED_EXTREMA is a bool declared with true, unlike the three read-only flags
			// before it.
			ComponentCheckedExtremaColumn = ComponentTable.AddColumn("CHECKED_EXTREMA", typeof(bool), true);
			

			// The key is set before FK_COMPONENT_PEAKIDENT links it to CJ_PEAKIDENTIFICATION.
			ComponentTable.SetPrimaryKey(ComponentIdColumn);

			ComponentTable.AddForeignKey("FK_COMPONENT_PEAKIDENT", PeakIdentificationTable.PrimaryKey,
				ComponentTable.PrimaryKey);
			#endregion //CJ_COMPONENT table declaration

			#region CJ_DETECTION_SETTING table declaration

			// One row per detection setting version. DETECTION_PARAMETER_NAME is an int, not a
			// string.
			DetectionSettingTable = ReferenceDataSet.AddTable("CJ_DETECTION_SETTING");

			DetectionSettingIdColumn = DetectionSettingTable.AddColumn("ID", typeof(Guid));
			DetectionSettingRetentionTimeColumn = DetectionSettingTable.AddColumn("RETENTION_TIME", typeof(double));
			DetectionSettingDetectionParameterNameColumn = DetectionSettingTable.AddColumn("DETECTION_PARAMETER_NAME", typeof(int));
			DetectionSettingDetectionParameterValueColumn = DetectionSettingTable.AddColumn("DETECTION_PARAMETER_VALUE", typeof(double));
			DetectionSettingChannelColumn = DetectionSettingTable.AddColumn("CHANNEL", typeof(string), false, 255);
			DetectionSettingSampleTypeColumn = DetectionSettingTable.AddColumn("SAMPLE_TYPE", typeof(int));

			DetectionSettingTable.SetPrimaryKey(DetectionSettingIdColumn);
			DetectionSettingTable.AddForeignKey("FK_DETECTION_SETTING_VERSION", VersionTable.PrimaryKey, DetectionSettingTable.PrimaryKey);
			// SAMPLE_TYPE references CD_SAMPLETYPE with Rule.None, so the -1 "Any" row added at
			// the end is a valid value here.
			DetectionSettingTable.AddForeignKey("FK_DETECTION_SETTING_SMPTYPE", Rule.None, SampleTypeTypeColumn, DetectionSettingSampleTypeColumn);

			#endregion //CJ_DETECTION_SETTING table declaration

			#region CJ_ASSOCIATED_INSTRUMENT table declaration

			// One row per associated instrument version, holding the instrument name and the
			// server name.
			AssociatedInstrumentTable = ReferenceDataSet.AddTable("CJ_ASSOCIATED_INSTRUMENT");

			AssociatedInstrumentIdColumn = AssociatedInstrumentTable.AddColumn("ID", typeof(Guid));
			AssociatedInstrumentInstrumentNameColumn = AssociatedInstrumentTable.AddColumn("INSTRUMENT_NAME", typeof(string), false, 255);
			AssociatedInstrumentInstrumentServerNameColumn = AssociatedInstrumentTable.AddColumn("INSTRUMENT_SERVER_NAME", typeof(string), false, 255);

			AssociatedInstrumentTable.SetPrimaryKey(AssociatedInstrumentIdColumn);
			AssociatedInstrumentTable.AddForeignKey("FK_ASSOC_INSTR_VERSION", VersionTable.PrimaryKey, AssociatedInstrumentTable.PrimaryKey);

			#endregion //CJ_ASSOCIATED_INSTRUMENT table declaration

			#region CJ_SYSTEM_SUITABILITY_TEST table declaration

			// One row per system suitability test version, holding NAME and XML_DATA.
			SystemSuitabilityTestTable = ReferenceDataSet.AddTable("CJ_SYSTEM_SUITABILITY_TEST");

			SystemSuitabilityTestIdColumn = SystemSuitabilityTestTable.AddColumn("ID", typeof(Guid));
			SystemSuitabilityTestNameColumn = SystemSuitabilityTestTable.AddColumn("NAME", typeof(string), false, 255);
			SystemSuitabilityTestXmlDataColumn = SystemSuitabilityTestTable.AddColumn("XML_DATA", typeof(string));

			SystemSuitabilityTestTable.SetPrimaryKey(SystemSuitabilityTestIdColumn);
			SystemSuitabilityTestTable.AddForeignKey("FK_SYSTEM_SUIT_TEST_VERSION", VersionTable.PrimaryKey, SystemSuitabilityTestTable.PrimaryKey);

			#endregion //CJ_SYSTEM_SUITABILITY_TEST table declaration
			
			#endregion
			
			#region Unversioned helper tables

			#region CR_LINKED_ITEM table declaration

			// Links go from a specific version to an item. The table gets both lock flags.
			LinkTable = ReferenceDataSet.AddTable("CR_LINKED_ITEM");
			LinkTable.ExtendedProperties.Add(DisableLockEscalationPropertyKey, true);
			LinkTable.ExtendedProperties.Add(DisallowPageLocksPropertyKey, true);

			LinkSourceIdColumn = LinkTable.AddColumn("SOURCE_ID", typeof(Guid));
			// TARGET_ID is a Guid declared with true, and TARGET_URL is stored beside it.
			LinkTargetIdColumn = LinkTable.AddColumn("TARGET_ID", typeof(Guid), true);
			LinkTargetUrlColumn = LinkTable.AddColumn("TARGET_URL", typeof(string), false, 1023);
			LinkLinkUsageColumn = LinkTable.AddColumn("LINK_USAGE", typeof(int));
			LinkLinkTypeColumn = LinkTable.AddColumn("LINK_TYPE", typeof(int));
			LinkSequentialNumberColumn = LinkTable.AddColumn("SEQUENTIAL_NUMBER", typeof(int));

			// Key (SOURCE_ID, LINK_USAGE, SEQUENTIAL_NUMBER): source version V can hold links 0, 1
			// and 2 for one usage and start again at 0 for another usage.
			LinkTable.SetPrimaryKey(LinkSourceIdColumn, LinkLinkUsageColumn, LinkSequentialNumberColumn);

			// SOURCE_ID references CJ_VERSION.VERSION_ID, while TARGET_ID references CT_OBJECT.ID,
			// so a link starts at one version and points at an item as a whole.
			LinkTable.AddForeignKey("FK_LINK_SOURCEVERSION", VersionIdColumn, LinkSourceIdColumn);
			LinkTable.AddForeignKey("FK_LINK_TARGETOBJECT", ItemIdColumn, LinkTargetIdColumn);
			// The type and usage columns reference their lookup tables with Rule.None.
			LinkTable.AddForeignKey("FK_LINK_LINKTYPE", Rule.None, LinkTypeTypeColumn, LinkLinkTypeColumn);
			LinkTable.AddForeignKey("FK_LINK_LINKUSAGE", Rule.None, LinkUsageLinkUsageColumn, LinkLinkUsageColumn);
			
			//Index that allows us to find all incoming links efficiently
			Indices.Add(new DataIndex("IX_LINKED_TARGET_ID", LinkTargetIdColumn));

			#endregion //CR_LINKED_ITEM table declaration
			
			#region CJ_TYPE_DEFINITION table declaration /Contains definitions for "dynamical" properties of an item - ones that are defined by the item-type objects/

			// One row per property definition, owned by a type item version through TYPE_ITEM_ID.
			TypeDefinitionTable = ReferenceDataSet.AddTable("CJ_TYPE_DEFINITION");

			TypeDefinitionTypeItemIdColumn = TypeDefinitionTable.AddColumn("TYPE_ITEM_ID", typeof(Guid));
			TypeDefinitionTypeCollectionColumn = TypeDefinitionTable.AddColumn("TYPE_COLLECTION", typeof(string),
				false, 80);
			TypeDefinitionMappingNameColumn = TypeDefinitionTable.AddColumn("MAPPING_NAME", typeof(string),
				false, 80);
			TypeDefinitionShortNameColumn = TypeDefinitionTable.AddColumn("SHORT_NAME", typeof(string), false,
				64);
			TypeDefinitionLongNameColumn = TypeDefinitionTable.AddColumn("LONG_NAME", typeof(string), false,
				255);
			TypeDefinitionDataTypeColumn = TypeDefinitionTable.AddColumn("DATA_TYPE", typeof(int));
			// ITEM_TYPE is an int declared with true. Its Rule.None foreign key to CD_OBJECTTYPE
			// is added below.
			TypeDefinitionItemTypeColumn = TypeDefinitionTable.AddColumn("ITEM_TYPE", typeof(int), true);
			TypeDefinitionCustomFieldColumn = TypeDefinitionTable.AddColumn("CUSTOM_FIELD", typeof(bool));
			TypeDefinitionDefinitionDataColumn = TypeDefinitionTable.AddColumn("DEFINITION_DATA", typeof(string));

			// Key (MAPPING_NAME, TYPE_ITEM_ID, TYPE_COLLECTION): one mapping name may repeat
			// across type items or collections, but not within both at once.
			TypeDefinitionTable.SetPrimaryKey(TypeDefinitionMappingNameColumn, TypeDefinitionTypeItemIdColumn,
				TypeDefinitionTypeCollectionColumn);

			// TYPE_ITEM_ID references CJ_VERSION.VERSION_ID. DATA_TYPE and ITEM_TYPE reference
			// lookup tables with Rule.None.
			TypeDefinitionTable.AddForeignKey("FK_TYPE_TYPEITEM", VersionIdColumn, TypeDefinitionTypeItemIdColumn);
			TypeDefinitionTable.AddForeignKey("FK_TYPEDEFINITION_DATATYPE", Rule.None, DataTypeDataTypeColumn, TypeDefinitionDataTypeColumn);
			TypeDefinitionTable.AddForeignKey("FK_TYPEDEFINITION_ITEMTYPE", Rule.None, ItemTypeTypeColumn, TypeDefinitionItemTypeColumn);
			Indices.Add(new DataIndex("IX_TYPE_VERSIONID", new DataColumn[] { TypeDefinitionTypeItemIdColumn }));
			// The index covers collection, short name and data type, takes MAPPING_NAME as a
			// second column array, and passes three extra bool arguments.
			Indices.Add(new DataIndex("IX_TYPE_COLL_SHORT_TYPE",
				new DataColumn[] { TypeDefinitionTypeCollectionColumn, TypeDefinitionShortNameColumn, TypeDefinitionDataTypeColumn },
				new DataColumn[] { TypeDefinitionMappingNameColumn }, false, true, true));

			#endregion

			#region CR_CUSTOM_VALUE table declaration /Contains current "dynamical" property values for all objects using the properties defined in CJ_TYPE_DEFINITION/

			// One row per value of a property, keyed by collection, mapping name and the item
			// version that holds the value.
			CustomValueTable = ReferenceDataSet.AddTable("CR_CUSTOM_VALUE");

			CustomValueTypeCollectionColumn = CustomValueTable.AddColumn("TYPE_COLLECTION", typeof(string), false,
				80);
			CustomValueMappingNameColumn = CustomValueTable.AddColumn("MAPPING_NAME", typeof(string), false,
				80);
			CustomValueValueItemIdColumn = CustomValueTable.AddColumn("VALUE_ITEM_ID", typeof(Guid));
			CustomValueDataTypeColumn = CustomValueTable.AddColumn("DATA_TYPE", typeof(int));
			// NUMERIC_VALUE, STRING_VALUE and DATETIME_VALUE are separate typed columns, and
			// DATA_TYPE sits beside them.
			CustomValueNumericValueColumn = CustomValueTable.AddColumn("NUMERIC_VALUE", typeof(double), true);
			CustomValueStringValueColumn = CustomValueTable.AddColumn("STRING_VALUE", typeof(string), false, 255);
			CustomValueDateTimeValueColumn = CustomValueTable.AddColumn("DATETIME_VALUE", typeof(DateTime), true);

			// Key (TYPE_COLLECTION, MAPPING_NAME, VALUE_ITEM_ID): a given item holds at most one
			// value per property.
			CustomValueTable.SetPrimaryKey(CustomValueTypeCollectionColumn, CustomValueMappingNameColumn,
				CustomValueValueItemIdColumn);

			// VALUE_ITEM_ID references CJ_VERSION.VERSION_ID, and DATA_TYPE references
			// CD_DATA_TYPE with Rule.None.
			CustomValueTable.AddForeignKey("FK_CUSTOMVALUE_VALUEITEM", VersionIdColumn, CustomValueValueItemIdColumn);
			CustomValueTable.AddForeignKey("FK_CUSTOMVALUE_DATATYPE", Rule.None, DataTypeDataTypeColumn, CustomValueDataTypeColumn);

			//dependent databases might have lots of items
			Indices.Add(new DataIndex("IX_CUSTOMVALUE_ITEMID", CustomValueValueItemIdColumn));
			// The index is on MAPPING_NAME, with the string and numeric values as a second column
			// array. The two indexes that follow each cover one value column alone.
			Indices.Add(new DataIndex("IX_CUSTUMVALUE_MAPPING",
				new DataColumn[] { CustomValueMappingNameColumn },
				new DataColumn[] { CustomValueStringValueColumn, CustomValueNumericValueColumn }, false, true, true));
			Indices.Add(new DataIndex("IX_CUSTOMVALUE_STRVAL", CustomValueStringValueColumn, false, false, true));
			Indices.Add(new DataIndex("IX_CUSTOMVALUE_NUMVAL", CustomValueNumericValueColumn, false, false, true));
			#endregion

			#region CR_ITEM_AUDITTRAIL table declaration

			// One row per audit entry, keyed by ENTRY_ID. The items it touches are listed in
			// CR_AUDITTRAIL_ITEM.
			ItemAuditTrailTable = ReferenceDataSet.AddTable("CR_ITEM_AUDITTRAIL");

			ItemAuditTrailEntryIdColumn = ItemAuditTrailTable.AddColumn("ENTRY_ID", typeof(Guid));
			// TRANSACTION_NO has no foreign key. TRANSACTION_ID, from
			// VersionWithRefactoredTransactionColumns, does.
			ItemAuditTrailTransactionNumberColumn = ItemAuditTrailTable.AddColumn("TRANSACTION_NO", typeof(long));
			ItemAuditTrailTransactionIdColumn = ItemAuditTrailTable.AddColumn("TRANSACTION_ID", typeof(Guid));
			ItemAuditTrailTransactionIdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey,
				SchemaVersions.VersionWithRefactoredTransactionColumns);
			ItemAuditTrailOperationColumn = ItemAuditTrailTable.AddColumn("OPERATION", typeof(int));
			ItemAuditTrailDescriptionColumn = ItemAuditTrailTable.AddColumn("DESCRIPTION", typeof(string), false);
			ItemAuditTrailItemTypeColumn = ItemAuditTrailTable.AddColumn("ITEM_TYPE", typeof(int));
			
			DetailsPairColumn = ItemAuditTrailTable.AddColumn("DETAILS", typeof(byte[]), true);
			// DETAILS starts at VersionWithDataAuditTrailDetails.
			DetailsPairColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithDataAuditTrailDetails);

			ItemAuditTrailTable.SetPrimaryKey(ItemAuditTrailEntryIdColumn);

			ItemAuditTrailTable.AddForeignKey("FK_AUDITTRAIL_ITEMTYPE", Rule.None, ItemTypeTypeColumn, ItemAuditTrailItemTypeColumn);
			// This link to CT_TRANSACTION uses the overload without Rule.None, while the ITEM_TYPE
			// key above it uses Rule.None.
			ItemAuditTrailTable.AddForeignKey("FK_AUDITTRAILTXN_TXNID", TransactionIdColumn, ItemAuditTrailTransactionIdColumn);

			#endregion //CR_ITEM_AUDITTRAIL table declaration

			#region CR_AUDITTRAIL_ITEM table declaration

			// Lists which items an audit entry touched. The table gets both lock flags.
			ItemAuditTrailItemTable = ReferenceDataSet.AddTable("CR_AUDITTRAIL_ITEM");
			ItemAuditTrailItemTable.ExtendedProperties.Add(DisableLockEscalationPropertyKey, true);
			ItemAuditTrailItemTable.ExtendedProperties.Add(DisallowPageLocksPropertyKey, true);

			ItemAuditTrailItemEntryIdColumn = ItemAuditTrailItemTable.AddColumn("ENTRY_ID", typeof(Guid));
			ItemAuditTrailItemItemIdColumn = ItemAuditTrailItemTable.AddColumn("ITEM_ID", typeof(Guid));
			ItemAuditTrailItemNumberColumn = ItemAuditTrailItemTable.AddColumn("ENTRY_NO", typeof(int));
			ItemAuditTrailItemRelativePathColumn = ItemAuditTrailItemTable.AddColumn("RELATIVE_PATH", typeof(string), false, 255);

			ItemAuditTrailItemTable.SetPrimaryKey(ItemAuditTrailItemItemIdColumn, ItemAuditTrailItemNumberColumn);

			// ENTRY_ID references CR_ITEM_AUDITTRAIL.ENTRY_ID, so that table has to be declared
			// first. ITEM_ID references CT_OBJECT.ID.
			ItemAuditTrailItemTable.AddForeignKey("FK_AUDITTRAIL_ENTRY", ItemAuditTrailEntryIdColumn, ItemAuditTrailItemEntryIdColumn);
			ItemAuditTrailItemTable.AddForeignKey("FK_AUDITTRAIL_ITEM", ItemIdColumn, ItemAuditTrailItemItemIdColumn);
			
			// Index on ENTRY_ID, with true as the third argument, for lookups from an entry to its
			// items.
			Indices.Add(new DataIndex("IX_AUDITTRAIL_ITEM_ENTRY_ID", ItemAuditTrailItemEntryIdColumn, true));

			#endregion //CR_AUDITTRAIL_ITEM table declaration
			#region CR_ACCESS_CONTROL_ENTRY table declaration

			// One row per item, identity and role combination.
			AccessControlEntryTable = ReferenceDataSet.AddTable("CR_ACCESS_CONTROL_ENTRY");

			AccessControlItemIdColumn = AccessControlEntryTable.AddColumn("ITEM_ID", typeof(Guid));

			AccessControlIdentityIdColumn = AccessControlEntryTable.AddColumn("IDENTITY_ID", typeof(Guid));

			AccessControlRoleIdColumn = AccessControlEntryTable.AddColumn("ROLE_ID", typeof(Guid));

			AccessControlTypeColumn = AccessControlEntryTable.AddColumn("ACCESS_CONTROL_TYPE", typeof(int));


			// Key (ITEM_ID, IDENTITY_ID, ROLE_ID): item I, identity U and role R form one row,
			// whose ACCESS_CONTROL_TYPE says what kind of entry it is.
			AccessControlEntryTable.SetPrimaryKey(AccessControlItemIdColumn, AccessControlIdentityIdColumn,
				AccessControlRoleIdColumn);

			AccessControlEntryTable.AddForeignKey("FK_ACCESSCONTROL_ITEM", ItemIdColumn,
				AccessControlItemIdColumn);
			AccessControlEntryTable.AddForeignKey("FK_ACCESSCONTROL_IDENTITY", IdentityIdColumn,
				AccessControlIdentityIdColumn);
			AccessControlEntryTable.AddForeignKey("FK_ACCESSCONTROL_ROLE", RoleIdColumn,
				AccessControlRoleIdColumn);
			// The type lookup foreign key uses the overload without Rule.None, unlike most other
			// foreign keys into CD_* tables.
			AccessControlEntryTable.AddForeignKey("FK_ACCESSCONTROL_TYPE",
				AccessControlTypeTypeColumn, AccessControlTypeColumn);

			#endregion //CR_ACCESS_CONTROL_ENTRY table declaration

			#region CJ_CALIBRATION_SETTING table declaration

			// Calibration settings of a processing method. Each injection and disabled component
			// is identified twice: by an int id and by a Guid copied id.
			CalibrationSettingTable = ReferenceDataSet.AddTable("CJ_CALIBRATION_SETTING");

			CalibrationSettingInjectionIdColumn = CalibrationSettingTable.AddColumn("INJECTION_ID", typeof(int));
			CalibrationSettingInjectionCopiedIdColumn = CalibrationSettingTable.AddColumn("INJECTION_COPIED_ID", typeof(Guid));
			CalibrationSettingInjectionCopiedIdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithCopiedId);
			CalibrationSettingDisabledComponentIdColumn = CalibrationSettingTable.AddColumn("DISABLED_COMPONENT_ID", typeof(int));
			CalibrationSettingDisabledComponentCopiedIdColumn = CalibrationSettingTable.AddColumn("DISABLED_COMPONENT_COPIED_ID", typeof(Guid));
			CalibrationSettingDisabledComponentCopiedIdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithCopiedId);
			CalibrationSettingDisabledChannelColumn = CalibrationSettingTable.AddColumn("DISABLED_CHANNEL", typeof(string),
				false, 255);
			CalibrationSettingProcessingMethodIdColumn = CalibrationSettingTable.AddColumn("PROCESSING_METHOD_ID", typeof(Guid));

			// The primary key uses the two Guid copied-id columns together with channel and
			// method.
			CalibrationSettingTable.SetPrimaryKey(CalibrationSettingInjectionCopiedIdColumn, CalibrationSettingDisabledComponentCopiedIdColumn,
				CalibrationSettingDisabledChannelColumn, CalibrationSettingProcessingMethodIdColumn);
			// The unique constraint repeats that key with the int ids. Both forms must be unique
			// on their own.
			CalibrationSettingTable.AddUniqueConstraint("IX_CALIB_INJ_COMP_CHL_PM", CalibrationSettingInjectionIdColumn,
				CalibrationSettingDisabledComponentIdColumn, CalibrationSettingDisabledChannelColumn,
				CalibrationSettingProcessingMethodIdColumn);
			// Passes ProcessingMethodTable.PrimaryKey, set in the CJ_PROCESSINGMETHOD block,
			// together with a single referencing column.
			CalibrationSettingTable.AddForeignKey("FK_CALIB_SETTING_PROC_METH", ProcessingMethodTable.PrimaryKey,
				CalibrationSettingProcessingMethodIdColumn);

			// Index on PROCESSING_METHOD_ID for finding all settings of one method.
			Indices.Add(new DataIndex("IX_CALIB_METHODID", CalibrationSettingProcessingMethodIdColumn));
			#endregion //CJ_CALIBRATION_SETTING table declaration
			#region CJ_ELECTRONIC_SIGNATURE table declaration

			// One row per signed item version, and the whole table starts at
			// VersionWithElectronicSignature.
			ElectronicSignatureTable = ReferenceDataSet.AddTable("CJ_ELECTRONIC_SIGNATURE");
			ElectronicSignatureTable.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithElectronicSignature);

			ElectronicSignatureItemVersionIdColumn = ElectronicSignatureTable.AddColumn("ITEM_VERSION_ID", typeof(Guid));
			ElectronicSignatureStatusColumn = ElectronicSignatureTable.AddColumn("SIGNATURE_STATUS", typeof(int));
			ElectronicSignatureSubmitTransactionIdColumn = ElectronicSignatureTable.AddColumn("SUBMIT_TXN_ID", typeof(Guid), true);
			// SUBMIT, REVIEW and APPROVE each have a Guid transaction column from
			// VersionWithRefactoredTransactionColumns. The long *_TXN_NO columns below are
			// recalled at that same version.
			ElectronicSignatureSubmitTransactionIdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRefactoredTransactionColumns);
			ElectronicSignatureReviewTransactionIdColumn = ElectronicSignatureTable.AddColumn("REVIEW_TXN_ID", typeof(Guid), true);
			ElectronicSignatureReviewTransactionIdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRefactoredTransactionColumns);
			ElectronicSignatureApproveTransactionIdColumn = ElectronicSignatureTable.AddColumn("APPROVE_TXN_ID", typeof(Guid), true);
			ElectronicSignatureApproveTransactionIdColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithRefactoredTransactionColumns);
			ElectronicSignatureSignedHashColumn = ElectronicSignatureTable.AddColumn("SIGNED_HASH", typeof(byte[]), true);
			ElectronicSignatureSubmitUserNameColumn = ElectronicSignatureTable.AddColumn("SUBMIT_USERNAME", typeof(string), false, 64);
			// The submit and review user names and ADDITIONAL_USERDATA start at
			// VersionWithSignatureUserData.
			ElectronicSignatureSubmitUserNameColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithSignatureUserData);
			ElectronicSignatureReviewUserNameColumn = ElectronicSignatureTable.AddColumn("REVIEW_USERNAME", typeof(string), false, 64);
			ElectronicSignatureReviewUserNameColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithSignatureUserData);
			ElectronicSignatureApproveUserNameColumn = ElectronicSignatureTable.AddColumn("APPROVE_USERNAME", typeof(string), false, 64);
			// APPROVE_USERNAME starts only at VersionWithFixedApproveUserColumnName, where the
			// trailing-blank column below is recalled.
			ElectronicSignatureApproveUserNameColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithFixedApproveUserColumnName);
			ElectronicSignatureAdditionalUserDataColumn = ElectronicSignatureTable.AddColumn("ADDITIONAL_USERDATA", typeof(string), false);
			ElectronicSignatureAdditionalUserDataColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithSignatureUserData);
			ElectronicSignatureSubmitTransactionNumberColumn = ElectronicSignatureTable.AddColumn("SUBMIT_TXN_NO", typeof(long), true);
			// SUBMIT_TXN_NO and its two siblings are longs declared with true. All three are
			// recalled at VersionWithRefactoredTransactionColumns.
			ElectronicSignatureSubmitTransactionNumberColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithRefactoredTransactionColumns);
			ElectronicSignatureReviewTransactionNumberColumn = ElectronicSignatureTable.AddColumn("REVIEW_TXN_NO", typeof(long), true);
			ElectronicSignatureReviewTransactionNumberColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithRefactoredTransactionColumns);
			ElectronicSignatureApproveTransactionNumberColumn = ElectronicSignatureTable.AddColumn("APPROVE_TXN_NO", typeof(long), true);
			ElectronicSignatureApproveTransactionNumberColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithRefactoredTransactionColumns);
			// The name literal ends in two spaces, and the declared column name contains them.
			// Older schemas, from VersionWithSignatureUserData up to the recall at
			// VersionWithFixedApproveUserColumnName, are described with this name.
			ElectronicSignatureApproveUserNameTrailingBlanksColumn = ElectronicSignatureTable.AddColumn("APPROVE_USERNAME  ", typeof(string), false, 64);
			ElectronicSignatureApproveUserNameTrailingBlanksColumn.ExtendedProperties.Add(MinimumSchemaVersionPropertyKey, SchemaVersions.VersionWithSignatureUserData);
			ElectronicSignatureApproveUserNameTrailingBlanksColumn.ExtendedProperties.Add(RecalledSchemaVersionPropertyKey, SchemaVersions.VersionWithFixedApproveUserColumnName);

			// ITEM_VERSION_ID is both the primary key and the link to CJ_VERSION, so a version has
			// at most one signature row.
			ElectronicSignatureTable.SetPrimaryKey(ElectronicSignatureItemVersionIdColumn);
			ElectronicSignatureTable.AddForeignKey("FK_SIGNATURE_VERSION", VersionTable.PrimaryKey, ElectronicSignatureTable.PrimaryKey);
			// Each of the three Guid transaction columns gets a Rule.None foreign key to
			// CT_TRANSACTION.
			ElectronicSignatureTable.AddForeignKey("FK_SIGNATURE_SUBMIT_TXNID", Rule.None, TransactionIdColumn, ElectronicSignatureSubmitTransactionIdColumn);
			ElectronicSignatureTable.AddForeignKey("FK_SIGNATURE_REVIEW_TXNID", Rule.None, TransactionIdColumn, ElectronicSignatureReviewTransactionIdColumn);
			ElectronicSignatureTable.AddForeignKey("FK_SIGNATURE_APPROVE_TXNID", Rule.None, TransactionIdColumn, ElectronicSignatureApproveTransactionIdColumn);
			#endregion

			#endregion //Unversioned helper tables
			#endregion

			#region Fill up table records

			#region CD_OBJECTTYPE
			//Add the special type for the root directory.
			ItemTypeTable.AddEnumRow(ItemTypeId.None);

			// Rows are added only here, after every table and key has been declared. The foreign
			// keys above name this table's TYPE column, not its rows.
			foreach (ItemTypeId type in DataSetExtensions.DistinctValues(typeof(ItemTypeId)))
			{
				// A switch is used instead of an if so that the two skipped values share one case.
				switch (type)
				{
					// None was already added by AddEnumRow just above. A second row with the same
					// TYPE would clash with CD_OBJECTTYPE's primary key.
					case ItemTypeId.None:
					// UnknownEnumValue gets no row, so CJ_VERSION.TYPE, CR_ITEM_ORDER.CHILD_TYPE,
					// CJ_TYPE_DEFINITION.ITEM_TYPE and CR_ITEM_AUDITTRAIL.ITEM_TYPE have no row to
					// point at for it.
					case ItemTypeId.UnknownEnumValue:
						// Inside a switch in a loop, continue moves on to the next enum value.
						continue;
					default:
						//This string formatting is necessary since C# enum doesn't allow numbers as the beginning
						//of their element names.
						string typeName = "I" + DataSetExtensions.FirstNameOf(type);
						// The stored name is the enum name with a leading "I". For example, a
						// member named "Sequence" is stored as "ISequence"; an alias name adds no row.
						ItemTypeTable.AddDomainTableRow((int)type, typeName);
						// break only leaves the switch. The foreach then continues with the next
						// value.
						break;
				}
			}
			#endregion

			#region CD_SAMPLETYPE

			// The other lookups use FillTableFromEnum directly. Only ItemTypeId needs the
			// hand-written loop, for the "I" prefix and the two skipped values.
			SampleTypeTable.FillTableFromEnum(typeof(SampleType));

			// Extra row -1 "Any", added after the enum rows. If the enum also had a value of -1,
			// two rows would share that key.
			SampleTypeTable.AddDomainTableRow(-1, "Any");

			#endregion

			#region CD_SAMPLESTATUS

			// Fills CD_SAMPLESTATUS, the target of CJ_SAMPLE.SAMPLE_STATUS.
			InjectionStatusTable.FillTableFromEnum(typeof(InjectionStatus));
			#endregion

			#region CD_LINK_TYPE
			// Fills CD_LINK_TYPE, the target of CR_LINKED_ITEM.LINK_TYPE.
			LinkTypeTable.FillTableFromEnum(typeof(LinkType));

			#endregion

			#region CD_LINK_USAGE
			// Fills CD_LINK_USAGE, whose values also form part of CR_LINKED_ITEM's primary key.
			LinkUsageTable.FillTableFromEnum(typeof(LinkUsage));

			#endregion

			#region CD_DATA_TYPE
			// Fills CD_DATA_TYPE, shared by CJ_TYPE_DEFINITION and CR_CUSTOM_VALUE.
			DataTypeTable.FillTableFromEnum(typeof(ValueTypeId));

			#endregion

			#region CD_IDENTITY_TYPE
			// Fills CD_IDENTITY_TYPE, the target of CT_IDENTITY.IDENTITY_TYPE.
			IdentityTypeTable.FillTableFromEnum(typeof(IdentityType));

			#endregion

			#region CD_ACCESS_CONTROL_TYPE
			// Last lookup filled, the target of CR_ACCESS_CONTROL_ENTRY.ACCESS_CONTROL_TYPE. The
			// static constructor ends here.
			AccessControlTypeTable.FillTableFromEnum(typeof(AccessControlEntryType));
			#endregion

			#endregion //Fill up table records
		}
	}
}
