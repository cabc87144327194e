/*
 * Static helpers for the scheduler's action handling that check a copy or move target and look for
 * conflicts before any work starts. A target URI is checked for a supported item type, then split
 * into a parent URL and an ItemSignature (name plus type), which GetDuplicateItem matches against
 * the parent's children. The upload checks compare redirect information between a remote and a
 * local item, and RedirectionLost must run before RedirectionIsModified. Other helpers read the
 * ambient transaction's lock state, enforce URL length and schema version limits, and count the
 * steps a sequence copy will take.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Transactions;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Locking;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList
{
    internal class ActionHandlerUtil
    {
        /// <summary>
        /// Reads the lock status of Transaction.Current, so it must be called inside the ambient
        /// transaction. The out parameter is always assigned, even when the result is false, and
        /// the result is true only for the Locked state.
        /// </summary>
        internal static bool IsParentItemLocked(out LockingIdentity lockingIdentity)
        {
            var lockStatus = LockingComponent.GetTransactionLockStatus(Transaction.Current);
            lockingIdentity = lockStatus.OtherInstance;
            return lockStatus.CurrentState == TransactionLockStates.Locked;
        }

        /// <summary>
        /// The name and type come from different sources depending on whether the target is a
        /// sub-item. The returned signature is what GetDuplicateItem searches the parent's children
        /// for.
        /// </summary>
        internal static ItemSignature GetTargetItemSignature(IDataItem validatedSourceItem, Uri targetUri, ItemType targetItemType)
        {
            // For a sub-item, the name is taken from the target URL's last segment. For any other
            // target, it is the source item's own name.
            var duplicateItemName = IsSubItem(targetItemType) ? GetDuplicateItemNameFromUrl(targetUri) : GetDuplicateItemNameSubItem(validatedSourceItem);
            // A non-sub-item keeps the source item's type, resolved from its URL. A sub-item takes
            // the target's type.
            var duplicateItemTypeId = !IsSubItem(targetItemType) ? ItemCache.GetItemTypeFromUri(validatedSourceItem.Url) : targetItemType;
            return new ItemSignature(duplicateItemName, duplicateItemTypeId);
        }

        /// <summary>
        /// Only three types count as sub-items, and a null type is not one. The name source and the
        /// parent URL both depend on this test.
        /// </summary>
        internal static bool IsSubItem(ItemType targetItemType)
        {
            return targetItemType != null
                   && (targetItemType.ItemTypeId == ItemTypeId.AuditTrailPrintTemplate || targetItemType.ItemTypeId == ItemTypeId.AuditTrailReportTemplate || targetItemType.ItemTypeId == ItemTypeId.InstrumentMethod);
        }

        internal static string GetDuplicateItemNameFromUrl(Uri targetUri)
        {
            var uriSegments = targetUri.Segments;
            var lastAccessedIndex = uriSegments.Last().LastIndexOf('.');
            // Keeps the last segment up to its final dot and unescapes it, so "a%20b.x" gives "a
            // b". With no dot, or a dot at index 0, the result is an empty string.
            var duplicateItemName = lastAccessedIndex > 0 ? Uri.UnescapeDataString(uriSegments.Last().Substring(0, lastAccessedIndex)) : string.Empty;
            return duplicateItemName;
        }

        internal static string GetDuplicateItemNameSubItem(IDataItem dataItemSource)
        {
            var duplicateItemName = dataItemSource.Name;
            return duplicateItemName;
        }

        internal static string GetParentTargetUrl(Uri targetUri, ItemType targetItemType)
        {
            var istargetChildItem = IsSubItem(targetItemType);

            // A sub-item's parent is the URL cut at its last '/', so ".../F/I.x" gives ".../F".
            // For a container, the target URL itself is the parent.
            var targetParentUrl = istargetChildItem ? GetParentTargetUrlOfSubItems(targetUri) : GetParentTargetUrlOfContainerItems(targetUri);

            // An empty parent URL is rejected here, so callers never get an empty string back.
            if (string.IsNullOrEmpty(targetParentUrl))
            {
                throw new EmptyParentItemException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidParentUrl, targetUri));
            }

            return targetParentUrl;
        }

        /// <summary>
        /// Throws NotSupportedItemTypeException unless the type resolved from the URL is one of the
        /// five supported types. Otherwise it returns that type for use in the later steps.
        /// </summary>
        internal static ItemType GetSupportedTargetItemType(Uri targetUri)
        {
            var targetItemType = ItemCache.GetItemTypeFromUri(targetUri);
            CheckSupportedItemType(targetItemType);
            return targetItemType;
        }

        private static IDataItem FindItemInParentItem(ItemSignature itemSignature, IParentItem parentItem)
        {
            TaskInterpreterLogHelper.LogInfo(string.Format(CultureInfo.CurrentCulture, "Searching for duplicates with name {0} and type of {1}", itemSignature.DuplicateItemName,
                                                           itemSignature.DuplicateItemTypeId.ItemTypeId));
            // Returns the first child whose name matches without regard to case, using
            // current-culture rules, and whose cached type equals the signature's type. Returns
            // null if no child matches.
            var childItem = parentItem.Children.FirstOrDefault(child => string.Equals(child.Name, itemSignature.DuplicateItemName, StringComparison.CurrentCultureIgnoreCase)
                                                                        && ItemCache.GetItemTypeFromUri(child.Url) == itemSignature.DuplicateItemTypeId);
            return childItem;
        }

        private static void CheckSupportedItemType(ItemType targetItemType)
        {
            if (!IsSupportedItem(targetItemType))
            {
                throw new NotSupportedItemTypeException(string.Format(CultureInfo.CurrentCulture, Resources.UnsupportedItemType, targetItemType.ItemTypeId));
            }
        }

        /// <summary>
        /// The five supported types are the three sub-item types plus Chart and Folder. A null type
        /// is unsupported.
        /// </summary>
        private static bool IsSupportedItem(ItemType targetItemType)
        {
            return targetItemType != null && (targetItemType.ItemTypeId == ItemTypeId.AuditTrailPrintTemplate || targetItemType.ItemTypeId == ItemTypeId.AuditTrailReportTemplate
                                              || targetItemType.ItemTypeId == ItemTypeId.Chart || targetItemType.ItemTypeId == ItemTypeId.Folder || targetItemType.ItemTypeId == ItemTypeId.InstrumentMethod);
        }

        internal static void CheckMaxUrlLength(string targetUrl)
        {
            // A URL of exactly 255 characters passes. One character more throws.
            if (targetUrl.Length > 255)
            {
                throw new MaxPathLengthLimitExceededException(string.Format(CultureInfo.CurrentCulture, Resources.ErrorMessagePathLengthExceeded));
            }
        }

        private static string GetParentTargetUrlOfContainerItems(Uri targetUrl)
        {
            var containerItemUrl = targetUrl.ToString();
            return containerItemUrl;
        }

        private static string GetParentTargetUrlOfSubItems(Uri targetUrl)
        {
            // Uses the last '/' of the whole URL string, with ordinal comparison, as the cut
            // point. Everything before it is kept.
            var lastIndex = targetUrl.ToString().LastIndexOf("/", StringComparison.Ordinal);
            var childItemUrl = targetUrl.ToString().Substring(0, lastIndex);
            return childItemUrl;
        }

        /// <summary>
        /// Returns null when the parent has a null or empty Children collection, or when no child
        /// matches the signature.
        /// </summary>
        internal static IDataItem GetDuplicateItem(IParentItem parentItem, ItemSignature targetItemSignature)
        {
            IDataItem duplicateItem = null;

            if (HasChildren(parentItem))
            {
                duplicateItem = FindItemInParentItem(targetItemSignature, parentItem);
            }

            return duplicateItem;
        }

        internal static void CheckUploadRedirectInfo(IDataItem remoteItem, IDataItem localItem)
        {
            // RedirectionLost runs first because it throws unless the remote item is non-null and
            // either has a redirect URL or refers to itself. RedirectionIsModified reads those
            // values without checking for null.
            RedirectionLost(remoteItem);
            RedirectionIsModified(remoteItem, localItem);
        }


        private static void RedirectionLost(IDataItem remoteItem)
        {
            // A null remote item and a missing redirect URL are handled the same way. Both throw
            // unless the item refers to itself.
            if (remoteItem == null || (null == remoteItem.RedirectInfo.RedirectUrl))
            {
                if (IsSelfReferenced(remoteItem))
                {
                    return;
                }
                // IsSelfReferenced is false for a null item, so a null remote item always reaches
                // this throw and is reported as "unknown item".
                throw new LostPermanentLockException(string.Format(CultureInfo.CurrentCulture, Resources.LostPermanentLock, remoteItem == null ? "unknown item" : remoteItem.Url));
            }
        }

        internal static bool IsSelfReferenced(IDataItem remoteItem)
        {
            // True when the item's original URL and its own URL are the same once unescaped and
            // upper-cased, using an ordinal comparison. For example, ".../A%20B" matches ".../a
            // b".
            return remoteItem != null && (remoteItem.RedirectInfo.OriginalUrl != null && (string.Compare(Uri.UnescapeDataString(remoteItem.RedirectInfo.OriginalUrl.OriginalString).ToUpperInvariant(),
                                                                                                        Uri.UnescapeDataString(remoteItem.Url.OriginalString).ToUpperInvariant(), StringComparison.Ordinal) == 0));
        }

        private static void RedirectionIsModified(IDataItem remoteDataItem, IDataItem localDataItem)
        {
            // For a self-referenced remote item, the local item's original URL must equal the
            // remote URL. Otherwise, the remote redirect URL must equal the local item's URL. Both
            // compare in unescaped, upper-cased form, and any mismatch throws
            // PermanentLockModifiedException.
            if (IsSelfReferenced(remoteDataItem))
            {
                if (string.Compare(Uri.UnescapeDataString(localDataItem.RedirectInfo.OriginalUrl.OriginalString).ToUpperInvariant(),
                                   Uri.UnescapeDataString(remoteDataItem.Url.OriginalString).ToUpperInvariant(), StringComparison.Ordinal) != 0)
                {
                    throw new PermanentLockModifiedException(string.Format(CultureInfo.CurrentCulture, Resources.PDS11_ErrorWrongRedirectInfo, 
                                                                           localDataItem.Url, localDataItem.RedirectInfo.OriginalUrl.OriginalString.ToUpperInvariant(), remoteDataItem.Url.OriginalString.ToUpperInvariant()));
                }
            }
            else if (string.Compare(Uri.UnescapeDataString(remoteDataItem.RedirectInfo.RedirectUrl.OriginalString).ToUpperInvariant(), Uri.UnescapeDataString(localDataItem.Url.OriginalString).ToUpperInvariant(), StringComparison.Ordinal) != 0)
            {
                throw new PermanentLockModifiedException(string.Format(Resources.PDS11_ErrorWrongRedirectInfo, remoteDataItem.Url, 
                                                                       remoteDataItem.RedirectInfo.RedirectUrl.OriginalString.ToUpperInvariant(), localDataItem.Url.OriginalString.ToUpperInvariant()));
            }
        }


        /// <summary>
        /// Treats a null Children collection the same as an empty one, so FindItemInParentItem is
        /// not called for either case.
        /// </summary>
        private static bool HasChildren(IParentItem parentItem)
        {
            return parentItem.Children != null && parentItem.Children.Count > 0;
        }

        internal static void CheckDatabaseSchemaVersion(IDataItem parentItem)
        {
            // Version comparison goes component by component: a schema at exactly this version
            // passes, and any lower version throws.
            if (parentItem.DataSource.PresentSchemaVersion < new Version("7.1.0.686"))
            {
                throw new NotSupportedDataVaultVersionException(string.Format(CultureInfo.CurrentCulture, Resources.PDS03_WrongDataVaultSchemaVersionForRedirectInfo, parentItem.DataSource));
            }
        }

        /// <summary>
        /// Returns the total number of steps and fills copyIdsToWatch with the distinct CopiedId of
        /// every descendant, each mapped to false. Elapsed time is logged only on the sequence
        /// path.
        /// </summary>
        internal static int GetNumberOfStepsToBeTaken(IDataItem validatedSourceItem, out SortedDictionary<Guid, bool> copyIdsToWatch)
        {
            var timeWatch = new Stopwatch();
            timeWatch.Start();
            copyIdsToWatch = new SortedDictionary<Guid, bool>();

            // A null item or a non-sequence counts as one step and leaves the dictionary empty.
            if (validatedSourceItem == null || !(validatedSourceItem is ISequence))
            {
                return 1; // one download at best
            }

            // Starts at one step for the sequence itself. Example: three children where two share
            // a CopiedId, and one child holds a grandchild with a new id, gives 1 + 2 + 1 = 4.
            var numberOfSteps = 1; // off set to the parent item
            var sequence = validatedSourceItem as ISequence;
            numberOfSteps = CountSubItems(numberOfSteps, sequence.Children, copyIdsToWatch);
            timeWatch.Stop();
            TaskInterpreterLogHelper.LogInfo(string.Format(CultureInfo.CurrentCulture, "Time to count items: {0} ms", timeWatch.ElapsedMilliseconds));
            return numberOfSteps;
        }

        /// <summary>
        /// Adds one step for each CopiedId not yet in the shared dictionary. Because the dictionary
        /// is shared across the whole recursion, an id repeated anywhere in the tree is counted
        /// once.
        /// </summary>
        internal static int CountSubItems(int steps, IEnumerable<IDataItem> children, SortedDictionary<Guid, bool> copyIdsToWatch)
        {
            var numberOfSteps = steps;

            foreach (var item in children)
            {
                if (!copyIdsToWatch.ContainsKey(item.CopiedId))
                {
                    numberOfSteps++;
                    copyIdsToWatch.Add(item.CopiedId, false);
                }
                // The walk recurses into every parent item, even one whose own id was already
                // counted, so that its children are still examined.
                var childItem = item as IParentItem;

                if (childItem != null)
                {
                    numberOfSteps = CountSubItems(numberOfSteps, childItem.Children, copyIdsToWatch);
                }
            }
            return numberOfSteps;
        }
    }
}
