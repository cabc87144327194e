using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Represents the base storage class for raw data objects (metadata).
    /// </summary>
    internal abstract class RawDataItemStorage : DataItemStorage
    {
        #region Abstract properties

        /// <summary>
        /// Gets the file id column.
        /// </summary>
        protected abstract DataColumn FileIdColumn { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RawDataItemStorage"/> class.
        /// </summary>
        /// <param name="commandManager">The command manager for database interaction.</param>
        /// <param name="commonStorages">A collection of the common storages.</param>
        /// <param name="itemStorages">A collection of all known item storages.</param>
        /// <param name="simpleItemStorages">A collection of all known simple item storages.</param>
        /// <param name="compatibility">A bit mask indicating which versions are compatible.</param>
        protected RawDataItemStorage(
            CommandManager commandManager,
            GeneralStorages commonStorages,
            DataItemStorages itemStorages,
            SimpleItemStorages simpleItemStorages,
            VersionCompatibility compatibility)
            : base(commandManager, commonStorages, itemStorages, simpleItemStorages, compatibility)
        {
        }

        #endregion

        #region Base class overrides

        /// <summary>
        /// Deletes the given version.
        /// </summary>
        /// <param name="currentVersion">The version to be deleted.</param>
        /// <param name="schemaVersion">The version of the database schema.</param>
        /// <returns>The raw file id, if the version has one and its raw data is not to be kept.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="basePath"/> is null.</exception>
        protected override string DeleteVersion(VersionRecord currentVersion, bool isOnlyVersion, CopiedItemPath basePath, IList<CopiedItemPath> rawDataToKeep, Version schemaVersion)
        {
            // basePath is checked first because the version's path is built from it before
            // anything is deleted.
            if (basePath == null)
            {
                throw new ArgumentNullException("basePath");
            }

            string rawFileId = null;

            CopiedItemPath versionPath = new CopiedItemPath(basePath, currentVersion.CopiedId, currentVersion.ParentRelation);

            // A null keep list means no raw data is kept, so the version's file id is looked up
            // and returned to the caller.
            if (rawDataToKeep == null || !rawDataToKeep.Contains(versionPath))
            {
                // delete the raw file id of the given version
                rawFileId = GetRawFileId(currentVersion.VersionId);
            }

            // The file id lookup is placed before this call, so it queries the version's row
            // before the base deletion runs.
            base.DeleteVersion(currentVersion, isOnlyVersion, basePath, rawDataToKeep, schemaVersion);

            // Null when the version's raw data is in the keep list or it has no string file id.
            return rawFileId;
        }

        #endregion

        #region Raw data file ids storage access methods

        /// <summary>
        /// Gets the raw data file id for the given version ids.
        /// </summary>
        /// <param name="versionIds">A collection of version ids.</param>
        /// <returns>An enumerable with the raw data file ids.</returns>
        public IEnumerable<string> GetRawFileIdsFromVersionIds(IEnumerable<Guid> versionIds)
        {
            // Values can contain null for rows whose file id is not a string.
            IDictionary<Guid, string> rawDataVersionIdDictionary = this.GetRawFileIds(versionIds, DatabaseSchema.VersionIdColumn);

            return rawDataVersionIdDictionary.Values;
        }

        /// <summary>
        /// Gets the raw data file ids for the given item ids.
        /// </summary>
        /// <param name="itemIds">A collection of item ids.</param>
        /// <returns>A <see cref="IDictionary{T1, T2}"/> mapping versionIds to the corresponding raw data file ids.</returns>
        public IDictionary<Guid, string> GetRawFileIdsFromItemIds(IEnumerable<Guid> itemIds)
        {
            // Result keys are read from the item id column here, so they are item ids.
            return this.GetRawFileIds(itemIds, DatabaseSchema.VersionItemIdColumn);
        }

        /// <summary>
        /// Gets the raw file id of the given version if it exists.
        /// </summary>
        /// <param name="versionId">The id of the version.</param>
        /// <returns>The id of the rawfile or null.</returns>
        private string GetRawFileId(Guid versionId)
        {
            List<QueryExpression> filters = new List<QueryExpression>();
            filters.Add(new ColumnEqualsValueExpression(this.MetaData, DatabaseSchema.VersionIdColumn, versionId, 0));

            // Any non-string result, such as DBNull, becomes null through the 'as' cast below.
            object result = this.CommandManager.SelectScalar(filters, this.FileIdColumn);

            var rawFileId = result as String;
            return rawFileId;
        }

        /// <summary>
        /// Gets the raw data file IDs for a given list of version IDs.
        /// </summary>
        /// <remarks>
        /// For performance reasons, this method can handle more than the maximum number of parameters by executing multiple
        /// SELECT statements.
        /// </remarks>
        /// <param name="versionIds">A list of version IDs.</param>
        /// <param name="idColumn">The column ID.</param>
        /// <returns>A dictionary where the key is the version ID and the value the file ID.</returns>
        private IDictionary<Guid, string> GetRawFileIds(IEnumerable<Guid> versionIds, DataColumn idColumn)
        {
            // Keys are whatever idColumn holds: version ids or item ids, depending on the caller.
            Dictionary<Guid, string> rawDataVersionIdDictionary = new Dictionary<Guid, string>();

            // the chunk size is less than 2100, because Data Server uses additional parameter values for the SQL exRESULT work table
            // to speed up deletion
            int chunkSize = 300;

            // the IN operator is limited to 2100 items; this is especially a problem for the IN operator with subselects
            // therefore we need to execute multiple SELECT statements in this case
            foreach (IEnumerable<Guid> versionIdChunk in ChunkEnumerator.GetChunks(versionIds, chunkSize))
            {
                // Each chunk becomes one IN list of at most 300 values. For example, 1000 ids give
                // four selects of 300, 300, 300 and 100.
                QueryExpression versionIdFilter = new ColumnOperatorInExpression(this.MetaData, idColumn, "IN", versionIdChunk.Cast<object>(), 0);

                List<DataColumn> columns = new List<DataColumn>() { idColumn, this.FileIdColumn };

                foreach (IDictionary<DataColumn, object> resultRow in this.CommandManager.Select(new[] { versionIdFilter }, columns, new OrderColumn[] { }))
                {
                    Guid currentVersionId = (Guid)resultRow[idColumn];
                    // DBNull or any other non-string file id is stored as null.
                    string rawFileId = resultRow[this.FileIdColumn] as string;

                    // Add throws if the same key comes back twice, including across different
                    // chunks.
                    rawDataVersionIdDictionary.Add(currentVersionId, rawFileId);
                }
            }

            return rawDataVersionIdDictionary;
        }
        #endregion
    }
}
