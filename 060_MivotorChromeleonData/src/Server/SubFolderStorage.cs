/*
 * Stores sub-folder items and keeps a container path for each of them in the container table,
 * reusing the folder storage for everything else. When a batch is inserted, the base class writes
 * the items first. Each sub-folder's parent path is then built from names in the batch and from
 * paths already stored, and a container row is added with that parent path. A move or rename reads
 * the item's path before the base class changes it. It then rewrites the stored path of the item
 * and of every row at or under its old path with one SQL UPDATE built from dialect format strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// The container path this storage writes for an item is the path of that item's parent, not of
    /// the item itself.
    /// </summary>
    internal class SubFolderStorage : FolderStorage
    {
        // *** Constructors ************************************************************************

        public SubFolderStorage(CommandManager commandManager, GeneralStorages generalStorages,
                                DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages,
                                VersionCompatibility compatibility) :
            base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
        {
        }

        // *** Public methods **********************************************************************

        /// <summary>
        /// Inserts a batch of item objects into the database without validity checks.
        /// <para>The caller must ensure that database consistency is preserved.</para>
        /// </summary>
        /// <param name="items">Items to be inserted</param>
        /// <param name="versions">Versions of the items to be inserted</param>
        /// <param name="schemaVersion">Schema version of the items</param>
        public override void InsertItemsSpecial(IList<ItemTransferData> items,
                                                Dictionary<Guid, IList<VersionTransferData>> versions,
                                                Version schemaVersion)
        {
            // Materializes the input once, so the base insert, the cast below and all later loops
            // walk the same sequence.
            IList<ItemTransferData> itemList = items.ToList();

            base.InsertItemsSpecial(itemList, versions, schemaVersion);

            // Every item must be a LockableItemTransferData; otherwise the cast throws
            // InvalidCastException when this list is built.
            IList<LockableItemTransferData> subFolders = itemList.Cast<LockableItemTransferData>().ToList();

            // insert folders level - by level so we can construct full paths
            // create dictionary of Ids and folder names
            Dictionary<Guid, string> nameByIdDic = new Dictionary<Guid, string>();
            // create dictionary of sub-folders (Ids) and parent folder Id
            HashSet<Guid> parentFolderIds = new HashSet<Guid>();
            Dictionary<Guid, ItemTransferData> subFolderIdDic = new Dictionary<Guid, ItemTransferData>();

            foreach (LockableItemTransferData subFolder in subFolders)
            {
                // Add throws ArgumentException if the batch holds the same Id twice.
                subFolderIdDic.Add(subFolder.Id, subFolder);
                IList<VersionTransferData> versionList;
                if (versions.TryGetValue(subFolder.Id, out versionList) && (versionList.Count > 0))
                {
                    // A folder's name comes from its first version. An item without versions gets
                    // no entry here, and building its path later throws KeyNotFoundException once
                    // its parent path is known.
                    nameByIdDic[subFolder.Id] = versionList.First().Name;
                }
                // add to parent folders
                parentFolderIds.Add(subFolder.ParentId);
            }

            // remove folders that are inside the verion list.
            // in other words do not add path of the parent folders !!!
            foreach (LockableItemTransferData subFolder in subFolders)
            {
                // Parents that are themselves in this batch get their paths built below, so only
                // parents outside the batch are looked up in storage.
                parentFolderIds.Remove(subFolder.Id);
            }

            // get parent folder paths
            Dictionary<Guid, string> allParentFolderPathDic = new Dictionary<Guid, string> {{ Guid.Empty, string.Empty }};
            // Guid.Empty maps to an empty path; every other outside parent gets its full path from
            // ItemInfoTools.
            foreach (Guid parentId in parentFolderIds)
            {
                allParentFolderPathDic.Add(parentId, ItemInfoTools.GetConcatenatedPath(parentId));
            }

            // iterate on sub-folders to form complete set of folders
            while (subFolderIdDic.Count > 0)
            {
                // Each pass works on a snapshot of the remaining items, so removing resolved ones
                // inside the loop is allowed. A child listed before its parent is resolved in a
                // later pass. The loop ends only when every item's parent chain reaches a known
                // path.
                List<ItemTransferData> itemTransferList = new List<ItemTransferData>(subFolderIdDic.Values);

                foreach (ItemTransferData itemTransfer in itemTransferList)
                {
                    // have parent been processed
                    string parentPath;
                    if (allParentFolderPathDic.TryGetValue(itemTransfer.ParentId, out parentPath))
                    {
                        // get parent Folder
                        if (parentPath.Length > 0)
                        {
                            parentPath = parentPath + "/";
                        }

                        // Example: with outside parent P stored as "A/B", item X (parent P, name
                        // "x") gets "A/B/x", then Y (parent X, name "y") gets "A/B/x/y". An item
                        // whose parent has an empty path gets just its name.
                        parentPath += nameByIdDic[itemTransfer.Id];

                        // add parent folder path
                        allParentFolderPathDic.Add(itemTransfer.Id, parentPath);
                        // remove current item
                        subFolderIdDic.Remove(itemTransfer.Id);
                    }
                }
            }
            // add containers
            foreach (LockableItemTransferData subFolder in subFolders)
            {
                // The container row receives the parent's path: in the example above, X is stored
                // with "A/B" and Y with "A/B/x".
                string path = allParentFolderPathDic[subFolder.ParentId];
                InsertContainerData(subFolder, path);
            }
        }

        // *** Overridden public properties ********************************************************

        public override ItemTypeId ItemType => ItemTypeId.SubFolder;

        // *** Overridden protected methods ********************************************************

        protected override ItemTransferData CreateEmptyItemData()
        {
            return new FolderTransferData();
        }

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new VersionTransferData();
        }

        protected override void MoveRenameAllVersions(Guid itemId, Guid parentId, int relativeId, Guid copiedId,
            string name, string uniqueName, ItemTransactionOptions options, SaveOperationContext context,
                                                      Version schemaVersion)
        {
            // Read before the base call moves or renames the item, so this is still the old path
            // that the stored rows under the item carry.
            string origPath = ItemInfoTools.GetConcatenatedPath(itemId);

            base.MoveRenameAllVersions(itemId, parentId, relativeId, copiedId, name, uniqueName, options, context,
                                       schemaVersion);

            string newParentPath = ItemInfoTools.GetConcatenatedPath(parentId);

            if (options.Move)
            {
                // Only a move changes the item's own row, which holds its parent's path; a pure
                // rename leaves that row as it is.
                UpdatePath(itemId, newParentPath);
            }

            // Example: new parent "A/B" and name "z" give "A/B/z"; under a parent with an empty
            // path the new path is just "z".
            string newPath = newParentPath;
            if (newPath.Length > 0)
            {
                newPath += "/";
            }
            newPath += name;

            // Rows equal to or under the old path are rewritten, which includes the rows of this
            // item's direct children; this runs for renames and moves alike.
            UpdateChildPaths(origPath, newPath);
        }

        protected override void MoveRenameVersion(Guid versionId, Guid parentId, int relativeId, Guid copiedId,
                                                  string name, string uniqueName, ItemTransactionOptions options,
                                                  SaveOperationContext context, Version schemaVersion)
        {
            // Single versions of a sub-folder cannot be moved or renamed; only
            // MoveRenameAllVersions handles this type.
            throw new NotSupportedException();
        }

        // *** Private methods *********************************************************************

        private void UpdateChildPaths(string oldPath, string newPath)
        {
            // '%', '_' and '[' are LIKE wildcards. If the old path contains them, the else branch
            // matches the prefix by SUBSTRING instead of LIKE.
            bool noSpecialChars = oldPath.IndexOfAny(new[] { '%', '_', '[' }) == -1;

            // The SQL text is put together from dialect format strings. Numbered placeholders such
            // as "{1}" are left in the text and line up with the command parameters by their
            // position in the lists below.
            string lenExpr = string.Format(CultureInfo.InvariantCulture,
                                           DatabaseAttributes.StrLenExpressionFormat,
                                           SyntaxHelper.GetQuotedColumnName(DatabaseSchema.ContainerPathColumn));

            string len1Expr = string.Format(CultureInfo.InvariantCulture,
                                            DatabaseAttributes.StrLenExpressionFormat, "{1}") + " + 1";
            string len2Expr = string.Format(CultureInfo.InvariantCulture,
                                            DatabaseAttributes.StrLenExpressionFormat, "{2}");

            string lenExpr2 = lenExpr + " - " + len2Expr;

            string substrExpr = string.Format(CultureInfo.InvariantCulture,
                                              DatabaseAttributes.SubstringExpressionFormat,
                                              SyntaxHelper.GetQuotedColumnName(DatabaseSchema.ContainerPathColumn),
                                              len1Expr, lenExpr2);

            // Resulting SET value: the new path followed by the part of the column after the old
            // prefix. Example: old "A/B/x" (length 5), new "A/B/z", row "A/B/x/y": the substring
            // from position 6 with length 7 - 5 = 2 gives "/y", so the row becomes "A/B/z/y". A
            // row equal to "A/B/x" gets an empty tail and becomes "A/B/z".
            string expr = string.Format(CultureInfo.InvariantCulture,
                                        DatabaseAttributes.ConcatExpressionFormat, "{0}", substrExpr);

            CommandTypeConverters converters = CommandManager.TypeConverters;

            if (noSpecialChars)
            {
                // Matching the old path plus "/%" keeps siblings such as "A/B/xy" out, while the
                // equality test catches rows sitting directly at the old path.
                string oldPath1 = oldPath + "/%";
                // Doubled braces survive this Format call as {3} and {4}, while expr is inserted
                // as it stands with its own {0} to {2}.
                string cmdText = string.Format(CultureInfo.InvariantCulture,
                                               "UPDATE {0} SET {1} = {2} WHERE {1} LIKE {{3}} OR {1} = {{4}}",
                                               SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ContainerTable),
                                               SyntaxHelper.GetQuotedColumnName(DatabaseSchema.ContainerPathColumn),
                                               expr);
                List<CommandParameter> parameters = new List<CommandParameter>
                {
                    new CommandParameter(converters, "NEWPATH", newPath),
                    new CommandParameter(converters, "OLDPATH1", oldPath),
                    new CommandParameter(converters, "OLDPATH2", oldPath),
                    new CommandParameter(converters, "LIKEOLDPATH", oldPath1),
                    new CommandParameter(converters, "EQUALSOLDPATH", oldPath)
                };
                CommandManager.Execute(cmdText, parameters, -1);
            }
            else
            {
                // Here prefix matching compares the first length-plus-one characters of the column
                // with the old path plus "/". This means an old path like "A_B" does not also
                // match "AxB/c", as a LIKE pattern would.
                string oldPath1 = oldPath + "/";

                string len3Expr = string.Format(CultureInfo.InvariantCulture,
                                                DatabaseAttributes.StrLenExpressionFormat, "{3}");
                string len4Expr = len3Expr + " + 1";

                string substrExpr2 = string.Format(CultureInfo.InvariantCulture,
                                                   DatabaseAttributes.SubstringExpressionFormat,
                                                   SyntaxHelper.GetQuotedColumnName(DatabaseSchema.ContainerPathColumn),
                                                   "1", len4Expr);
                // {3} inside the substring length binds OLDPATH3, and {4} and {5} bind LIKEOLDPATH
                // and EQUALSOLDPATH, the fifth and sixth parameters.
                string cmdText = string.Format(CultureInfo.InvariantCulture,
                                               "UPDATE {0} SET {1} = {2} WHERE {3} = {{4}} OR {1} = {{5}}",
                                               SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ContainerTable),
                                               SyntaxHelper.GetQuotedColumnName(DatabaseSchema.ContainerPathColumn),
                                               expr, substrExpr2);
                List<CommandParameter> parameters = new List<CommandParameter>
                {
                    new CommandParameter(converters, "NEWPATH", newPath),
                    new CommandParameter(converters, "OLDPATH1", oldPath),
                    new CommandParameter(converters, "OLDPATH2", oldPath),
                    new CommandParameter(converters, "OLDPATH3", oldPath),
                    new CommandParameter(converters, "LIKEOLDPATH", oldPath1),
                    new CommandParameter(converters, "EQUALSOLDPATH", oldPath)
                };
                CommandManager.Execute(cmdText, parameters, -1);
            }
        }
    }
}
