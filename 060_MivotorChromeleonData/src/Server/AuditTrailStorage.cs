using System.Data;
using Mivotor.Chromeleon.Data.Common;


namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Storage for audit trails.
    /// </summary>
    internal class AuditTrailStorage : RawDataItemStorage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AuditTrailStorage"/> class.
        /// </summary>
        public AuditTrailStorage(CommandManager commandManager, GeneralStorages generalStorages,
            DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages,
            VersionCompatibility compatibility)
            : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
        {
            // These bindings add audit trail columns to the version row on top of those the base
            // class binds.
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.AuditTrailFileIdColumn, "RawFileId"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.AuditTrailFileHashColumn, "RawFileHash"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.AuditTrailInstrumentColumn, "Instrument"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.AuditTrailHighestSeverityColumn, "HighestSeverity"));
            // The start time is split across a UTC column, a local time column and a time zone
            // offset column.
            VersionColumnBindings.Add(new DateTimeOffsetBinding(DatabaseSchema.AuditTrailStartTimeColumn, DatabaseSchema.AuditTrailStartTimeLocalColumn, DatabaseSchema.AuditTrailTimeZoneOffsetColumn, "StartDateTime"));
        }


        /// <summary>
        /// Gets the type of this storage.
        /// </summary>
        public override ItemTypeId ItemType
        {
            get { return ItemTypeId.AuditTrail; }
        }


        /// <summary>
        /// Creates an empty transfer data object for version data.
        /// </summary>
        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new AuditTrailTransferData();
        }


        /// <summary>
        /// Gets the schema column for the file id.
        /// </summary>
        protected override DataColumn FileIdColumn
        {
            // The base class uses this column to locate the raw file that belongs to a version.
            get { return DatabaseSchema.AuditTrailFileIdColumn; }
        }
    }
}
