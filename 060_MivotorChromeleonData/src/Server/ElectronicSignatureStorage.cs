/*
 * Reads and writes the electronic signature row of item versions through a CommandManager. A fixed
 * list of column bindings maps ElectronicSignatureTransferData properties to table columns. Every
 * operation first filters that list by statement type and by whether the given schema version uses
 * each of a binding's columns. Load selects the signatures visible at a transaction number,
 * splitting the item ids into chunks to stay within FieldStorage.MaxParametersPerCommand.
 * UpdateLogically calls Exists first and then deletes, updates or inserts; Insert and
 * UpdateImplementation both build their column values through GetValues.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using log4net;

namespace Mivotor.Chromeleon.Data.Server
{
    internal class ElectronicSignatureStorage
    {
        /// <summary>
        /// Performance logger that the PerformanceTimer in Insert writes to.
        /// </summary>
        private static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(ElectronicSignatureStorage)));

        public ElectronicSignatureStorage(CommandManager commandManager)
        {
            if (commandManager == null)
            {
                throw new ArgumentNullException("commandManager");
            }
            CommandManager = commandManager;
            // The order of this list sets the order of the selected columns in Load and of the
            // entries GetValues adds. Each binding also declares which statement types it takes
            // part in.
            ColumnBindings = new List<ColumnBinding>
            {
                new SimpleColumnBinding(DatabaseSchema.ElectronicSignatureStatusColumn, "SignatureStatus"),
                new SimpleColumnBinding(DatabaseSchema.ElectronicSignatureSignedHashColumn, "SignedHash"),
                new GuidColumnBinding(DatabaseSchema.ElectronicSignatureSubmitTransactionIdColumn, "SubmitTransaction", true),
                new GuidColumnBinding(DatabaseSchema.ElectronicSignatureReviewTransactionIdColumn, "ReviewTransaction", true),
                new GuidColumnBinding(DatabaseSchema.ElectronicSignatureApproveTransactionIdColumn, "ApproveTransaction", true),
                new SimpleColumnBinding(DatabaseSchema.ElectronicSignatureSubmitUserNameColumn, "SubmitUserName"),
                new SimpleColumnBinding(DatabaseSchema.ElectronicSignatureReviewUserNameColumn, "ReviewUserName"),
                new SimpleColumnBinding(DatabaseSchema.ElectronicSignatureApproveUserNameColumn, "ApproveUserName"),
                new SimpleColumnBinding(DatabaseSchema.ElectronicSignatureAdditionalUserDataColumn, "AdditionalUserData")
            };
        }

        /// <summary>
        /// Wraps the batch Load for a single id and never returns null: if no row is visible for
        /// the item, an empty ElectronicSignatureTransferData is returned.
        /// </summary>
        public ElectronicSignatureTransferData Load(Guid itemId, long versionTransactionNumber, Version schemaVersion)
        {
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }
            IDictionary<Guid, ElectronicSignatureTransferData> versionSignatures = Load(new Guid[] { itemId }, versionTransactionNumber, schemaVersion);
            ElectronicSignatureTransferData data;
            if (!versionSignatures.TryGetValue(itemId, out data))
            {
                data = new ElectronicSignatureTransferData();
            }
            return data;
        }

        public IDictionary<Guid, ElectronicSignatureTransferData> Load(IEnumerable<Guid> itemIds, long versionTransactionNumber, Version schemaVersion)
        {
            if (itemIds == null)
            {
                throw new ArgumentNullException("itemIds");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }
            // A binding is kept only if it takes part in Select and the schema version uses every
            // one of its columns. One unused column drops the whole binding, so its properties
            // stay at their defaults on the loaded objects.
            List<ColumnBinding> applicableBindings = new List<ColumnBinding>();
            foreach (ColumnBinding binding in ColumnBindings)
            {
                if ((binding.StatementTypes & StatementTypes.Select) != 0)
                {
                    bool isApplicable = true;
                    foreach (DataColumn column in binding.GetColumns(schemaVersion))
                    {
                        if (!DatabaseSchema.IsUsedBySchema(column, schemaVersion))
                        {
                            isApplicable = false;
                            break;
                        }
                    }
                    if (isApplicable)
                    {
                        applicableBindings.Add(binding);
                    }
                }
            }

            // The item id column comes first so each result row can be keyed back to its item.
            List<DataColumn> columns = new List<DataColumn>(new DataColumn[]
                                                                {
                                                                    DatabaseSchema.VersionItemIdColumn
                                                                });
            foreach (ColumnBinding binding in applicableBindings)
            {
                foreach (DataColumn column in binding.GetColumns(schemaVersion))
                {
                    columns.Add(column);
                }
            }

            Dictionary<Guid, ElectronicSignatureTransferData> itemIdToSignatureMap = new Dictionary<Guid, ElectronicSignatureTransferData>();
            // Chunks hold at most 300 - 2 = 298 ids, because the two transaction-number conditions
            // use two more parameters.
            foreach (IEnumerable<Guid> chunk in ChunkEnumerator.GetChunks(itemIds, FieldStorage.MaxParametersPerCommand - 2))
            {
                List<QueryExpression> queryConditions = new List<QueryExpression>();
                int nextParameterOffset = 0;
                // Parameters 0 and 1 hold the transaction number and the IN list starts at offset
                // 2. Together the conditions select the version created at or before the
                // transaction number and invalidated after it.
                queryConditions.Add(new ColumnOperatorValueExpression(CommandManager.ConnectionMetadata, DatabaseSchema.VersionCreateTransactionNumberColumn, versionTransactionNumber, "<=", nextParameterOffset++));
                queryConditions.Add(new ColumnOperatorValueExpression(CommandManager.ConnectionMetadata, DatabaseSchema.VersionInvalidateTransactionNumberColumn, versionTransactionNumber, ">", nextParameterOffset++));
                queryConditions.Add(new ColumnOperatorInExpression(CommandManager.ConnectionMetadata, DatabaseSchema.VersionItemIdColumn, "IN", chunk.Cast<object>(), nextParameterOffset));
                var resultSet = CommandManager.Select(queryConditions, columns, Enumerable.Empty<OrderColumn>());
                foreach (IDictionary<DataColumn, object> result in resultSet)
                {
                    ElectronicSignatureTransferData version = new ElectronicSignatureTransferData();
                    var itemId = (Guid)result[DatabaseSchema.VersionItemIdColumn];
                    foreach (ColumnBinding binding in applicableBindings)
                    {
                        binding.DataRowToObject(result, version);
                    }
                    // Dictionary.Add throws ArgumentException if the query returns two rows for
                    // the same item id. Items with no row are simply absent from the map.
                    itemIdToSignatureMap.Add(itemId, version);
                }
            }
            return itemIdToSignatureMap;
        }

        /// <summary>
        /// The item version id is added after GetValues, so the bindings never supply the key
        /// column. schemaVersion is not checked here; it is passed on to GetValues.
        /// </summary>
        public void Insert(Guid versionId, ElectronicSignatureTransferData signature, Version schemaVersion)
        {
            if (signature == null)
            {
                throw new ArgumentNullException("signature");
            }
            // The timer covers building the values and running the insert.
            using (new PerformanceTimer("Insert", ConnectionId, PerformanceLog))
            {
                IDictionary<DataColumn, object> values = GetValues(signature, StatementTypes.Insert, schemaVersion);
                values.Add(DatabaseSchema.ElectronicSignatureItemVersionIdColumn, versionId);
                CommandManager.Insert(values);
            }
        }

        /// <summary>
        /// A null signature, or one whose status is NotSigned, means "no signature": any existing
        /// row is deleted and nothing is written. Otherwise the method picks update or insert from
        /// a separate Exists query, so it needs two round trips.
        /// </summary>
        public void UpdateLogically(Guid versionId, ElectronicSignatureTransferData signature, Version schemaVersion)
        {
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }
            if (signature == null || signature.SignatureStatus == SignatureStatus.NotSigned)
            {
                if (Exists(versionId))
                {
                    Delete(new Guid[] { versionId });
                }
                return;
            }
            
            if (Exists(versionId))
            {
                UpdateImplementation(versionId, signature, schemaVersion);
            }
            else
            {
                Insert(versionId, signature, schemaVersion);
            }
        }

        /// <summary>
        /// The IN list is the only condition, so each chunk can use all 300 parameters, starting at
        /// offset 0.
        /// </summary>
        public void Delete(IEnumerable<Guid> versionIds)
        {
            if (versionIds == null)
            {
                throw new ArgumentNullException("versionIds");
            }
            foreach (var chunk in ChunkEnumerator.GetChunks(versionIds, FieldStorage.MaxParametersPerCommand))
            {
                QueryExpression whereCondition = new ColumnOperatorInExpression(CommandManager.ConnectionMetadata, DatabaseSchema.ElectronicSignatureItemVersionIdColumn, "IN", chunk.Cast<object>(), 0);
                CommandManager.Delete(new QueryExpression[] { whereCondition });
            }
        }

        /// <summary>
        /// Runs COUNT(1) with an equality parameter on the item version id column. Any non-zero
        /// count, including more than one row, returns true.
        /// </summary>
        public bool Exists(Guid itemVersionId)
        {
            var expression = new SelectExpression(CommandManager.SyntaxHelper, "SIGNATURE_COUNT", "COUNT(1)", typeof(int), null);
            var parameters = new Dictionary<DataColumn, object>
            {
                {DatabaseSchema.ElectronicSignatureItemVersionIdColumn, itemVersionId}
            };
            var signatureCount = CommandManager.SelectScalar<int>(parameters, expression);
            return signatureCount != 0;
        }

        /// <summary>
        /// A plain version comparison against the first schema version that has electronic
        /// signatures.
        /// </summary>
        public bool IsSignatureSupportedBySchema(Version schemaVersion)
        {
            return schemaVersion >= SchemaVersions.VersionWithElectronicSignature;
        }

        private CommandManager CommandManager { get; set; }
        private static ILog PerformanceLog { get { return s_PerformanceLog; } }
        private IEnumerable<ColumnBinding> ColumnBindings { get; set; }
        private string ConnectionId { get { return CommandManager.ConnectionManager.ConnectionId; } }

        /// <summary>
        /// Updates the row matched by the version id with the values of the bindings that take part
        /// in Update statements.
        /// </summary>
        private void UpdateImplementation(Guid versionId, ElectronicSignatureTransferData signature, Version schemaVersion)
        {
            if (signature == null)
            {
                throw new ArgumentNullException("signature");
            }
            var parameters = new Dictionary<DataColumn, object>
            {
                {DatabaseSchema.ElectronicSignatureItemVersionIdColumn, versionId}
            };
            IDictionary<DataColumn, object> values = GetValues(signature, StatementTypes.Update, schemaVersion);
            CommandManager.Update(values, parameters, -1);
        }

        /// <summary>
        /// Applies the same schema filter as Load, but for the given statement type. Each
        /// applicable binding writes its entries into the shared dictionary. If no binding applies,
        /// the dictionary is returned empty.
        /// </summary>
        private IDictionary<DataColumn, object> GetValues(ElectronicSignatureTransferData signature, StatementTypes statementType, Version schemaVersion)
        {
            var values = new Dictionary<DataColumn, object>();
            foreach (ColumnBinding binding in ColumnBindings)
            {
                if ((binding.StatementTypes & statementType) != 0)
                {
                    bool isApplicable = true;
                    foreach (DataColumn column in binding.GetColumns(schemaVersion))
                    {
                        if (!DatabaseSchema.IsUsedBySchema(column, schemaVersion))
                        {
                            isApplicable = false;
                            break;
                        }
                    }
                    if (isApplicable)
                    {
                        binding.ObjectToDataRow(signature, values, schemaVersion);
                    }
                }
            }
            return values;
        }
    }
}
