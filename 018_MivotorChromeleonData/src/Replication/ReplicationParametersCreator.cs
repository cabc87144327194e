/*
 * Builds the replication parameters for one save transaction from validated save inputs. Every
 * item's redirect info is resolved through its sequence, dependent item or old sequence. All items
 * must share one redirect info, which becomes the reference for the transaction. The result wraps
 * that info, the resolved sequence URIs and an item id map built from the sequence looked up
 * through ItemCache. Mixed or differing redirect infos end the save with an
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Mivotor.Chromeleon.Data.Common;
using log4net;
using JetBrains.Annotations;

using Mivotor.Chromeleon.Data.Replication;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

namespace Mivotor.Chromeleon.Data.Replication
{
    /// <summary>
    ///     Input parameters of a save operation.
    /// </summary>
    public class InputParametersOfSaveOperation
    {
        /// <summary>
        /// Values are kept exactly as passed; the items sequence is stored by reference and is not
        /// enumerated here.
        /// </summary>
        private readonly SaveCommand m_Command;
        private readonly IEnumerable<IDataItem> m_Items;
        private readonly IDictionary<DataItem, ItemTransactionOptions> m_SavedItemsAndOptions;
        private readonly ReplicationSaveOperationType m_ReplicationSaveOperationType;
        private readonly string m_DataClientHostName;

        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="command"> <see cref="SaveCommand" />. </param>
        /// <param name="items"> <see cref="IDataItem" />. </param>
        /// <param name="savedItemsAndOptions"> <see cref="DataItem" />, <see cref="ItemTransactionOptions" />. </param>
        /// <param name="replicationSaveOperationType"> <see cref="ReplicationSaveOperationType" />. </param>
        /// <param name="dataClientHostName"> Host name of the data client. </param>
        public InputParametersOfSaveOperation([NotNull] SaveCommand command,
            [NotNull] IEnumerable<IDataItem> items,
            [NotNull] IDictionary<DataItem, ItemTransactionOptions> savedItemsAndOptions,
            ReplicationSaveOperationType replicationSaveOperationType,
            [NotNull] string dataClientHostName)
        {
            // Reference arguments are checked in declaration order, so the exception names the
            // first missing one; the NotNull annotations alone enforce nothing at run time.
            if (null == command)
            {
                throw new ArgumentNullException("command");
            }

            if (null == items)
            {
                throw new ArgumentNullException("items");
            }

            if (null == savedItemsAndOptions)
            {
                throw new ArgumentNullException("savedItemsAndOptions");
            }

            // An empty host name is rejected as well as null, with the project's own exception
            // type rather than ArgumentNullException.
            if (string.IsNullOrEmpty(dataClientHostName))
            {
                throw new Exceptions.StringArgumentNullOrEmptyException("dataClientHostName");
            }

            m_Command = command;
            m_Items = items;
            m_SavedItemsAndOptions = savedItemsAndOptions;
            m_ReplicationSaveOperationType = replicationSaveOperationType;
            m_DataClientHostName = dataClientHostName;
        }

        /// <summary>
        ///     Gets the <see cref="SaveCommand" />.
        /// </summary>
        /// <value> <see cref="SaveCommand" />. </value>
        public SaveCommand Command
        {
            get { return m_Command; }
        }

        /// <summary>
        ///     Gets the <see cref="IDataItem" />.
        /// </summary>
        /// <value> <see cref="IDataItem" />. </value>
        public IEnumerable<IDataItem> Items
        {
            get { return m_Items; }
        }

        /// <summary>
        ///     Gets the <see cref="DataItem" /> s <see cref="ItemTransactionOptions" />.
        /// </summary>
        public IDictionary<DataItem, ItemTransactionOptions> SavedItemsAndOptions
        {
            get { return m_SavedItemsAndOptions; }
        }

        /// <summary>
        ///     Gets the <see cref="ReplicationSaveOperationType" />.
        /// </summary>
        public ReplicationSaveOperationType ReplicationSaveOperationType
        {
            get { return m_ReplicationSaveOperationType; }
        }

        /// <summary>
        ///     Gets the host name of the data client.
        /// </summary>
        /// <value> The host name of the data client. </value>
        public string DataClientHostName
        {
            get { return m_DataClientHostName; }
        }
    }

    /// <summary>
    ///     Provides functionality to create <see cref="ReplicationParameters" /> within a replication transaction.
    /// </summary>
#pragma warning disable CA1711
    public class ReplicationParametersCreator
#pragma warning restore CA1711
    {
        /// <summary>
        /// Copied from the input parameters at construction; m_Items still refers to the caller's
        /// sequence, which is first enumerated when Create runs.
        /// </summary>
        private readonly SaveCommand m_Command;

        private readonly IEnumerable<IDataItem> m_Items;

        private readonly IDictionary<DataItem, ItemTransactionOptions> m_SavedItemsAndOptions;

        private readonly ReplicationSaveOperationType m_ReplicationSaveOperationType;

        private readonly string m_DataClientHostName;

        /// <summary>
        ///     Initializes a new instance of <see cref="ReplicationParametersCreator" />.
        /// </summary>
        /// <param name="inputParametersOfSaveOperation"> <see cref="InputParametersOfSaveOperation" />. </param>
        /// <exception cref="ArgumentNullException"> Thrown when one or more required arguments are null. </exception>
        internal ReplicationParametersCreator([NotNull] InputParametersOfSaveOperation
                inputParametersOfSaveOperation)
        {
            if (null == inputParametersOfSaveOperation)
            {
                throw new ArgumentNullException("inputParametersOfSaveOperation");
            }

            m_Command = inputParametersOfSaveOperation.Command;
            m_Items = inputParametersOfSaveOperation.Items;
            m_SavedItemsAndOptions = inputParametersOfSaveOperation.SavedItemsAndOptions;
            m_ReplicationSaveOperationType = inputParametersOfSaveOperation.ReplicationSaveOperationType;
            m_DataClientHostName = inputParametersOfSaveOperation.DataClientHostName;
        }

        /// <summary>
        /// Timing entries go to a logger of their own, which is passed to every PerformanceTimer
        /// scope in this class, while s_Log takes the debug and error messages.
        /// </summary>
        private static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(ReplicationParametersCreator)));

        private static readonly ILog s_Log = LogManager.GetLogger(typeof(ReplicationParametersCreator));

        /// <summary>
        ///     Creates the replication save parameters.
        /// </summary>
        /// <param name="dbConnectionAdapter">
        ///     DbConnectionAdapter. Used to get sequence IDs and their corresponding redirected
        ///     sequence ID.
        /// </param>
        /// <returns>
        ///     <see cref="ReplicationParameters" />. May be null, if no replication needs to be done.
        /// </returns>
        internal ReplicationParameters Create(DbConnectionAdapter dbConnectionAdapter)
        {
            // The timing scope needs the command's current transaction log, because its Id labels
            // the entry, and the scope covers the whole build.
            using (new PerformanceTimer(nameof(Create), "Transaction Id: " + m_Command.CurrentTransactionLog.Id, s_PerformanceLog))
            {
                return CreateReplicationParameters(m_Command, m_Items, m_SavedItemsAndOptions,
                    m_ReplicationSaveOperationType, m_DataClientHostName, dbConnectionAdapter);
            }
        }

        private ReplicationParameters CreateReplicationParameters(SaveCommand command,
            IEnumerable<IDataItem> items,
            IDictionary<DataItem, ItemTransactionOptions> savedItemsAndOptions,
            ReplicationSaveOperationType replicationSaveOperationType,
            string dataClientHostName,
            DbConnectionAdapter dbConnectionAdapter)
        {
            // Materialized once so that GetRedirectionParameters and the id map creator see the
            // same snapshot; an existing IList is reused without copying.
            var itemsList = items as IList<IDataItem> ?? items.ToList();

            // Redirect info is resolved before any map is built, so a mismatch among items fails
            // the save here, before the database adapter is touched.
            var redirectionParameters = GetRedirectionParameters(itemsList, replicationSaveOperationType, m_Command.CurrentTransactionLog.Id);

            // When the info has only OriginalUrl, GetRedirectInfo treats the sequence it read as
            // the XVault copy, so the XVault sequence URI must be known; otherwise the save is
            // refused here.
            if ((null != redirectionParameters.RedirectInfo) &&
                (null != redirectionParameters.RedirectInfo.OriginalUrl) &&
                (null == redirectionParameters.RedirectInfo.RedirectUrl) &&
                (null == redirectionParameters.XVaultSequenceUri))
            {
                throw new InvalidOperationException("XVault URI must be set.");
            }

            // Mirror case: with only RedirectUrl the sequence is the original one, so
            // OriginalSequenceUri, which is passed on as the NetVault URI, must be known. Infos
            // with both URLs set skip both checks.
            if ((null != redirectionParameters.RedirectInfo) &&
                (null == redirectionParameters.RedirectInfo.OriginalUrl) &&
                (null != redirectionParameters.RedirectInfo.RedirectUrl) &&
                (null == redirectionParameters.OriginalSequenceUri))
            {
                throw new InvalidOperationException("NetVault URI must be set.");
            }

            // The connection adapter is used only here, and only when redirect info exists.
            var itemIdCopyIdPathMap = CreateItemIdCopyIdPathMap(command, savedItemsAndOptions, dbConnectionAdapter,
                redirectionParameters, itemsList);

            // GetDataVaultUrl on the original sequence URI feeds the flag below; without an
            // original sequence URI the flag stays false.
            var originalSequenceId = null != redirectionParameters.OriginalSequenceUri
                ? redirectionParameters.OriginalSequenceUri.GetDataVaultUrl()
                : null;

            bool replicationSupportedOnOriginalDataVault = false;

            // The flag is true only for an info with at least one non-empty item id and an
            // original sequence URI for which GetDataVaultUrl gives a non-null value; unlike
            // GetRedirectionType, one non-empty id is enough here.
            if ((null != redirectionParameters.RedirectInfo) &&
                (redirectionParameters.RedirectInfo.OriginalItemId != Guid.Empty ||
                 redirectionParameters.RedirectInfo.RedirectedItemId != Guid.Empty))
            {
                replicationSupportedOnOriginalDataVault = (null != originalSequenceId);
            }

            // OriginalSequenceUri goes into the netVaultSequenceUri parameter, so the result
            // exposes it as NetVaultSequenceUri; a new object is returned on every path that
            // reaches this line.
            var replicationParameters = new ReplicationParameters(redirectionParameters.RedirectInfo,
                redirectionParameters.XVaultSequenceUri, redirectionParameters.OriginalSequenceUri, command, itemIdCopyIdPathMap, dataClientHostName, replicationSupportedOnOriginalDataVault);
            return replicationParameters;
        }

        private static ItemIdCopyIdPathMap CreateItemIdCopyIdPathMap(SaveCommand command,
            IDictionary<DataItem, ItemTransactionOptions> savedItemsAndOptions,
            DbConnectionAdapter dbConnectionAdapter,
            IRedirectionParameters redirectionParameters,
            IEnumerable<IDataItem> dataItems)
        {
            using (new PerformanceTimer(nameof(CreateItemIdCopyIdPathMap), "Transaction Id: " + command.CurrentTransactionLog.Id, s_PerformanceLog))
            {
                ItemIdCopyIdPathMap itemIdCopyIdPathMap = null;
                // Returns null without redirect info. Otherwise one of the URL branches below
                // picks a sequence item, since every info passed on by GetRedirectionParameters
                // has at least one URL (see ReturnValidRedirectInfo).
                if (null != redirectionParameters.RedirectInfo)
                {
                    IDataItem item = null;
                    // OriginalUrl is tested first, so an info with both URLs looks up the XVault
                    // URI. In the single-URL cases that URI comes from the fallback that
                    // GetRedirectInfo filled with the URL of the sequence it read, so that
                    // sequence is the item looked up.
                    if (null != redirectionParameters.RedirectInfo.OriginalUrl)
                    {
                        item = ItemCache.GetItem(redirectionParameters.XVaultSequenceUri);
                    }
                    else if (null != redirectionParameters.RedirectInfo.RedirectUrl)
                    {
                        item = ItemCache.GetItem(redirectionParameters.OriginalSequenceUri);
                    }

                    var itemIdCopyIdPathMapCreatorParams =
                        new ItemIdCopyIdPathMapCreatorParams(dataItems, savedItemsAndOptions, command, item);
                    var itemIdCopyIdPathMapCreator = new ItemIdCopyIdPathMapCreator(itemIdCopyIdPathMapCreatorParams);
                    itemIdCopyIdPathMap = itemIdCopyIdPathMapCreator.Create(dbConnectionAdapter);
                }

                return itemIdCopyIdPathMap;
            }
        }

        /// <summary>
        /// Needs only the items, the operation type and the id used for timing; it never touches
        /// the database.
        /// </summary>
        internal static IRedirectionParameters GetRedirectionParameters(IEnumerable<IDataItem> itemsToBeSaved,
            ReplicationSaveOperationType replicationSaveOperationType,
            Guid transactionId)
        {
            using (new PerformanceTimer(nameof(GetRedirectionParameters), "Transaction Id: " + transactionId, s_PerformanceLog))
            {
                if (itemsToBeSaved == null)
                {
                    throw new ArgumentNullException("itemsToBeSaved");
                }

                // We assume that all items in one session are redirected to the same sequence.
                var redirectionParameters = new RedirectionParameters();
                // IgnoreReplicationFramework returns parameters with every property null, which
                // pass both URI checks in CreateReplicationParameters and yield no id map.
                if (replicationSaveOperationType == ReplicationSaveOperationType.IgnoreReplicationFramework)
                {
                    s_Log.DebugFormat("Save operation type: {0}", replicationSaveOperationType);
                    return redirectionParameters;
                }

                // The first non-null redirect info becomes the reference that all later items must
                // match. The two URIs are fallbacks set through GetCurrentRedirectInfo and hold
                // the values from the last item whose sequence info was read.
                IRedirectInfo firstFoundRedirectInfo = null;
                Uri xVaultSequenceUrl = null;
                Uri originalSequenceUri = null;

                var itemWithoutRedirectInfoCount = 0;
                // Copied to an array because the error path below enumerates the items again for
                // logging and scanning.
                var itemArray = itemsToBeSaved as IDataItem[] ?? itemsToBeSaved.ToArray();
                foreach (var itemToSave in itemArray)
                {
                    // Every item needs a URL, including the items skipped below;
                    // NoNullAllowedException comes from System.Data.
                    if (null == itemToSave.Url)
                    {
                        throw new NoNullAllowedException("This data item has no URL");
                    }

                    // This is false only when an item is both Deleted and Inserted, and such items
                    // are not checked. An item with Deleted true and Inserted false is still
                    // checked, through its old sequence.
                    if (!itemToSave.Deleted || !itemToSave.Inserted)
                    {
                        var currentItemRedirectInfo = GetCurrentRedirectInfo(itemToSave, ref xVaultSequenceUrl,
                            ref originalSequenceUri);
                        s_Log.DebugFormat(
                            "Item :{0}, Deleted: {4}, Inserted:{5}, Redirect info: {1}, Original Url: {2}, Redirect Url: {3}",
                            itemToSave.Url, (null != currentItemRedirectInfo),
                            currentItemRedirectInfo == null ? null : currentItemRedirectInfo.OriginalUrl,
                            currentItemRedirectInfo == null ? null : currentItemRedirectInfo.RedirectUrl,
                            itemToSave.Deleted, itemToSave.Inserted);
                        // Once this counter is above zero, VerifyRedirectInfo fails whenever a
                        // reference exists, so redirected and unredirected items cannot be mixed
                        // in either order. Trace with item A without info followed by item B with
                        // info: A raises the count to 1 and passes because there is no reference
                        // yet; B becomes the reference and then fails on the count.
                        if (null == currentItemRedirectInfo)
                        {
                            ++itemWithoutRedirectInfoCount;
                        }

                        if (null == firstFoundRedirectInfo)
                        {
                            firstFoundRedirectInfo = currentItemRedirectInfo;
                        }

                        try
                        {
                            // VerifyRedirectInfo throws InvalidOperationException on a mismatch;
                            // the handler logs the full item list and may replace that exception
                            // with a more specific one.
                            VerifyRedirectInfo(firstFoundRedirectInfo, itemWithoutRedirectInfoCount, itemToSave,
                                currentItemRedirectInfo);
                        }
                        catch (InvalidOperationException)
                        {
                            s_Log.Error(string.Format("RedirectInfo Verification Failed - Current item list to save is:{0}",
                                GetItemListAsReadableString(itemArray)));

                            // Scans for the first DataItem whose own RedirectInfo is neither valid
                            // nor dependent and reports it as changed in the same transaction;
                            // items of other IDataItem types are passed over.
                            foreach (var itemToScan in itemArray)
                            {
                                if (itemToScan.RedirectInfo is IValidRedirectInfo)
                                    continue;
                                if (itemToScan.RedirectInfo is IDependentRedirectInfo)
                                    continue;
                                if (itemToScan is DataItem unredirectedItemToScan)
                                {
                                    // A set MountInfo bit in the changed property categories gets
                                    // its own message; any other change reports the item's URL
                                    // together with all changed categories.
                                    if((unredirectedItemToScan.ItemStatus.ChangedPropertiesCategories
                                        & ItemPropertyCategories.MountInfo) == ItemPropertyCategories.MountInfo)
                                    {
                                        throw new InvalidOperationException("A silent mount info update is not supported, when saving redirected itmes.");
                                    }
                                    throw new InvalidOperationException($"A data item '{unredirectedItemToScan.Url}' is modified in the same transaction, when saving a replicated sequence. Changed properties list = [{unredirectedItemToScan.ItemStatus.ChangedPropertiesCategories}].");
                                }
                            }
                            // When no such item is found, the original mismatch exception is
                            // rethrown with its stack trace kept.
                            throw;
                        }
                    }
                    else
                    {
                        // Items skipped here neither count as unredirected nor change the
                        // reference or the fallback URIs.
                        s_Log.DebugFormat(
                            "Skipped redirect info verification of item :{0}; because this item is Inserted: {2} and Deleted: {1}.",
                            itemToSave.Url, itemToSave.Deleted, itemToSave.Inserted);
                    }
                }

                // No item had usable redirect info, or every item was skipped, so empty parameters
                // are returned, just as for IgnoreReplicationFramework.
                if (null == firstFoundRedirectInfo)
                {
                    return redirectionParameters;
                }

                // The reference info's own URL wins and the fallback fills the missing side. For
                // example, an info with only OriginalUrl, read from a sequence at URL S, gives
                // XVaultSequenceUri = S and OriginalSequenceUri = OriginalUrl.
                redirectionParameters.XVaultSequenceUri = firstFoundRedirectInfo.RedirectUrl ?? xVaultSequenceUrl;
                redirectionParameters.OriginalSequenceUri = firstFoundRedirectInfo.OriginalUrl ?? originalSequenceUri;
                redirectionParameters.RedirectInfo = firstFoundRedirectInfo;
                return redirectionParameters;
            }
        }

        /// <summary>
        /// Builds text such as [[Url: a Redirect Info:x],[Url: b Redirect Info:y]] for the error
        /// log; only entries after the first get a comma, and a null or empty input gives [].
        /// </summary>
        private static string GetItemListAsReadableString(IEnumerable<IDataItem> itemsToBeSaved)
        {
            string list = string.Empty;
            if (itemsToBeSaved != null)
            {
                foreach (var dataItem in itemsToBeSaved)
                {
                    string item = "[" +
                                  $"Url: {dataItem.Url}" +
                                  $" Redirect Info:{dataItem.RedirectInfo}" +
                                    "]";

                    if (string.IsNullOrEmpty(list))
                    {
                        list += item;
                        continue;
                    }
                    list += string.Format(",{0}", item);
                }
            }

            return string.Format("[{0}]", list);
        }

        /// <summary>
        /// Passes when there is no reference yet. Otherwise it throws if any item so far lacked
        /// redirect info, or if the current info differs from the reference according to AreEqual.
        /// The message names the reference's OriginalUrl, or its RedirectUrl when OriginalUrl is
        /// null, as the sequence.
        /// </summary>
        internal static void VerifyRedirectInfo(IRedirectInfo firstFoundRedirectInfo, int itemWithoutRedirectInfoCount,
            IDataItem itemToSave, IRedirectInfo currentRedirectInfo)
        {
            if (null == firstFoundRedirectInfo)
            {
                return;
            }

            if (itemWithoutRedirectInfoCount > 0 || !AreEqual(firstFoundRedirectInfo, currentRedirectInfo))
            {
                throw new InvalidOperationException(String.Format(
                    "Invalid save operation, item {1} is not part of sequence '{0}'. All items must be part of the same sequence.",
                    firstFoundRedirectInfo.OriginalUrl ?? firstFoundRedirectInfo.RedirectUrl,
                    itemToSave.Url));
            }
        }

        /// <summary>
        ///     Gets the current redirect information for a given data item.
        /// </summary>
        /// <param name="itemToSave">The data item whose redirect information shall be returned.</param>
        /// <param name="xVaultSequenceUrl">
        ///     Will store the URL of a redirected sequence.
        ///     This is null if the sequence is not replicated.
        /// </param>
        /// <param name="originalSequenceUri">
        ///     Will store the URL of the original sequence.
        ///     This is null if the sequence is not replicated.
        /// </param>
        /// <returns>The redirect info associated with input data item or null if it could not be retrieved.</returns>
        public static IRedirectInfo GetCurrentRedirectInfo([NotNull] IDataItem itemToSave, ref Uri xVaultSequenceUrl,
            ref Uri originalSequenceUri)
        {
            if (itemToSave == null)
            {
                throw new ArgumentNullException("itemToSave");
            }

            IRedirectInfo currentRedirectInfo;
            // A deleted item is judged by DataItem.OldSequence. Other IDataItem types, or a
            // missing old sequence, give null and leave both ref URIs unchanged.
            if (itemToSave.Deleted)
            {
                var dataItem = itemToSave as DataItem;
                if (null == dataItem || null == dataItem.OldSequence)
                {
                    return null;
                }

                currentRedirectInfo = GetRedirectInfo(out xVaultSequenceUrl, out originalSequenceUri,
                        dataItem.OldSequence);
                return ReturnValidRedirectInfo(currentRedirectInfo);
            }

            // A sequence carries its own redirect info; GetRedirectInfo also overwrites both ref
            // URIs, possibly with null.
            if (itemToSave is ISequence)
            {
                currentRedirectInfo = GetRedirectInfo(out xVaultSequenceUrl, out originalSequenceUri, itemToSave);
            }
            else
            {
                // delay load can set the sequence on an item to null.
                currentRedirectInfo = itemToSave.RedirectInfo;
                // A dependent info is replaced by the info of the referenced item's sequence, and
                // a missing item or sequence gives null. Any other info is passed on as it is and
                // leaves the ref URIs unchanged.
                var dependentRedirectInfo = currentRedirectInfo as IDependentRedirectInfo;
                if (null != dependentRedirectInfo)
                {
                    if (dependentRedirectInfo.Item == null)
                    {
                        return null;
                    }

                    if (dependentRedirectInfo.Item.Sequence != null)
                    {
                        currentRedirectInfo = GetRedirectInfo(out xVaultSequenceUrl, out originalSequenceUri,
                            dependentRedirectInfo.Item.Sequence);
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            return ReturnValidRedirectInfo(currentRedirectInfo);
        }

        /// <summary>
        /// Drops infos with neither URL and any info that does not implement IValidRedirectInfo,
        /// and a null input gives null through the cast, so every non-null result has OriginalUrl
        /// or RedirectUrl set.
        /// </summary>
        private static IValidRedirectInfo ReturnValidRedirectInfo(IRedirectInfo currentRedirectInfo)
        {
            if (currentRedirectInfo == null || null != currentRedirectInfo.OriginalUrl ||
                null != currentRedirectInfo.RedirectUrl)
            {
                return currentRedirectInfo as IValidRedirectInfo;
            }

            return null;
        }

        /// <summary>
        ///     Gets the redirect information for a given data item.
        /// </summary>
        /// <param name="xVaultSequenceUrl">
        ///     Will store the URL of the redirected sequence.
        ///     This is null if the sequence is not replicated.
        /// </param>
        /// <param name="originalSequenceUri">
        ///     Will store the URL of the original sequence.
        ///     This is null if the sequence is not replicated.
        /// </param>
        /// <param name="sequence"> The data item whose redirect information shall be returned. </param>
        /// <returns> This method always returns the redirect info and never throws. </returns>
        private static IRedirectInfo GetRedirectInfo(out Uri xVaultSequenceUrl, out Uri originalSequenceUri,
            IDataItem sequence)
        {
            // Both outputs are reset first, so an info with both URLs, with neither URL, or no
            // info at all leaves them null.
            xVaultSequenceUrl = null;
            originalSequenceUri = null;
            var sequenceRedirectInfo = sequence.RedirectInfo;

            // With only OriginalUrl set, the sequence read here is treated as the XVault copy, so
            // its own URL becomes the XVault URI.
            if (sequenceRedirectInfo != null &&
                sequenceRedirectInfo.RedirectUrl == null &&
                sequenceRedirectInfo.OriginalUrl != null)
            {
                xVaultSequenceUrl = sequence.Url;
                originalSequenceUri = sequenceRedirectInfo.OriginalUrl;
            }

            // With only RedirectUrl set, the sequence is the original one and RedirectUrl points
            // to its XVault copy.
            if (sequenceRedirectInfo != null &&
                sequenceRedirectInfo.RedirectUrl != null &&
                sequenceRedirectInfo.OriginalUrl == null)
            {
                originalSequenceUri = sequence.Url;
                xVaultSequenceUrl = sequenceRedirectInfo.RedirectUrl;
            }

            return sequenceRedirectInfo;
        }

        /// <summary>
        ///     Checks whether two redirect infos are equal or not.
        /// </summary>
        /// <param name="redirectInfo"> The first redirect info to check equality for. </param>
        /// <param name="redirectInfoToCompare"> The second redirect info to check equality for. </param>
        /// <returns> True if the objects are equal. </returns>
        public static bool AreEqual([NotNull] IRedirectInfo redirectInfo, IRedirectInfo redirectInfoToCompare)
        {
            if (redirectInfo == null)
            {
                throw new ArgumentNullException("redirectInfo");
            }

            // The first step compares null-ness: OriginalUrl when the first info has none,
            // otherwise RedirectUrl when the first info has none. A null second info is never
            // equal.
            bool areEqual = true;
            if (null == redirectInfoToCompare)
            {
                areEqual = false;
            }
            else
            {
                if (null == redirectInfo.OriginalUrl)
                {
                    areEqual = (null == redirectInfoToCompare.OriginalUrl);
                }
                else if (null == redirectInfo.RedirectUrl)
                {
                    areEqual = (null == redirectInfoToCompare.RedirectUrl);
                }
            }

            if (areEqual)
            {
                // The second step requires the OriginalUrl text to match ordinally when the first
                // info has one, and to be null on both sides when it has none.
                if (null != redirectInfo.OriginalUrl)
                {
                    areEqual = (null != redirectInfoToCompare.OriginalUrl);
                    if (areEqual &&
                        String.Compare(redirectInfo.OriginalUrl.ToString(), redirectInfoToCompare.OriginalUrl.ToString(),
                            StringComparison.Ordinal) != 0)
                    {
                        areEqual = false;
                    }
                }
                else if (null == redirectInfo.OriginalUrl)
                {
                    areEqual = (null == redirectInfoToCompare.OriginalUrl);
                }
                else if (null != redirectInfo.RedirectUrl)
                {
                    areEqual = (null != redirectInfoToCompare.RedirectUrl);
                    if (areEqual &&
                        String.Compare(redirectInfo.RedirectUrl.ToString(), redirectInfoToCompare.RedirectUrl.ToString(),
                            StringComparison.Ordinal) != 0)
                    {
                        areEqual = false;
                    }
                }
                else if (null == redirectInfo.RedirectUrl)
                {
                    areEqual = (null == redirectInfoToCompare.RedirectUrl);
                }
            }

            // Finally, both item ids must match. Trace: two infos with OriginalUrl x, RedirectUrl
            // null and equal ids give true, while changing only the RedirectedItemId gives false.
            if (areEqual)
            {
                areEqual = (redirectInfo.OriginalItemId == redirectInfoToCompare.OriginalItemId);
            }

            if (areEqual)
            {
                areEqual = (redirectInfo.RedirectedItemId == redirectInfoToCompare.RedirectedItemId);
            }

            return areEqual;
        }
    }
}
