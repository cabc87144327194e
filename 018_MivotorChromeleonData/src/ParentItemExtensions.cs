/*
 * Counts every item beneath a parent item, grouped by item type, by querying the version table
 * directly through a command manager built from the data source's database connection adapter. For
 * a folder it first counts the items in matching containers, restricted by container path for a
 * subfolder, and queues each of them. It then walks the hierarchy one level at a time by parent
 * id, counting each child row and queuing those whose item type is itself a parent item. Only rows
 * whose invalidate-transaction column equals TransactionLogMapper.FinalTransactionNumber are
 * counted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;


namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Defines extension methods for the <see cref="IParentItem"/> interface.
    /// </summary>
    public static class ParentItemExtensions
    {
        /// <summary>
        /// Gets statistics of this parent item.
        /// </summary>
        /// <param name="parentItem">The parent item.</param>
        /// <returns>A dictionary containing the number of containing items per item type.</returns>
        public static IDictionary<ItemTypeId, int> GetStatistics(this IParentItem parentItem)
        {
            if (parentItem == null)
            {
                throw new ArgumentNullException("parentItem");
            }

            var result = new Dictionary<ItemTypeId, int>();
            var dataSource = parentItem.DataSource as DataSource;
            var connectionAdapter = dataSource.ConnectionAdapter as DbConnectionAdapter;
            // When the adapter is not a DbConnectionAdapter no query runs, and the method returns
            // an empty dictionary.
            if (connectionAdapter != null)
            {
                var commandManager = new CommandManager(connectionAdapter.ConnectionManager, connectionAdapter);
                var sqlSyntaxHelper = commandManager.SyntaxHelper;
                // Both queries read only these two columns from each row: the item id used to
                // descend, and the type used as the counting key.
                IList<DataColumn> columns = new List<DataColumn>
                {
                    DatabaseSchema.VersionItemIdColumn,
                    DatabaseSchema.VersionTypeColumn
                };

                // The parent's own id is queued so that the first loop pass queries its direct
                // children; items found through the folder query below are appended beside it.
                var queue = new List<Guid> { parentItem.Id };
                if (parentItem is IFolder)
                {
                    var queryDirectItems = new StringBuilder();
                    // The doubled braces survive formatting as {0}, {1} and {2}, which correspond
                    // in order to the parameters P0, P1 and P2 added below.
                    queryDirectItems.AppendFormat(CultureInfo.InvariantCulture, "SELECT {0}, {1} FROM {2} INNER JOIN {3} ON {0} = {4} WHERE {5}={{0}}",
                        sqlSyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionItemIdColumn),
                        sqlSyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionTypeColumn),
                        sqlSyntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable),
                        sqlSyntaxHelper.GetQualifiedTableName(DatabaseSchema.ContainerTable),
                        sqlSyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ContainerIdColumn),
                        sqlSyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionInvalidateTransactionNumberColumn));

                    IList<CommandParameter> queryParameters = new List<CommandParameter> { new CommandParameter(commandManager.TypeConverters, "P0", TransactionLogMapper.FinalTransactionNumber) };
                    // Add path restriction for subfolders
                    if (parentItem is ISubFolder)
                    {
                        // For a container path of "Projects/A", this matches "Projects/A" itself
                        // and anything under "Projects/A/", but not a sibling such as
                        // "Projects/AB".
                        queryDirectItems.AppendFormat(CultureInfo.InvariantCulture, " AND ({0}={{1}} OR {0} LIKE {{2}})", sqlSyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ContainerPathColumn));
                        var containerPath = GetContainerPath(parentItem);
                        queryParameters.Add(new CommandParameter(commandManager.TypeConverters, "P1", containerPath));
                        queryParameters.Add(new CommandParameter(commandManager.TypeConverters, "P2", containerPath + "/%"));
                    }

                    // Each item found here is counted and its id queued, so its own children are
                    // counted in the loop without any check on its type.
                    foreach (var dataRow in commandManager.Select(queryDirectItems.ToString(), queryParameters, columns))
                    {
                        var typeId = (ItemTypeId)dataRow[DatabaseSchema.VersionTypeColumn];

                        if (!result.ContainsKey(typeId))
                        {
                            result.Add(typeId, 0);
                        }
                        ++result[typeId];

                        queue.Add((Guid)dataRow[DatabaseSchema.VersionItemIdColumn]);
                    }
                }

                var parentItemType = typeof(IParentItem);
                // Each pass handles one level of the hierarchy, and parentIds collects the ids for
                // the next level.
                while (queue.Count > 0)
                {
                    var parentIds = new List<Guid>();
                    // The ids are split into chunks of at most 299, each getting its own query, so
                    // 700 ids give queries of 299, 299 and 102.
                    foreach (var chunk in ChunkEnumerator.GetChunks(queue, 299))
                    {
                        var queryChildren = new StringBuilder();

                        // Rows whose type value is 2 or 4 are neither counted nor descended into,
                        // and the trailing AND is completed by the IN expression appended below.
                        queryChildren.AppendFormat(CultureInfo.InvariantCulture, "SELECT {0}, {1} FROM {2} WHERE {1}<>2 AND {1}<>4 AND {3}={{0}} AND ",
                            sqlSyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionItemIdColumn),
                            sqlSyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionTypeColumn),
                            sqlSyntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable),
                            sqlSyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionInvalidateTransactionNumberColumn));


                        var queryParameters = new List<CommandParameter> { new CommandParameter(commandManager.TypeConverters, "P0", TransactionLogMapper.FinalTransactionNumber) };

                        var valuesForIn = new ColumnOperatorInExpression(commandManager.ConnectionMetadata, DatabaseSchema.VersionParentIdColumn, "IN", chunk.Cast<object>(), 1);
                        queryChildren.Append(valuesForIn.GetExpressionText());
                        queryParameters.AddRange(valuesForIn.GetCommandParameters());

                        var dataRowCollection = commandManager.Select(queryChildren.ToString(), queryParameters, columns);
                        foreach (var dataRow in dataRowCollection)
                        {
                            var typeId = (ItemTypeId)dataRow[DatabaseSchema.VersionTypeColumn];

                            if (!result.ContainsKey(typeId))
                            {
                                result.Add(typeId, 0);
                            }
                            ++result[typeId];

                            // Only children whose registered interface type derives from
                            // IParentItem are queued for the next level, since other items cannot
                            // have children.
                            if (parentItemType.IsAssignableFrom(ItemTypeCollection.KnownTypes[typeId].InterfaceType))
                            {
                                parentIds.Add((Guid)dataRow[DatabaseSchema.VersionItemIdColumn]);
                            }
                        }
                    }
                    // The walk ends once a level yields no parent items.
                    queue = parentIds;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the containing path relative to the data source, e.g. "Projects/Folder/SubFolder"
        /// </summary>
        /// <param name="parentItem">The parent item.</param>
        private static string GetContainerPath(IParentItem parentItem)
        {
            // With a data source path "/ds" and an item path "/ds/Projects/Folder/", the prefix is
            // removed and the slashes trimmed, giving "Projects/Folder".
            var containerPath = parentItem.Url.LocalPath.Replace(parentItem.DataSource.Url.LocalPath, string.Empty);
            return containerPath.Trim('/');
        }
    }
}
