using System;
using System.Collections.Generic;
using System.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Utilities;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// The data presentation layout specific storage.
    /// </summary>
    /// <remarks>
    /// Handles XML-encapsulated blobs of data
    /// </remarks>
    internal class DataPresentationLayoutStorage : DataItemStorage
    {
        #region public constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPresentationLayoutStorage"/> class.
        /// </summary>
        /// <param name="commandManager">
        /// The executes all SQL data base commands.
        /// </param>
        /// <param name="generalStorages">
        /// Access to general storages.
        /// </param>
        /// <param name="itemStorages">
        /// The class to store derived class data item records.
        /// </param>
        /// <param name="simpleItemStorages">
        /// The class to store simple item records.
        /// </param>
        /// <param name="compatibility">
        /// Indicates if the data storage and format are compatible
        /// </param>
        public DataPresentationLayoutStorage(
                CommandManager commandManager,
                GeneralStorages generalStorages,
                DataItemStorages itemStorages,
                SimpleItemStorages simpleItemStorages,
                VersionCompatibility compatibility)
            : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
        {
        }

        #endregion

        #region overloaded public properties of DataService

        /// <summary>
        /// Returns the type of item this class handles
        /// </summary>
        public override ItemTypeId ItemType
        {
            get { return ItemTypeId.DataPresentationLayout; }
        }

        #endregion

        #region overloaded protected methods of DataStorage

        /// <summary>
        /// Creates an empty version transfer data object.
        /// </summary>
        /// <returns>
        /// An empty version transfer data object.
        /// </returns>
        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            // GetVersionValues casts the transfer data to this type, so the two must stay in step.
            return new DataPresentationLayoutTransferData();
        }

        /// <summary>
        /// Creates columns based on a schema version.
        /// </summary>
        /// <returns>
        /// The version columns.
        /// </returns>
        /// <param name="statementTypes">
        /// The statement type(s).
        /// </param>
        /// <param name="schemaVersion">
        /// The database schema version that specifies which columns to add.
        /// </param>
        /// <remarks>This allows creating custom columns based on an older schema version.</remarks>
        protected override IEnumerable<DataColumn> GetVersionColumns(
            StatementTypes statementTypes,
            Version schemaVersion)
        {
            // Base columns come first, and GetVersionValues yields the base values first in the
            // same order.
            foreach (var dataColumn in base.GetVersionColumns(statementTypes, schemaVersion))
            {
                yield return dataColumn;
            }

            // Data Presentation Layouts store XmlData instead of CompData
            yield return DatabaseSchema.DataPresentationLayoutXmlDataColumn;

            if (DatabaseSchema.IsUsedBySchema(DatabaseSchema.DataPresentationLayoutCompDataColumn, schemaVersion))
            {
                yield return DatabaseSchema.DataPresentationLayoutCompDataColumn;
            }
        }

        /// <summary>
        /// Create values based on a schema version.
        /// </summary>
        /// <returns>
        /// The version values (as many as returned from <see cref="DataStorage.GetVersionColumns"/>).
        /// </returns>
        /// <param name="version">
        /// The version transfer data.
        /// </param>
        /// <param name="statementTypes">
        /// The statement type(s).
        /// </param>
        /// <param name="schemaVersion">
        /// The database schema version that specifies which columns to add.
        /// </param>
        /// <remarks>This allows creating custom values based on an older schema version.</remarks>
        protected override IEnumerable<object> GetVersionValues(
            VersionTransferData version,
            StatementTypes statementTypes,
            Version schemaVersion)
        {
            // The version must be a DataPresentationLayoutTransferData. Any other type gives null
            // here, and reading BlobData below throws. Being an iterator, this runs only once the
            // values are enumerated.
            var dataPresentationLayoutVersion = version as DataPresentationLayoutTransferData;

            //Additional base fields first
            foreach (var data in base.GetVersionValues(version, statementTypes, schemaVersion))
            {
                yield return data;
            }

            // Data Presentation Layouts store XmlData instead of CompData
            if (version.TypeVersion >= SchemaVersions.VersionWithCompressedColumns
                && DatabaseSchema.IsUsedBySchema(DatabaseSchema.DataPresentationLayoutCompDataColumn, schemaVersion))
            {
                // Keeps the XmlData slot filled so the values stay aligned with the columns. This
                // test uses the item's TypeVersion and whether the schema has the CompData column.
                yield return string.Empty; // to be safe: it should not be referenced
            }
            else
            {
                // Item versions older than VersionWithCompressedColumns, or schemas without the
                // CompData column, get their blob written as uncompressed XML text.
                string uncompressedXml = XmlCompressor.Uncompress(dataPresentationLayoutVersion.BlobData);
                yield return uncompressedXml;
            }

            // Same test as in GetVersionColumns, so a CompData value is added only when that
            // column was added. Both lists must keep the same count and order.
            if (DatabaseSchema.IsUsedBySchema(DatabaseSchema.DataPresentationLayoutCompDataColumn, schemaVersion))
            {
                // The blob goes into CompData without being uncompressed.
                yield return dataPresentationLayoutVersion.BlobData;
            }
        }
        #endregion
    }
}
