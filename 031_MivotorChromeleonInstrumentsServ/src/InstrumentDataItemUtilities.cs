using Mivotor.Chromeleon.Data.Exceptions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.ServiceModel;
using System.Threading;
using System.Transactions;

using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.InstrumentServerInterfaces;

using log4net;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// Utility functions related to instrument server data items.
    /// </summary>
    internal static class InstrumentDataItemUtilities
    {
        private static readonly ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(InstrumentDataItemUtilities)));

        /// <summary>
        /// The instrument method file name extension (with no dot).
        /// </summary>
        internal const string InstrumentMethodExtension = "instmeth";
        /// <summary>
        /// The sequence file name extension (with no dot).
        /// </summary>
        internal const string SequenceExtension = "seq";

        /// <summary>
        /// Creates a cache listener that will be registered with the item cache object.
        /// </summary>
        /// <param name="executingUnitTests">Specifies whether the instrument server process is executing unit tests.</param>
        public static void CreateItemCache(bool executingUnitTests)
        {
            ItemCache.Current = new ItemCache();
            ItemCache.IsServer = true;
            ItemCache.IsUnitTest = executingUnitTests;

            // Cache tuning per item type: MinimumCachedItemCount is how many items of the type are
            // kept, InitialLifeTime their starting lifetime; users are kept longest (4 items,
            // lifetime 5), hosts, instruments and methods none.
            ItemTypeCacheSettings settings = ItemCache.Current.TypeSettings[ItemTypeCollection.KnownTypes[ItemTypeId.Folder].ClassType];
            settings.MinimumCachedItemCount = 2;
            settings.InitialLifeTime = 1;

            settings = ItemCache.Current.TypeSettings[ItemTypeCollection.KnownTypes[ItemTypeId.DataSourceHost].ClassType];
            settings.MinimumCachedItemCount = 0;
            settings.InitialLifeTime = 1;

            settings = ItemCache.Current.TypeSettings[ItemTypeCollection.KnownTypes[ItemTypeId.DataSourceHost].ClassType];
            settings.MinimumCachedItemCount = 4;
            settings.InitialLifeTime = 5;

            settings = ItemCache.Current.TypeSettings[ItemTypeCollection.KnownTypes[ItemTypeId.Instrument].ClassType];
            settings.MinimumCachedItemCount = 0;
            settings.InitialLifeTime = 1;

            settings = ItemCache.Current.TypeSettings[ItemTypeCollection.KnownTypes[ItemTypeId.InstrumentMethod].ClassType];
            settings.MinimumCachedItemCount = 0;
            settings.InitialLifeTime = 1;

            settings = ItemCache.Current.TypeSettings[ItemTypeCollection.KnownTypes[ItemTypeId.ProcessingMethod].ClassType];
            settings.MinimumCachedItemCount = 0;
            settings.InitialLifeTime = 1;

            settings = ItemCache.Current.TypeSettings[ItemTypeCollection.KnownTypes[ItemTypeId.ReportDefinition].ClassType];
            settings.MinimumCachedItemCount = 0;
            settings.InitialLifeTime = 1;

            settings = ItemCache.Current.TypeSettings[ItemTypeCollection.KnownTypes[ItemTypeId.ReportDefinition].ClassType];
            settings.MinimumCachedItemCount = 0;
            settings.InitialLifeTime = 1;

            // Only the lifetime is set for hardware configurations; their minimum cached count
            // keeps the cache default.
            settings = ItemCache.Current.TypeSettings[ItemTypeCollection.KnownTypes[ItemTypeId.DataSourceHost].ClassType];
            settings.InitialLifeTime = 1;
        }

        /// <summary>
        /// Gets the item with a certain URL from the item cache.
        /// </summary>
        /// <param name="itemUrl">The URL of the item.</param>
        /// <returns>The item with the specified URL.</returns>
        /// <exception cref="ItemNotFoundException">The item does not exist.</exception>
        public static IDataItem GetItem(Uri itemUrl)
        {
            return ItemCache.GetItem(itemUrl);
        }

        /// <summary>
        /// Attempts to get the item with a certain URL from the item cache.
        /// </summary>
        /// <param name="itemUrl">The URL of the item.</param>
        /// <param name="dataItem">The item or <see langword="null"/>.</param>
        /// <returns><see langword="True"/> if the item exists and was successfully returned. Otherwise <see langword="false"/>.</returns>
        public static bool TryGetItem(Uri itemUrl, out IDataItem dataItem)
        {
            return ItemCache.TryGetItem(itemUrl, out dataItem);
        }

        /// <summary>
        /// Gets an existing or creates a new subfolder.
        /// </summary>
        /// <param name="folderLocation">The URL of the subfolder.</param>
        /// <param name="mainErrorMessage">The main error message.</param>
        /// <returns>The existing or newly created subfolder.</returns>
        /// <exception cref="InstrumentServerException">The folder cannot be created.</exception>
        public static ISubFolder CreateFolder(Uri folderLocation, string? mainErrorMessage)
        {
            if (folderLocation is null)
            {
                throw new ArgumentNullException(nameof(folderLocation));
            }

            IDataItem dataItem;
            try
            {
                CacheTransactionScopeLockingOption lockingOption = CacheTransactionScopeLockingOption.Immediate;
                using (CacheTransactionScope transactionScope = new CacheTransactionScope(lockingOption))
                {
                    dataItem = ItemCache.GetOrCreateItem(folderLocation);
                    transactionScope.Complete();
                }
            }
            catch (Exception e)
            {
                // Without a main message the original exception propagates unchanged; with one it
                // is wrapped and keeps the original as inner exception.
                if (string.IsNullOrEmpty(mainErrorMessage))
                {
                    throw;
                }
                else
                {
                    throw new InstrumentServerException(mainErrorMessage, e);
                }
            }

            // The cache may return an item that is not a subfolder; the cast then yields null even
            // though the return type suggests otherwise.
            ISubFolder? folder = dataItem as ISubFolder;
            return folder!;
        }

        /// <summary>
        /// Gets an existing injection (sequence line).
        /// </summary>
        /// <param name="injectionUrl">The URL of the injection.</param>
        /// <returns>The injection.</returns>
        /// <exception cref="ItemNotFoundException">The injection does not exist.</exception>
        public static IInjection GetInjection(Uri injectionUrl)
        {
            if (injectionUrl is null)
            {
                throw new ArgumentNullException(nameof(injectionUrl));
            }

            IInjection? injection = null;

            //
            // Reload the parent sequence if the cache does not contain the injection.
            //
            bool exists = ItemCache.Exists(injectionUrl);
            // An injection not yet in the cache may belong to a sequence loaded before the line
            // was added, so the parent sequence is force-reloaded once and existence is checked
            // again.
            if (!exists)
            {
                ItemCache.Reload(injectionUrl.ParentUri(), ItemReloadOptions.ForceReload);
                exists = ItemCache.Exists(injectionUrl);
            }

            if (exists)
            {
                // The item exists but may be of another type; the failed cast leaves null and ends
                // in the same ItemNotFoundException.
                injection = GetItem(injectionUrl) as IInjection;
            }

            if (injection is null)
            {
                string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorInjectionDoesNotExistFormat, injectionUrl.ToString());
                throw new ItemNotFoundException(message);
            }

            return injection;
        }

        /// <summary>
        /// Gets an an existing injection (sequence line) of a running sequence.
        /// </summary>
        /// <param name="injectionUrl">The URL of the injection.</param>
        /// <param name="reloadInjection"><see langword="True"/> to reload the injection, <see langword="false"/> to get the injection from the item cache.</param>
        /// <returns>The injection.</returns>
        /// <exception cref="ItemNotFoundException">The injection does not exist.</exception>
        public static IInjection GetRunningInjection(Uri injectionUrl, bool reloadInjection)
        {
            if (injectionUrl is null)
            {
                throw new ArgumentNullException(nameof(injectionUrl));
            }

            IInjection? injection = null;

            // An immediate reload refreshes the cached injection first; the parent reload below
            // still covers the case where the injection is not cached at all.
            if (reloadInjection)
            {
                ItemCache.Reload(injectionUrl, ItemReloadOptions.ForceDispose);
            }
            bool exists = ItemCache.Exists(injectionUrl);
            if (!exists)
            {
                ItemCache.Reload(injectionUrl.ParentUri(), ItemReloadOptions.ForceReload);
                exists = ItemCache.Exists(injectionUrl);
            }

            if (exists)
            {
                injection = GetItem(injectionUrl) as IInjection;
            }

            if (injection is null)
            {
                string? mainMessage = string.Format(CultureInfo.CurrentCulture, Resources.ErrorRunningInjectionDeletedFormat, injectionUrl.ToString());
                throw new ItemNotFoundException(mainMessage);
            }

            return injection;
        }

        /// <summary>
        /// Gets an existing data item or a transient sequence.
        /// </summary>
        /// <param name="sequenceUrl">The URL of the sequence.</param>
        /// <param name="instrumentData">The instrument's data. This argument is optional. If it is <see langword="null"/> the transient sequence must be not be requested.</param>
        /// <returns>The sequence or <see langword="null"/> if there is no transient sequence with the specified URL or there is no data item with the specified URL.</returns>
        /// <exception cref="ItemNotFoundException">There is no transient sequence and no data item with the specified URL.</exception>
        public static ISequence? GetSequence(Uri sequenceUrl, InstrumentData? instrumentData)
        {
            if (sequenceUrl is null)
            {
                throw new ArgumentNullException(nameof(sequenceUrl));
            }

            ISequence? sequence;
            if (IsTransient(sequenceUrl))
            {
                if (instrumentData is null)
                {
                    throw new ArgumentNullException(nameof(instrumentData));
                }

                sequence = instrumentData.TransientSequence;
            }
            else
            {
                IDataItem item = GetItem(sequenceUrl);
                sequence = item as ISequence;
            }

            return sequence;
        }

        /// <summary>
        /// Gets an existing data item or a transient sequence.
        /// </summary>
        /// <param name="sequenceUrl">The URL of the sequence.</param>
        /// <param name="instrumentData">The instrument's data. This argument is optional. If it is <see langword="null"/> the transient sequence must be not be requested.</param>
        /// <returns>The sequence or <see langword="null"/> if there is no transient sequence with the specified URL or there is no data item with the specified URL.</returns>
        public static ISequence? TryGetSequence(Uri sequenceUrl, InstrumentData? instrumentData)
        {
            if (sequenceUrl is null)
            {
                throw new ArgumentNullException(nameof(sequenceUrl));
            }

            ISequence? sequence;
            if (IsTransient(sequenceUrl))
            {
                if (instrumentData is null)
                {
                    throw new ArgumentNullException(nameof(instrumentData));
                }

                sequence = instrumentData.TransientSequence;
            }
            else
            {
                if (TryGetItem(sequenceUrl, out IDataItem item))
                {
                    sequence = item as ISequence;
                }
                else
                {
                    sequence = null;
                }
            }

            return sequence;
        }

        /// <summary>
        /// Gets an existing emergency method.
        /// </summary>
        /// <param name="methodUrl">The URL of the method.</param>
        /// <returns>The method.</returns>
        /// <exception cref="ItemNotFoundException">The method does not exist.</exception>
        public static IInstrumentMethod GetEmergencyMethod(Uri methodUrl)
        {
            if (methodUrl is null)
            {
                throw new ArgumentNullException(nameof(methodUrl));
            }

            // The result of TryGetItem is ignored; a missing item leaves null, which the cast
            // below turns into ItemNotFoundException.
            TryGetItem(methodUrl, out IDataItem item);

            IInstrumentMethod? method = item as IInstrumentMethod;
            if (method is null)
            {
                string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorEmergencyMethodDoesNotExistFormat, methodUrl.ToString());
                throw new ItemNotFoundException(message);
            }

            return method;
        }

        /// <summary>
        /// Reloads an existing, complete and valid sequence or reloads and returns the transient sequence or downloads and returns the sequence.
        /// </summary>
        /// <param name="item">The sequence information</param>
        /// <param name="instrumentData">The instrument's data.</param>
        /// <returns>The sequence.</returns>
        internal static ISequence? ReloadAndGetSequence(SequenceQueueItem item, InstrumentData instrumentData)
        {
            if (item is null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // A sequence still downloading or whose download failed has no usable local copy, so
            // both states are rejected before any reload.
            if (item.IsDownloading)
            {
                string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorDownloadingSequenceFormat, item.SequenceUrl);
                throw new InstrumentServerException(message);
            }

            if (item.State == SequenceQueueItemState.DownloadFailed)
            {
                string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSequenceDownloadFailedFormat, item.SequenceUrl);
                throw new InstrumentServerException(message);
            }

            bool transient = InstrumentDataItemUtilities.IsTransient(item.LocalUrl);

            // Short-circuit order matters: in unit tests or for a transient URL no reload is
            // attempted, and a failed reload falls through to the existence check, which throws if
            // the sequence is gone.
            if (InstrumentData.ExecutingUnitTests || transient || !ItemCache.Reload(item.LocalUrl, ItemReloadOptions.ForceDispose))
            {
                //
                // Reload failed or needs not be performed. Check whether the file exists or the instrument data contains a fake sequence
                //
                InstrumentDataItemUtilities.VerifySequenceExists(item, instrumentData);
            }

            ISequence? sequence;
            if (transient)
            {
                if (instrumentData is null)
                {
                    throw new ArgumentNullException(nameof(instrumentData));
                }

                sequence = instrumentData.TransientSequence;
            }
            else
            {
                IDataItem dataItem = InstrumentDataItemUtilities.GetItem(item.LocalUrl);
                sequence = dataItem as ISequence;
            }

            return sequence;
        }

        /// <summary>
        /// Verifies that the provided sequence exists locally and throws an exception if it does not
        /// </summary>
        /// <param name="item">The sequence information</param>
        /// <param name="instrumentData">The instrument's data. This argument is optional.
        ///                              If it is <see langword="null"/> the existence of the sequence is verified in the item cache or in the file system.
        ///                              If it is not <see langword="null"/> the existence of the transient sequence is verified in this object. </param>
        public static void VerifySequenceExists(SequenceQueueItem item, InstrumentData? instrumentData)
        {
            if (item is null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (IsTransient(item.LocalUrl))
            {
                if (instrumentData is null)
                {
                    throw new ArgumentNullException(nameof(instrumentData));
                }

                if (instrumentData.TransientSequence is null)
                {
                    throw new ItemNotFoundException(string.Format(CultureInfo.CurrentCulture, Resources.ErrorSequenceDoesNotExistFormat, item.LocalUrl.ToString()));
                }
            }
            else if (!ItemCache.Exists(item.LocalUrl))
            {
                //
                // The sequence does not exist
                //
                string message;
                // A running or stopped sequence that is missing must have been deleted after it
                // was queued, so it gets the "deleted" message rather than "does not exist".
                if (item.IsRunning || item.State == SequenceQueueItemState.Stopped)
                {
                    message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSequenceDeletedFormat, item.LocalUrl.ToString());
                }
                else
                {
                    message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSequenceDoesNotExistFormat, item.LocalUrl.ToString());
                }

                throw new ItemNotFoundException(message);
            }
        }

        /// <summary>
        /// Is true if the host of the URL is the localhost.
        /// </summary>
        public static bool IsLocal(Uri url)
        {
            if (url is null)
            {
                throw new ArgumentNullException(nameof(url));
            }

            // A transient URL has no host, so it is never local and no host lookup is attempted.
            if (IsTransient(url))
            {
                return false;
            }

            // Host lookups compare by Id rather than by name, so an alias of the local machine
            // also counts as local; an unreachable host is logged and counts as not local.
            IDataSourceHost localHost = ItemCache.GetHost("localhost");

            IDataSourceHost? urlHost;
            try
            {
                urlHost = ItemCache.GetHost(url.Host);
            }
            catch (DataException e)
            {
                Trace.TraceWarning("The data item host {0} is not available:\n{1}", url.Host, e.Message);
                urlHost = null;
            }
            catch (EndpointNotFoundException e)
            {
                Trace.TraceWarning("The data item host {0} is not available:\n{1}", url.Host, e.Message);
                urlHost = null;
            }

            bool result = urlHost is not null && urlHost.Id == localHost.Id;
            return result;
        }

        /// <summary>
        /// Determine whether the <paramref name="url"/> has no host.
        /// </summary>
        public static bool IsTransient(Uri url)
        {
            // A null URL also counts as transient, so callers that test IsTransient first never
            // dereference a null URL.
            bool result = url is null || url.Host.Length == 0;
            return result;
        }

        /// <summary>
        /// Determines whether an item is a data vault.
        /// </summary>
        /// <param name="url">The URL of the item.</param>
        /// <returns><see langword="true"></see> if the item is the data vault itself or is a child item of a data vault.</returns>
        public static bool IsXVaultLocation(Uri url)
        {
            bool retval = false;

            if (IsTransient(url))
            {
                return false;
            }

            try
            {
                ItemTypeId typeId = ItemCache.GetItemTypeFromUri(url).ItemTypeId;
                // Walks up the URL until a data source, sequence, root or unknown type is reached;
                // only a data source ancestor can make the result true, so items below a sequence
                // are never treated as vault locations.
                while (typeId != ItemTypeId.DataSource && typeId != ItemTypeId.Sequence && typeId != ItemTypeId.RootItem && typeId != ItemTypeId.Unknown)
                {
                    url = url.ParentUri();
                    typeId = ItemCache.GetItemTypeFromUri(url).ItemTypeId;
                }

                if (typeId == ItemTypeId.DataSource && TryGetItem(url, out IDataItem item))
                {
                    IDataSource? dataSource = item as IDataSource;
                    retval = dataSource is not null && dataSource.IsControllerVault;
                }
            }
            catch (UriException e)
            {
                sm_Log.Error("The URL of a data item is invalid.", e);
            }
            catch (DataException e)
            {
                Trace.TraceWarning("Error in IsXVaultLocation:\r\n{0}", e.GetAllMessages());
                sm_Log.Error("The data vault of a data item cannot be accessed.", e);
            }

            return retval;
        }

        /// <summary>
        /// Gets the original URL of a redirected data item.
        /// </summary>
        public static Uri OriginalUrl(IDataItem dataItem)
        {
            if (dataItem is null)
            {
                throw new ArgumentNullException(nameof(dataItem));
            }

            Uri url;
            if (dataItem.RedirectInfo.OriginalUrl is null)
            {
                url = dataItem.Url;
            }
            else
            {
                url = dataItem.RedirectInfo.OriginalUrl;
            }
            return url;
        }

        /// <summary>
        /// Gets whether the local vault and the original vault of the <paramref name="localRedirectInfo"/> have the specified schema or newer. 
        /// </summary>
        public static bool VaultsHaveMinSchema(Version minSchema, IDataSource localDataVault, IRedirectInfo localRedirectInfo)
        {
            if (minSchema is null)
            {
                throw new ArgumentNullException(nameof(minSchema));
            }
            if (localDataVault is null)
            {
                throw new ArgumentNullException(nameof(localDataVault));
            }

            bool hasMinSchema = localDataVault.PresentSchemaVersion >= minSchema;

            // The original vault is checked only for a redirected item; an original schema version
            // that is unknown (null) fails the check.
            if (hasMinSchema && localRedirectInfo is not null && localRedirectInfo.OriginalUrl is not null)
            {
                hasMinSchema = localRedirectInfo.OriginalDataVaultSchemaVersion is not null && localRedirectInfo.OriginalDataVaultSchemaVersion >= minSchema;
            }

            return hasMinSchema;
        }

        /// <summary>
        /// Gets the Controller Vault.
        /// </summary>
        /// <returns>The Controller Vault or <see langword="null"/>.</returns>
        public static IDataSource? ControllerVault()
        {
            IDataSource? instServerXVault = null;
            IDataSourceHost localhost = ItemCache.GetHost("localhost");

            IDataSourceList allVaults = localhost.DataSources;
            // Stops at the first controller vault found; null is returned when the local host has
            // none.
            for (int i = 0; instServerXVault is null && i < allVaults.Count; ++i)
            {
                IDataSource dataSource = allVaults[i];
                if (dataSource.IsControllerVault)
                {
                    instServerXVault = dataSource;
                }
            }

            return instServerXVault;
        }

        /// <summary>
        /// Deletes a method downloaded from a data vault.
        /// </summary>
        /// <param name="localUrl">The local URL of the downloaded method.</param>
        /// <param name="remoteUrl">The remote URL of the method.</param>
        /// <exception cref="ArgumentNullException">Either <see paramref="localUrl"/> or <see paramref="remoteUrl"/> is <see langword="null"/>.</exception>
        /// <exception cref="InstrumentControllerSchedulerException">The downloaded method cannot be deleted.</exception>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception is rethrown.")]
        public static void DeleteDownloadedMethod(Uri localUrl, Uri remoteUrl)
        {
            const int maxRetries = 1;
            bool retry = false;

            if (localUrl is null)
            {
                throw new ArgumentNullException(nameof(localUrl));
            }

            if (remoteUrl is null)
            {
                throw new ArgumentNullException(nameof(remoteUrl));
            }

            // The loop always runs once; a second pass runs only when the first attempt set retry,
            // so at most maxRetries + 1 = 2 delete attempts are made.
            for (int i = 0; i == 0 || (retry && i <= maxRetries); ++i)
            {
                retry = false;
                try
                {
                    // A missing local item is not an error: nothing is deleted and the loop ends
                    // without throwing.
                    InstrumentDataItemUtilities.TryGetItem(localUrl, out IDataItem item);
                    if (item is not null)
                    {
                        CacheTransactionScopeLockingOption lockingOption = CacheTransactionScopeLockingOption.Immediate;
                        using (CacheTransactionScope transactionScope = new CacheTransactionScope(lockingOption))
                        {
                            item.Delete();
                            transactionScope.Complete();
                        }
                    }
                }
                catch (Exception e)
                {
                    //
                    // The item cache seems sometimes to complete the transaction and to delete the target before the method can be deleted.
                    //
                    if (i < maxRetries && (e is DataException || e is TransactionAbortedException))
                    {
                        ItemCache.Reload(localUrl, ItemReloadOptions.ForceDispose);
                        retry = true;
                        continue;
                    }

                    string allErrorMessages = InstrumentServerException.AllErrorMessages(e);
                    string errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.ErrorDeleteDownloadedMethodFailedFormat, remoteUrl.ItemName(), remoteUrl, allErrorMessages);
                    sm_Log.Error(errorMessage, e);
                    throw new InstrumentControllerSchedulerException(errorMessage);
                }
            }
        }

        /// <summary>
        /// Sets all running injections <see cref="IInjection"/> of a sequence <see cref="ISequence"/> to interrupted.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <returns>True if at least one running injection has been interrupted.</returns>
        public static bool SetRunningInjectionsToInterrupted(ISequence sequence)
        {
            bool result = false;

            if (sequence is null)
            {
                throw new ArgumentNullException(nameof(sequence));
            }

            foreach (IInjection injection in sequence.Injections)
            {
                // The status is stored as a double; the int cast truncates it before comparing
                // with the enum, so a value like 2.0 maps to the enum member with value 2.
                InjectionStatus injectionStatus = (InjectionStatus)(int)injection.Status;
                // Only Running injections end up Interrupted and make the method return true;
                // other states such as Error are kept.
                if (injectionStatus == InjectionStatus.Running)
                {
                    injection.Status.Value = (double)InjectionStatus.Interrupted;
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Generates audit trail messages for the cache statistics.
        /// </summary>
        public static IList<AuditTrailMessage> GenerateCacheStatistics()
        {
            Mivotor.Chromeleon.Common.Symbols.Interfaces.AuditLevel auditLevel = Mivotor.Chromeleon.Common.Symbols.Interfaces.AuditLevel.InformationMask;
            AuditTrailMessageCategory category = AuditTrailMessageCategory.Diagnostic;
            DateTimeOffset now = DateTimeOffset.Now;
            string text = string.Format(CultureInfo.CurrentCulture, "Item cache statistics of {0}:", Thread.CurrentThread.Name ?? string.Empty);

            IDictionary<Type, int> typeCounts = ItemCache.GetItemCounts();

            List<AuditTrailMessage> result = new List<AuditTrailMessage>();
            result.Add(new AuditTrailMessage(text, auditLevel, category, now));

            // Types with a zero count are skipped; all messages share one timestamp so the
            // statistics read as one snapshot.
            foreach (Type type in typeCounts.Keys)
            {
                int count = typeCounts[type];
                if (count > 0)
                {
                    text = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", type, count);
                    result.Add(new AuditTrailMessage(text, auditLevel, category, now));
                }
            }

            return result;
        }
    }
}
