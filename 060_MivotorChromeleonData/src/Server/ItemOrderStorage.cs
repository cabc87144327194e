/*
 * Keeps the database rows that record, for each parent, child type and relation, which child sits
 * at which sequence position, and over which span of transaction numbers each row holds. Append is
 * the entry point. For each collection it checks whether the parent has a versioned ancestor and
 * whether the save context enables versioning. From that it deletes or invalidates existing rows,
 * writes the new rows through Insert, and in versioned cases calls MergeAndSplitOrder to collapse
 * consecutive row versions of a child whose position did not change. Insert and MergeAndSplitOrder
 * pack many statements into one batch command, which is executed before it would pass 300
 * parameters. All database access goes through the CommandManager passed to the constructor, and
 * ItemInfoTools answers the versioning questions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using Mivotor.Chromeleon.Data.Common;
using log4net;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Holds no state of its own beyond the two collaborators, so every public call works directly
    /// against the database through CommandManager.
    /// </summary>
    internal class ItemOrderStorage
    {
        /// <summary>
        /// Shared by all instances; handed to each PerformanceTimer so that Insert and Append
        /// timings go to a performance-specific logger.
        /// </summary>
        private static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(ItemOrderStorage)));


        /// <summary>
        /// Both collaborators are required and are kept in private properties that every method
        /// below reads.
        /// </summary>
        public ItemOrderStorage(CommandManager commandManager, ItemInfoTools infoTools)
        {
            if (commandManager == null)
                throw new ArgumentNullException("commandManager");

            if (infoTools == null)
                throw new ArgumentNullException("infoTools");

            ItemInfoTools = infoTools;
            CommandManager = commandManager;
        }


        /// <summary>
        /// Writes one row per element, taking the parent, child type and relation from each pair's
        /// key. Each row gets its own INSERT statement whose parameters are numbered from a running
        /// offset, so that many statements can share one batch command without name clashes.
        /// Elements with a negative Index are skipped and never written.
        /// </summary>
        public void Insert(ICollection<KeyValuePair<ChildCollectionKey, IList<ItemOrderTransferData>>>
            orders)
        {
            // Counts every element, including ones skipped later for a negative Index. When the
            // total is zero the method does nothing, not even timing.
            int count = orders.Sum(pair => pair.Value.Count);
            if (count > 0)
            {
                // The timer is disposed at the end of the using block, so it covers building and
                // executing every batch.
                using (new PerformanceTimer("Insert", count, ConnectionId, PerformanceLog))
                {
                    if (orders == null)
                        throw new ArgumentNullException("orders");

                    // The column order matches the order in which values are added for each row
                    // below. The command text and the parameters are both numbered from the same
                    // offset, so the placeholders line up.
                    List<DataColumn> columns = new List<DataColumn>
                    {
                        DatabaseSchema.ItemOrderParentIdColumn,
                        DatabaseSchema.ItemOrderChildTypeColumn,
                        DatabaseSchema.ItemOrderRelationColumn,
                        DatabaseSchema.ItemOrderChildIdColumn,
                        DatabaseSchema.ItemOrderSequentialNumberColumn,
                        DatabaseSchema.ItemOrderCreateTransactionNumberColumn,
                        DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn,
                    };

                    // Number of parameters already used by statements in the current batch; the
                    // next statement's parameters start here.
                    int paramCountOffset = 0;

                    List<KeyValuePair<string, IEnumerable<CommandParameter>>> commands =
                        new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();

                    foreach (var pair in orders)
                    {
                        ChildCollectionKey collectionInfo = pair.Key;
                        IList<ItemOrderTransferData> collection = pair.Value;

                        foreach (var element in collection)
                        {
                            // A negative Index marks an element that must not be stored.
                            if (element.Index < 0)
                                continue;

                            List<KeyValuePair<DataColumn, object>> values =
                                new List<KeyValuePair<DataColumn, object>>();

                            values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderParentIdColumn, collectionInfo.ParentId));
                            values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderChildTypeColumn, collectionInfo.ChildType));
                            values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderRelationColumn, collectionInfo.RelationType));
                            values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderChildIdColumn, element.ChildId));
                            values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderSequentialNumberColumn, element.Index));
                            values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderCreateTransactionNumberColumn, element.CreateTransactionNumber));
                            values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn, element.InvalidateTransactionNumber));

                            // Text and parameters are built with the same offset so each
                            // statement's placeholders refer to its own seven values.
                            string insertCommandText = CommandManager.CreateInsertCommandText(columns, paramCountOffset);
                            IEnumerable<CommandParameter> cmdParameters =
                                CommandManager.GetParametersFromColumnValues(values, paramCountOffset);
                            commands.Add(new KeyValuePair<string, IEnumerable<CommandParameter>>(insertCommandText, cmdParameters));
                            // Each row consumes one parameter per column, that is seven.
                            paramCountOffset += columns.Count;

                            // Flushes when one more row would pass 300 parameters. With seven per
                            // row, the offset reaches 294 after 42 rows, and 294 + 7 = 301 exceeds
                            // the limit. Batches therefore hold 42 rows.
                            if (paramCountOffset + columns.Count > 300)
                            {
                                var command = CommandManager.CreateBatchCommand(commands);
                                CommandManager.Execute(command.Key, command.Value, -1);

                                // Resetting after execution lets the next batch number its
                                // parameters from zero again.
                                paramCountOffset = 0;
                                commands.Clear();
                            }
                        }
                    }

                    // Sends the rows left over after the last full batch. The guard avoids an
                    // empty command when every element was skipped or the last row exactly filled
                    // a batch.
                    if (commands.Count > 0)
                    {
                        var command = CommandManager.CreateBatchCommand(commands);
                        CommandManager.Execute(command.Key, command.Value, -1);
                    }
                }
            }
        }

        /// <summary>
        /// For each collection, picks one of three strategies. With no versioned ancestor, old rows
        /// are simply deleted. With versioning enabled, old rows are invalidated at the current
        /// transaction before the new rows are appended. With partial versioning, it depends on
        /// whether the current rows still belong to the open logical version. The context is only
        /// read in the versioned branches.
        /// </summary>
        public void Append(ICollection<KeyValuePair<ChildCollectionKey, IList<ItemOrderTransferData>>> orders,
            SaveOperationContext context)
        {
            if (orders == null)
                throw new ArgumentNullException("orders");

            // The count is only used for the performance timer; empty collections still go through
            // the strategy below.
            int count = orders.Sum(pair => pair.Value.Count);
            using (new PerformanceTimer("Append", count, ConnectionId, PerformanceLog))
            {
                foreach (var pair in orders)
                {
                    ChildCollectionKey collectionKey = pair.Key;
                    IList<ItemOrderTransferData> collection = pair.Value;
                    // Treats the collection as the complete list of children when it is empty, or
                    // when its first Index is 0 and its last is Count - 1. For example, indices
                    // 0,1,2 in three elements give true, while indices 2,5 give false. Only the
                    // first and last index are checked.
                    bool sameOrder =
                        collection.Count == 0 ||
                        collection[0].Index == 0 && collection[collection.Count - 1].Index == collection.Count - 1;

                    // An empty Guid means no versioned ancestor was found, which selects the
                    // non-versioned branch at the end.
                    Guid versionedParentGuid = ItemInfoTools.GetTopmostVersionedAncestorFromParent(collectionKey.ParentId, collectionKey.ChildType);
                    if (versionedParentGuid != Guid.Empty) // versioned child order case
                    {
                        if (context.VersioningEnabled) // complete versioning
                        {
                            if (sameOrder) // complete list of childs being stored => invalidate all
                            {
                                // Sets the invalidate number of every current row of this
                                // collection to the current transaction, closing the previous
                                // version of the whole order.
                                InvalidateCompleteCurrentOrder(collectionKey, context.CurrentTransaction.Number);
                            }
                            else // only some modified childs being stored => invalidate the ones in the list
                            {
                                // InvalidateCurrentOrder filters by child id only, so current rows
                                // of these children are closed regardless of parent, child type or
                                // relation.
                                InvalidateCurrentOrder(pair.Value.Select(child => child.ChildId), context.CurrentTransaction.Number);
                            }

                            // append order
                            Insert(new[] { pair });

                            // merge transactions without changes within order
                            MergeAndSplitOrder(collectionKey, context.CurrentTransaction.Number);
                        }
                        else // partial versioning
                        {
                            // try to get Create Transaction- and Invalidate Transaction Numbers of the last logical version transaction
                            // of current order (currently all Create-/Invalidate Transaction Number are equal within one order)
                            Tuple<long, long> currentOrderTransactions = GetCurrentOrderTransactions(collectionKey);
                            // Item1 is the MIN and Item2 the MAX of the create transaction numbers
                            // of the current rows. Despite its name, invalidateTransactionNumber
                            // holds that maximum create number.
                            long createTransactionNumber = currentOrderTransactions.Item1;
                            long invalidateTransactionNumber = currentOrderTransactions.Item2;
                            // -1 is the marker returned when the collection has no current rows.
                            if (currentOrderTransactions.Item1 != -1L)
                            {
                                // is an almost empty new object inserted into an existing logical version transaction?
                                long lastLogicalVersionTransactionNumber = ItemInfoTools.GetLastLogicalVersionTransaction(versionedParentGuid);
                                // Current rows created at or after the last logical version
                                // transaction still belong to that open version, so they are
                                // rewritten in place rather than superseded. For example, with a
                                // last logical version of 50, a minimum create of 52 takes this
                                // path and 40 takes the else path.
                                if (createTransactionNumber >= lastLogicalVersionTransactionNumber)
                                {
                                    // Only set in the partial-list case where create numbers
                                    // differ. It controls the merge only; Insert runs either way.
                                    bool doInsert = false;

                                    if (sameOrder) // complete list of childs being stored => delete all childs in list
                                    {
                                        // When MIN equals MAX, all current rows share one create
                                        // number and are removed outright. Otherwise, with MIN 52
                                        // and MAX 55 for example, rows created at 55 are deleted,
                                        // older current rows get invalidate number 55, and the new
                                        // rows are later inserted with create number 55.
                                        if (createTransactionNumber == invalidateTransactionNumber)
                                            DeleteCompleteCurrentOrder(collectionKey);
                                        else
                                        {
                                            DeleteCompleteCurrentOrder(collectionKey, invalidateTransactionNumber);
                                            // The third argument restricts the update to current
                                            // rows with a create number below the maximum, so it
                                            // never touches rows the delete above just targeted.
                                            InvalidateCompleteCurrentOrder(collectionKey, invalidateTransactionNumber, invalidateTransactionNumber);
                                        }   
                                    }
                                    else // only some modified childs being stored => (invalidate or) delete the childs in the list
                                    {
                                        // Materialised once because the ids are enumerated by both
                                        // the delete and the invalidate call below.
                                        Guid[] childIds = pair.Value.Select(child => child.ChildId).ToArray();
                                        if (createTransactionNumber == invalidateTransactionNumber)
                                            DeleteCurrentOrder(childIds);
                                        else
                                        {
                                            DeleteCurrentOrder(childIds, invalidateTransactionNumber);
                                            // Closes the older current rows of these children at
                                            // the maximum create number, so the rows inserted
                                            // below start exactly where they end.
                                            InvalidateCurrentOrder(childIds, invalidateTransactionNumber, invalidateTransactionNumber);
                                            doInsert = true;
                                        }
                                    }

                                    // store childs with old create transaction number
                                    foreach (var child in pair.Value)
                                        child.CreateTransactionNumber = invalidateTransactionNumber;

                                    // Just before this call, every element's
                                    // CreateTransactionNumber was overwritten with the maximum
                                    // create number. The inserted rows therefore join the existing
                                    // logical version rather than the current transaction. The
                                    // elements' invalidate numbers are written as received.
                                    Insert(new[] { pair });

                                    // merge transactions which did not modify this child order
                                    if (doInsert)
                                        MergeAndSplitOrder(collectionKey, invalidateTransactionNumber);
                                }
                                else // invalidate childs or the whole order and append childs
                                {
                                    // The current rows predate the last logical version, so a new
                                    // version is started at the current transaction, as in the
                                    // fully versioned branch.
                                    if (sameOrder) // complete list of childs being stored => invalidate all childs in list
                                    {
                                        InvalidateCompleteCurrentOrder(collectionKey, context.CurrentTransaction.Number);
                                    }
                                    else // only some modified childs being stored => invalidate the ones in the list
                                    {
                                        // Filters by child id only, like the versioned branch
                                        // above.
                                        InvalidateCurrentOrder(pair.Value.Select(child => child.ChildId), context.CurrentTransaction.Number);
                                    }

                                    // append order
                                    Insert(new[] { pair });

                                    // merge transactions without changes within order
                                    MergeAndSplitOrder(collectionKey, context.CurrentTransaction.Number);
                                }
                            }
                            else // no current order version found => just insert without any checks
                                Insert(new[] { pair });
                        }
                    }
                    else // non-versioned child order case
                    {
                        // Without versioning no history is kept: old rows are removed and
                        // replaced.
                        if (sameOrder) // complete list of childs being stored => delete all childs in list
                        {
                            DeleteCompleteCurrentOrder(collectionKey);
                        }
                        else // only some modified childs being stored => delete the ones in the list
                        {
                            // DeleteCurrentOrder matches only current rows of these child ids,
                            // with no parent, child type or relation filter.
                            DeleteCurrentOrder(pair.Value.Select(child => child.ChildId));
                        }

                        // append order
                        Insert(new[] { pair });
                    }
                }
            }
        }

        /// <summary>
        /// Removes every row for this child in any collection and any transaction range, using an
        /// equality filter built from the map.
        /// </summary>
        public void Delete(Guid childId)
        {
            IDictionary<DataColumn, object> values = new Dictionary<DataColumn, object>();
            values.Add(DatabaseSchema.ItemOrderChildIdColumn, childId);
            CommandManager.Delete(values);
        }

        /// <summary>
        /// Splits the ids so that each IN list stays within SqlMaxInCount and issues one delete per
        /// chunk. With a limit of 1000, for example, 2500 ids give three statements covering 1000,
        /// 1000 and 500 ids. Every row of each child is removed, whatever its version.
        /// </summary>
        public void Delete(IEnumerable<Guid> childIds)
        {
            foreach (IEnumerable<Guid> chunk in ChunkEnumerator.GetChunks(childIds, SqlSyntaxHelper.SqlMaxInCount))
            {
                QueryExpression expr = new ColumnOperatorInExpression(Metadata,
                    DatabaseSchema.ItemOrderChildIdColumn,
                    "IN",
                    chunk.Cast<object>(),
                    0);
                CommandManager.Delete(new QueryExpression[] { expr });
            }
        }


        #region Private Properties

        /// <summary>
        /// Set only by the constructor. It builds, batches and executes every statement this class
        /// issues.
        /// </summary>
        private CommandManager CommandManager { get; set; }

        /// <summary>
        /// Identifies the connection in performance log entries.
        /// </summary>
        private string ConnectionId
        {
            get { return CommandManager.ConnectionManager.ConnectionId; }
        }


        /// <summary>
        /// Passed to every query expression built here.
        /// </summary>
        private ConnectionMetadata Metadata
        {
            get { return CommandManager.ConnectionMetadata; }
        }


        /// <summary>
        /// Used to build the MIN and MAX select expressions in GetCurrentOrderTransactions.
        /// </summary>
        private SqlSyntaxHelper SyntaxHelper
        {
            get { return CommandManager.SyntaxHelper; }
        }

        /// <summary>
        /// Supplies the versioned ancestor and the last logical version transaction used by Append.
        /// </summary>
        private ItemInfoTools ItemInfoTools { get; set; }

        private static ILog PerformanceLog
        {
            get { return s_PerformanceLog; }
        }

        #endregion Private Properties


        #region Private Methods

        /// <summary>
        /// Deletes the rows of one collection whose invalidate number is greater than
        /// CurrentVersionTransactionNumber. The last constructor argument of each expression is its
        /// parameter index, 0 to 4, so each index is used once in the statement. Passing -1 for
        /// prevCreateTxnNo means no create-number filter.
        /// </summary>
        private void DeleteCompleteCurrentOrder(ChildCollectionKey collectionKey, long prevCreateTxnNo = -1)
        {
            IList<QueryExpression> expressions = new List<QueryExpression>
                {
                    new ColumnEqualsValueExpression(
                        Metadata,
                        DatabaseSchema.ItemOrderParentIdColumn,
                        collectionKey.ParentId,
                        0),
                    new ColumnEqualsValueExpression(
                        Metadata,
                        DatabaseSchema.ItemOrderChildTypeColumn,
                        collectionKey.ChildType,
                        1),
                    new ColumnEqualsValueExpression(
                        Metadata,
                        DatabaseSchema.ItemOrderRelationColumn,
                        collectionKey.RelationType,
                        2),
                    new ColumnOperatorValueExpression(
                        Metadata,
                        DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn,
                        Common.TransactionConstants.CurrentVersionTransactionNumber,
                        ">",
                        3),
                };

            // Restricts the delete to rows created exactly at prevCreateTxnNo, leaving older
            // current rows for the invalidate step.
            if (prevCreateTxnNo != -1)
                expressions.Add(new ColumnEqualsValueExpression(Metadata, DatabaseSchema.ItemOrderCreateTransactionNumberColumn, prevCreateTxnNo, 4));

            CommandManager.Delete(expressions);
        }

        /// <summary>
        /// Deletes current rows, meaning those whose invalidate number equals
        /// FinalTransactionNumber, for the given children, one statement per chunk of ids. When
        /// prevCreateTxnNo is given, only rows created exactly at it are removed.
        /// </summary>
        private void DeleteCurrentOrder(IEnumerable<Guid> childIds, long prevCreateTxnNo = -1)
        {
            foreach (IEnumerable<Guid> chunk in ChunkEnumerator.GetChunks(childIds, SqlSyntaxHelper.SqlMaxInCount))
            {
                IList<QueryExpression> expressions = new List<QueryExpression>();

                expressions.Add(new ColumnEqualsValueExpression(
                    Metadata,
                    DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn,
                    Common.TransactionConstants.FinalTransactionNumber,
                    0));

                // The IN expression's index is shifted past whichever equality filters come before
                // it.
                int paramIndex = 1;
                if (prevCreateTxnNo != -1)
                {
                    expressions.Add(new ColumnEqualsValueExpression(Metadata, DatabaseSchema.ItemOrderCreateTransactionNumberColumn, prevCreateTxnNo, 1));
                    paramIndex++;
                }

                expressions.Add(new ColumnOperatorInExpression(
                    Metadata,
                    DatabaseSchema.ItemOrderChildIdColumn,
                    "IN",
                    chunk.Cast<object>(),
                    paramIndex));

                CommandManager.Delete(expressions);
            }
        }

        /// <summary>
        /// Sets the invalidate number to currentTransactionNumber on current rows of the given
        /// children, one update per chunk. Chunks are one id smaller than in the delete methods,
        /// and the filter expressions are numbered from 1 rather than 0. When prevCreateTxnNo is
        /// given, only rows created before it, not at it, are closed.
        /// </summary>
        private void InvalidateCurrentOrder(IEnumerable<Guid> childIds, long currentTransactionNumber, long prevCreateTxnNo = -1)
        {
            foreach (IEnumerable<Guid> chunk in ChunkEnumerator.GetChunks(childIds, SqlSyntaxHelper.SqlMaxInCount - 1))
            {
                IDictionary<DataColumn, object> valueMap = new Dictionary<DataColumn, object>()
                    {
                        {
                            DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn,
                            currentTransactionNumber
                        },
                    };

                IList<QueryExpression> expressions = new List<QueryExpression>();

                expressions.Add(new ColumnEqualsValueExpression(
                    Metadata,
                    DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn,
                    Common.TransactionConstants.FinalTransactionNumber,
                    1));

                int paramIndex = 2;
                if (prevCreateTxnNo != -1)
                {
                    // Uses "<" so that rows created at prevCreateTxnNo itself are left alone.
                    expressions.Add(new ColumnOperatorValueExpression(Metadata, DatabaseSchema.ItemOrderCreateTransactionNumberColumn, prevCreateTxnNo, "<", 2));
                    paramIndex++;
                }

                expressions.Add(new ColumnOperatorInExpression(
                    Metadata,
                    DatabaseSchema.ItemOrderChildIdColumn,
                    "IN",
                    chunk.Cast<object>(),
                    paramIndex));

                // The -1 argument is passed the same way to every Update and Execute call in this
                // class.
                CommandManager.Update(valueMap, expressions, -1);
            }
        }

        /// <summary>
        /// Closes all current rows of one collection, those whose invalidate number equals
        /// FinalTransactionNumber, by setting their invalidate number to currentTransactionNumber.
        /// An optional bound limits this to rows created before prevCreateTxnNo.
        /// </summary>
        private void InvalidateCompleteCurrentOrder(ChildCollectionKey collectionKey, long currentTransactionNumber, long prevCreateTxnNo = -1)
        {
            IList<QueryExpression> expressions = new List<QueryExpression>
                {
                    new ColumnEqualsValueExpression(
                        Metadata,
                        DatabaseSchema.ItemOrderParentIdColumn,
                        collectionKey.ParentId,
                        0),
                    new ColumnEqualsValueExpression(
                        Metadata,
                        DatabaseSchema.ItemOrderChildTypeColumn,
                        collectionKey.ChildType,
                        1),
                    new ColumnEqualsValueExpression(
                        Metadata,
                        DatabaseSchema.ItemOrderRelationColumn,
                        collectionKey.RelationType,
                        2),
                    new ColumnEqualsValueExpression(
                        Metadata,
                        DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn,
                        Common.TransactionConstants.FinalTransactionNumber,
                        3),
                };

            if (prevCreateTxnNo != -1)
                expressions.Add(new ColumnOperatorValueExpression(Metadata, DatabaseSchema.ItemOrderCreateTransactionNumberColumn, prevCreateTxnNo, "<", 4));

            IDictionary<DataColumn, object> valueMap = new Dictionary<DataColumn, object>()
            {
                {
                    DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn,
                    currentTransactionNumber
                },
            };

            CommandManager.Update(valueMap, expressions, -1);
        }

        /// <summary>
        /// Loads every row of the collection across all versions and groups each child's rows into
        /// chains: consecutive versions at the same index where each row starts where the previous
        /// one ended. A chain still current is reduced to a row ending at currentTransactionNumber
        /// plus a current row starting there. A closed chain becomes one row covering its whole
        /// span. For example, rows (10,20), (20,30), (30,current) with current transaction 40
        /// become (10,40) and (40,current).
        /// </summary>
        private void MergeAndSplitOrder(ChildCollectionKey collectionKey, long currentTransactionNumber)
        {
            // select expression: order to be analyzed
            IDictionary<DataColumn, object> selectValues = new Dictionary<DataColumn, object>
                {
                    {DatabaseSchema.ItemOrderParentIdColumn, collectionKey.ParentId},
                    {DatabaseSchema.ItemOrderChildTypeColumn, collectionKey.ChildType},
                    {DatabaseSchema.ItemOrderRelationColumn, collectionKey.RelationType}
                };

            List<DataColumn> select = new List<DataColumn>
                   {
                       DatabaseSchema.ItemOrderChildIdColumn,
                       DatabaseSchema.ItemOrderSequentialNumberColumn,
                       DatabaseSchema.ItemOrderCreateTransactionNumberColumn,
                       DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn
                   };

            List<ItemOrderTransferData> selectResult = new List<ItemOrderTransferData>();
            // Selects by equality on the three key columns, with no transaction filter, so closed
            // versions are included.
            foreach (IDictionary<DataColumn, object> result in CommandManager.Select(selectValues, select))
            {
                // Each column is type-checked before the casts below.
                CommandManager.CheckResultColumn(result, DatabaseSchema.ItemOrderChildIdColumn, typeof(Guid));
                CommandManager.CheckResultColumn(result, DatabaseSchema.ItemOrderSequentialNumberColumn, typeof(int));
                CommandManager.CheckResultColumn(result,
                    DatabaseSchema.ItemOrderCreateTransactionNumberColumn,
                    typeof(long));
                CommandManager.CheckResultColumn(result,
                    DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn,
                    typeof(long));
                Guid childId = (Guid)result[DatabaseSchema.ItemOrderChildIdColumn];
                int childSeqNo = (int)result[DatabaseSchema.ItemOrderSequentialNumberColumn];
                long createTransactionNo =
                    (long)result[DatabaseSchema.ItemOrderCreateTransactionNumberColumn];
                long invalidateTransactionNo =
                    (long)result[DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn];

                ItemOrderTransferData data = new ItemOrderTransferData
                {
                    ChildId = childId,
                    Index = childSeqNo,
                    CreateTransactionNumber = createTransactionNo,
                    InvalidateTransactionNumber = invalidateTransactionNo,
                };

                selectResult.Add(data);
            }

            // Sorting by child id, then by create number, places each child's versions next to
            // each other in time order, which the chain detection relies on.
            selectResult.Sort(delegate(ItemOrderTransferData e1, ItemOrderTransferData e2)
                                  {
                                      int childCmp = e1.ChildId.CompareTo(e2.ChildId);
                                      if (childCmp != 0)
                                          return childCmp;

                                      return e1.CreateTransactionNumber.CompareTo(e2.CreateTransactionNumber);
                                  }
            );

            // split order with same transaction by range of transaction-numbers
            List<List<ItemOrderTransferData>> transactionPartition = new List<List<ItemOrderTransferData>>();
            List<ItemOrderTransferData> temp = new List<ItemOrderTransferData>();
            foreach (ItemOrderTransferData data in selectResult)
            {
                if (temp.Count > 0)
                {
                    var lastData = temp[temp.Count - 1];
                    // A chain breaks on a new child, on a gap in transaction numbers, or on a
                    // change of position. For example, (10,20) followed by (20,30) at the same
                    // index continues the chain, while (10,20) followed by (25,30) starts a new
                    // one.
                    if (lastData.ChildId != data.ChildId || lastData.InvalidateTransactionNumber != data.CreateTransactionNumber || lastData.Index != data.Index)
                    {
                        transactionPartition.Add(temp);
                        temp = new List<ItemOrderTransferData>();
                    }
                }

                temp.Add(data);
            }

            // The last open partition is added only when it holds rows. When no rows were
            // selected, nothing is added.
            if (temp.Count > 0)
                transactionPartition.Add(temp);

            // perform changes: merges/splits child combined with it's order
            List<ItemOrderTransferData> delete = new List<ItemOrderTransferData>();
            List<ItemOrderTransferData> invalidate = new List<ItemOrderTransferData>();
            List<ItemOrderTransferData> recreate = new List<ItemOrderTransferData>();
            Dictionary<ItemOrderTransferData, long> updateInvalidate = new Dictionary<ItemOrderTransferData, long>();
            foreach (var partitionGroup in transactionPartition)
            {
                // The chain ends in the current row, the one whose invalidate number is
                // FinalTransactionNumber.
                if (partitionGroup.Last().InvalidateTransactionNumber ==
                    Common.TransactionConstants.FinalTransactionNumber)
                {
                    var lastTrans = partitionGroup.Last();
                    // Rows on the invalidate list get their create number moved to the current
                    // transaction; a row already created there needs no change.
                    if (lastTrans.CreateTransactionNumber != currentTransactionNumber)
                        invalidate.Add(lastTrans);

                    // Rows between the first and the last are absorbed into the first row's span;
                    // for chains of one or two rows this loop does nothing.
                    for (int index = 1; index < partitionGroup.Count - 1; ++index)
                        delete.Add(partitionGroup[index]);
                    // A single current row created earlier is split. The original moves to start
                    // at the current transaction, and a copy spanning from its old create number
                    // to the current transaction is inserted. For example, (10,current) at
                    // transaction 40 becomes (40,current) plus (10,40).
                    if (partitionGroup.Count == 1)
                    {
                        var firstTrans = partitionGroup[0];
                        if (firstTrans.CreateTransactionNumber != currentTransactionNumber)
                            recreate.Add(new ItemOrderTransferData
                            {
                                Index = lastTrans.Index,
                                ChildId = lastTrans.ChildId,
                                CreateTransactionNumber = lastTrans.CreateTransactionNumber,
                                InvalidateTransactionNumber = currentTransactionNumber,
                            });
                    }
                    else
                    {
                        var firstTrans = partitionGroup[0];
                        // Extends the first row to end at the current transaction, where the last
                        // row will now start.
                        if (firstTrans.InvalidateTransactionNumber != currentTransactionNumber)
                            updateInvalidate.Add(firstTrans, currentTransactionNumber);
                    }
                }
                else
                {
                    // not matching current version
                    if (partitionGroup.Count > 1)
                    {
                        // A closed chain collapses into its first row, which takes over the last
                        // row's end point; for instance, (10,20) and (20,30) become (10,30).
                        updateInvalidate.Add(partitionGroup[0], partitionGroup.Last().InvalidateTransactionNumber);

                        for (int index = 1; index < partitionGroup.Count; ++index)
                            delete.Add(partitionGroup[index]);
                    }
                }
            }

            // One batch is shared by the four loops below. The order matters because the later
            // updates and inserts identify rows by child id and create number. For example, the
            // recreated copy keeps the old create number, so it must be inserted after the update
            // that moves the original row to the current transaction.
            List<System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.IEnumerable<CommandParameter>>> commands =
                new List<System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.IEnumerable<CommandParameter>>>();

            int paramCountOffset = 0;

            foreach (ItemOrderTransferData del in delete)
            {
                IDictionary<DataColumn, object> valueMap = new Dictionary<DataColumn, object>
                                                              {
                                                                  {DatabaseSchema.ItemOrderChildIdColumn, del.ChildId},
                                                                  {
                                                                      DatabaseSchema.
                                                                          ItemOrderCreateTransactionNumberColumn,
                                                                      del.CreateTransactionNumber
                                                                  }
                                                              };

                IEnumerable<DataColumn> columns = from value in valueMap select value.Key;

                // Flushes before this statement's parameters are built, because a flush resets the
                // offset to zero and the parameters must use the new value.
                ExecuteFullBatch(commands, ref paramCountOffset, valueMap.Count);

                IEnumerable<CommandParameter> cmdParameters =
                    CommandManager.GetParametersFromColumnValues(valueMap.ToList(), paramCountOffset);

                // Rows are identified by child id and create number only, not by parent, child
                // type or relation.
                string deleteCommandText = CommandManager.CreateDeleteCommandText(columns, paramCountOffset);
                commands.Add(new KeyValuePair<string, IEnumerable<CommandParameter>>(deleteCommandText, cmdParameters));

                paramCountOffset += valueMap.Count;
            }

            foreach (ItemOrderTransferData inv in invalidate)
            {
                // Despite the list's name, this update sets the row's create number to the current
                // transaction.
                IDictionary<DataColumn, object> toValueMap = new Dictionary<DataColumn, object>
                                                                {
                                                                    {
                                                                        DatabaseSchema
                                                                            .
                                                                            ItemOrderCreateTransactionNumberColumn,
                                                                        currentTransactionNumber
                                                                    }
                                                                };

                IDictionary<DataColumn, object> fromValueMap = new Dictionary<DataColumn, object>
                                                                  {
                                                                      {DatabaseSchema.ItemOrderChildIdColumn, inv.ChildId},
                                                                      {
                                                                          DatabaseSchema.
                                                                              ItemOrderCreateTransactionNumberColumn,
                                                                          inv.CreateTransactionNumber
                                                                      }
                                                                  };

                ExecuteFullBatch(commands, ref paramCountOffset, toValueMap.Count + fromValueMap.Count);

                List<CommandParameter> cmdParameters =
                    new List<CommandParameter>(CommandManager.GetParametersFromColumnValues(toValueMap.ToList(),
                            paramCountOffset));
                // The filter parameters are numbered after the single SET parameter, so this
                // three-parameter statement uses offsets offset, offset+1 and offset+2.
                cmdParameters.AddRange(CommandManager.GetParametersFromColumnValues(fromValueMap.ToList(), paramCountOffset + toValueMap.Count));


                IEnumerable<DataColumn> toColumns = from value in toValueMap select value.Key;
                IEnumerable<DataColumn> fromColumns = from value in fromValueMap select value.Key;

                string updateCommandText = CommandManager.CreateUpdateCommandText(toColumns, fromColumns, paramCountOffset);
                commands.Add(new KeyValuePair<string, IEnumerable<CommandParameter>>(updateCommandText, cmdParameters));

                paramCountOffset += toValueMap.Count + fromValueMap.Count;
            }

            // Sets the stored end point of each chain's first row to the value chosen above.
            foreach (var pair in updateInvalidate)
            {
                ItemOrderTransferData del = pair.Key;
                long newInvalidationTransactionNumber = pair.Value;

                IDictionary<DataColumn, object> toValueMap = new Dictionary<DataColumn, object>
                                                                {
                                                                    {
                                                                        DatabaseSchema
                                                                            .
                                                                            ItemOrderInvalidateTransactionNumberColumn,
                                                                        newInvalidationTransactionNumber
                                                                    }
                                                                };

                IDictionary<DataColumn, object> fromValueMap = new Dictionary<DataColumn, object>
                                                                  {
                                                                      {DatabaseSchema.ItemOrderChildIdColumn, del.ChildId},
                                                                      {
                                                                          DatabaseSchema.
                                                                              ItemOrderCreateTransactionNumberColumn,
                                                                          del.CreateTransactionNumber
                                                                      }
                                                                  };

                ExecuteFullBatch(commands, ref paramCountOffset, toValueMap.Count + fromValueMap.Count);

                List<CommandParameter> cmdParameters =
                    new List<CommandParameter>(CommandManager.GetParametersFromColumnValues(toValueMap.ToList(),
                            paramCountOffset));
                cmdParameters.AddRange(CommandManager.GetParametersFromColumnValues(fromValueMap.ToList(), paramCountOffset + toValueMap.Count));

                IEnumerable<DataColumn> toColumns = from value in toValueMap select value.Key;
                IEnumerable<DataColumn> fromColumns = from value in fromValueMap select value.Key;

                string updateCommandText = CommandManager.CreateUpdateCommandText(toColumns, fromColumns, paramCountOffset);
                commands.Add(new KeyValuePair<string, IEnumerable<CommandParameter>>(updateCommandText, cmdParameters));

                paramCountOffset += toValueMap.Count + fromValueMap.Count;
            }

            // also persist recreated versions of current orders
            foreach (ItemOrderTransferData recreated in recreate)
            {
                // The recreated row takes its parent, child type and relation from the collection
                // key, like the rows written by Insert.
                List<KeyValuePair<DataColumn, object>> values =
                    new List<KeyValuePair<DataColumn, object>>();

                values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderParentIdColumn, collectionKey.ParentId));
                values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderChildTypeColumn, collectionKey.ChildType));
                values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderRelationColumn, collectionKey.RelationType));
                values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderChildIdColumn, recreated.ChildId));
                values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderSequentialNumberColumn, recreated.Index));
                values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderCreateTransactionNumberColumn, recreated.CreateTransactionNumber));
                values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn, recreated.InvalidateTransactionNumber));

                ExecuteFullBatch(commands, ref paramCountOffset, values.Count);

                string insertCommandText = CommandManager.CreateInsertCommandText(values.Select(val => val.Key), paramCountOffset);
                IEnumerable<CommandParameter> cmdParameters =
                    CommandManager.GetParametersFromColumnValues(values, paramCountOffset);
                commands.Add(new KeyValuePair<string, IEnumerable<CommandParameter>>(insertCommandText, cmdParameters));

                paramCountOffset += values.Count;
            }

            // Sends whatever the loops left in the batch, and nothing if no changes were needed.
            if (commands.Count > 0)
            {
                var command = CommandManager.CreateBatchCommand(commands);
                CommandManager.Execute(command.Key, command.Value, -1);
            }
        }

        /// <summary>
        /// Executes and clears the pending batch when adding a statement with nextCommandParamCount
        /// parameters would pass 300, then resets the caller's offset through the ref argument. For
        /// example, at offset 294 a seven-parameter insert gives 301 and forces a flush, while a
        /// three-parameter update at offset 297 gives 300 and does not. An empty batch is never
        /// flushed.
        /// </summary>
        private void ExecuteFullBatch(List<KeyValuePair<string, IEnumerable<CommandParameter>>> commands, ref int paramOffset, int nextCommandParamCount)
        {
            // check if maximum parameter limit would be exceeded when adding the next command to it
            if (paramOffset + nextCommandParamCount > 300 && commands.Count > 0)
            {
                var command = CommandManager.CreateBatchCommand(commands);
                CommandManager.Execute(command.Key, command.Value, -1);

                paramOffset = 0;
                commands.Clear();
            }
        }

        /// <summary>
        /// Returns the MIN and MAX create transaction numbers among the collection's current rows,
        /// those whose invalidate number equals FinalTransactionNumber. Both values are -1 when
        /// there are no such rows.
        /// </summary>
        private Tuple<long, long> GetCurrentOrderTransactions(ChildCollectionKey collectionKey)
        {
            List<QueryExpression> expressions =
                new List<QueryExpression>
                {
                    new ColumnEqualsValueExpression(Metadata, DatabaseSchema.ItemOrderParentIdColumn, 
                        collectionKey.ParentId, 0),
                    new ColumnEqualsValueExpression(Metadata, DatabaseSchema.ItemOrderChildTypeColumn, 
                        collectionKey.ChildType, 1),
                    new ColumnEqualsValueExpression(Metadata, DatabaseSchema.ItemOrderRelationColumn, 
                        collectionKey.RelationType, 2),
                    new ColumnEqualsValueExpression(Metadata, DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn,
                        Common.TransactionConstants.FinalTransactionNumber, 3)
                };

            List<SelectExpression> select =
                new List<SelectExpression>
                {
                    new SelectExpression(SyntaxHelper, "MIN({0})", DatabaseSchema.ItemOrderCreateTransactionNumberColumn, null), // take first transaction as representge for whole logical version 
                    new SelectExpression(SyntaxHelper, "MAX({0})", DatabaseSchema.ItemOrderCreateTransactionNumberColumn, null), // take last transaction as representge for whole logical version
                };

            // No ordering is requested, since the query yields a single aggregate row.
            string commandText = CommandManager.CreateSelectCommandText(expressions, select, new OrderColumn[] { }, null);

            // Parameters are taken from the filter expressions in list order, which is the order
            // of their indices 0 to 3.
            IEnumerable<CommandParameter> parameters = expressions.SelectMany(ex => ex.GetCommandParameters());

            List<KeyValuePair<string, Type>> resultSpecification =
                new List<KeyValuePair<string, Type>>
                    {
                        new KeyValuePair<string, Type>("MINRES", typeof (long)),
                        new KeyValuePair<string, Type>("MAXRES", typeof (long))
                    };

            IDictionary<string, object> result = CommandManager.SelectFirst(commandText, parameters, resultSpecification);

            // The aggregates come back null when no row matches. Substituting a boxed long -1
            // keeps the cast below valid and gives Append its "no current order" marker.
            object minresult = result["MINRES"] ?? -1L;
            object maxresult = result["MAXRES"] ?? -1L;
            return new Tuple<long, long>((long)minresult, (long)maxresult);
        }

        #endregion Private Methods
    }
}
