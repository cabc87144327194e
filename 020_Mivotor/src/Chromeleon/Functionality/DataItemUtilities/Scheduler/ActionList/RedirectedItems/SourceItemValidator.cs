/*
 * Loads the source item for a scheduled task action and checks that its lock and redirection state
 * allow the action to proceed. A Download action loads the item at the download's OriginalUrl and,
 * for sequences, checks schema version, privileges and redirect links against the RedirectedItem
 * URL. Every other action loads the controller vault item at the RedirectedItem URL and, for
 * sequences, requires it to still carry redirect information. Each failed condition throws a
 * dedicated exception, and the duration of each stage is written to the task interpreter log.
 * GetValidatedSourceItem is the only entry point; the private methods run in the order it calls
 * them.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;
using TaskAction = Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.TaskAction;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems
{
    class SourceItemValidator
    {
        /// <summary>
        /// Set only after a loaded item has passed its precondition checks; a failed check throws
        /// before this assignment.
        /// </summary>
        private IDataItem m_DataItem;
        private readonly TaskAction m_TaskAction;
        private readonly RedirectedItem m_RedirectedItem;
        private readonly IItemCacheAdapter m_ItemCacheAdapter;

        /// <summary>
        /// No argument is checked here. redirectedItem may be null for non-download actions, where
        /// GetControllerVaultItem then yields null, but the download checks read its Url.
        /// </summary>
        public SourceItemValidator(TaskAction taskAction, RedirectedItem redirectedItem, IItemCacheAdapter itemCacheAdapter)
        {
            m_TaskAction = taskAction;
            m_RedirectedItem = redirectedItem;
            m_ItemCacheAdapter = itemCacheAdapter;
        }

        /// <summary>
        /// When loading yields null, the checks are skipped and the value kept from an earlier call
        /// is returned, which is null on the first call.
        /// </summary>
        internal IDataItem GetValidatedSourceItem()
        {

            // Download is the only action type that reads a remote item; uploads, syncs and any
            // other action read the controller vault item.
            if (m_TaskAction is Common.Scheduler.Contracts.Data.Actions.Download)
            {
                var sw = new Stopwatch();
                sw.Start();
                IDataItem dataItem = GetRemoteItem();
                sw.Stop();
                TaskInterpreterLogHelper.LogInfo(String.Format("--- Time to load remote item: {0}ms", sw.ElapsedMilliseconds));
                if (dataItem != null)
                {
                    sw.Reset();                   
                    sw.Start();
                    // Throws on any violated condition, so the timing line after it and the
                    // assignment to m_DataItem are skipped.
                    CheckDownloadPreConditionsOfSourceItem(dataItem);
                    sw.Stop();
                    TaskInterpreterLogHelper.LogInfo(String.Format("--- Time to check preconditions remote item: {0}ms", sw.ElapsedMilliseconds));
                    m_DataItem = dataItem;

                }
            }

            else
            {
                var sw = new Stopwatch();
                sw.Start();
                IDataItem dataItem = GetControllerVaultItem();
                sw.Stop();
                TaskInterpreterLogHelper.LogInfo(String.Format("--- Time to load xvault item: {0}ms", sw.ElapsedMilliseconds));
                if (dataItem != null)
                {
                    sw.Reset();
                    sw.Start();
                    CheckSyncOrUploadPreConditionsOfSequencesControllerVaultItem(dataItem);
                    sw.Stop();
                    TaskInterpreterLogHelper.LogInfo(String.Format("--- Time to check preconditions xvault item: {0}ms", sw.ElapsedMilliseconds));
                    m_DataItem = dataItem;

                }
            }
            return m_DataItem;
        }

        /// <summary>
        /// Returns null when the action is not a Download. Any failure of the URI parse or the
        /// cache lookup is rethrown as SourceItemNotFoundException.
        /// </summary>
        private IDataItem GetRemoteItem()
        {
            IDataItem remoteItem = null;
            var download = m_TaskAction as Common.Scheduler.Contracts.Data.Actions.Download;
            if (download != null)
            {
                string itemName;
                // Computed before the try because GetItemTypeName never throws, so the error
                // message can name the item even when the URL is malformed.
                string itemTypeName = GetItemTypeName(download.OriginalUrl, out itemName);
                try
                {
                    remoteItem = m_ItemCacheAdapter.GetItem(new Uri(download.OriginalUrl));
                }
                catch (Exception ex)
                {
                    string errorDetail = string.Format(CultureInfo.CurrentCulture, Resources.ErrorDetail,
                        ex.Message);
                    string geRemoteItemExceptionMessage = string.Format(CultureInfo.CurrentCulture,
                        Resources.ErrorAccessRemoteItem,
                        itemTypeName, itemName);
                    // When a more specific data exception is found, its message is placed between
                    // the access message and the error detail, giving the order access message,
                    // specific message, detail.
                    var meaningfulException = ex.GetMeaningfulDataException();

                    if (meaningfulException != null)
                    {
                        throw new SourceItemNotFoundException(string.Format(CultureInfo.CurrentCulture, "{0} {2} {1}", geRemoteItemExceptionMessage, errorDetail, meaningfulException.Message));
                    }

                    throw new SourceItemNotFoundException(string.Format(CultureInfo.CurrentCulture, "{0} {1}", geRemoteItemExceptionMessage, errorDetail));
                }
            }
            return remoteItem;
        }

        /// <summary>
        /// Never throws: any failure in parsing or type lookup returns Resources.UnknownItemType
        /// and hands back the raw string as the path. For example, "not a uri" makes the Uri
        /// constructor throw, so the result is UnknownItemType with itemPath "not a uri". On
        /// success, the type name is lower-cased with the invariant culture.
        /// </summary>
        private static string GetItemTypeName(string uriString, out string itemPath)
        {
            string typeName;
            try
            {
                Uri sourceUri = new Uri(uriString);
                itemPath = sourceUri.ItemNameWithExtension();
                ItemType itemType = ItemCache.GetItemTypeFromUri(sourceUri);
                typeName = itemType.Name.ToLower(CultureInfo.InvariantCulture);
            }
            catch
            {
                typeName = Resources.UnknownItemType;
                itemPath = uriString;
            }
            return typeName;
        }

        private void CheckDownloadPreConditionsOfSourceItem(IDataItem dataItemSource)
        {
            // Only sequences are checked; any other item type is accepted as loaded.
            if (dataItemSource is ISequence)
            {
                CheckDownloadPreConditionsOfSourceSequence(dataItemSource);
            }
        }

        /// <summary>
        /// Checks run in a fixed order: database schema version, then privileges of the logged-on
        /// user, then redirection state, the last only for items that are not self-referenced.
        /// </summary>
        private void CheckDownloadPreConditionsOfSourceSequence(IDataItem dataItemSource)
        {

            var sw = new Stopwatch();
            sw.Start();
            ActionHandlerUtil.CheckDatabaseSchemaVersion(dataItemSource);
            sw.Stop();
            TaskInterpreterLogHelper.LogInfo(String.Format("---- Time check database version: {0}ms", sw.ElapsedMilliseconds));
            sw.Reset();
            sw.Start();                       
            if (m_ItemCacheAdapter.HasMissingPrivileges(dataItemSource))
            {
                throw new MissingPrevilegeException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.MissingPrevilegesForDownloading,
                        LogonData.LoggedOnUser.FullName,
                        dataItemSource
                        )
                    );

            }
            sw.Stop();
            TaskInterpreterLogHelper.LogInfo(String.Format("---- Time check privileges: {0}ms", sw.ElapsedMilliseconds));
            sw.Reset();
            sw.Start();
            // Self-referenced items skip every redirection check below.
            if (!ActionHandlerUtil.IsSelfReferenced(dataItemSource))
            {
                if (null != dataItemSource.RedirectInfo)
                {
                    // A source that carries an OriginalUrl is refused. The cast to ISequence holds
                    // because only sequences reach this method.
                    if(dataItemSource.RedirectInfo.OriginalUrl!=null)
                    throw new IsPermanentLockedException(
                        string.Format(
                            Resources.PDS00_IsRedirectedFrom, dataItemSource.RedirectInfo.OriginalUrl,
                            ((ISequence)dataItemSource).Instrument));
                }
                var swDestination = new Stopwatch();
                swDestination.Start();
                // Null comes back only when the source has no RedirectUrl; otherwise the call
                // returns a matching target or throws.
                IDataItem dataItemDestination = GetExistingTargetItemIfRedirectInfoExists(dataItemSource);
                if(dataItemDestination==null)
                {
                    // This early return also skips the remaining timing log lines, including the
                    // self-reference total.
                    return;
                }
                swDestination.Stop();
                TaskInterpreterLogHelper.LogInfo(String.Format("----- Time load target item if redirectinfo exists: {0}ms", swDestination.ElapsedMilliseconds));
                swDestination.Reset();
                swDestination.Start();
                // FindMatchingTargetItemOfSourceItem has already rejected a target with a
                // RedirectUrl, so this throws when the target also lacks an OriginalUrl. A target
                // passes only when its OriginalUrl matches the source.
                if (CheckIfItemHasNoRedirectionInfoAtAll(dataItemDestination))
                {
                    throw new PermanentLockToExistingTargetItemException(
                        string.Format(
                            Resources.DestinationObjectAlreadyExists, m_RedirectedItem.Url));
                }
                swDestination.Stop();
                TaskInterpreterLogHelper.LogInfo(String.Format("----- Time check if target item allready exists: {0}ms", swDestination.ElapsedMilliseconds));
            }
            sw.Stop();
            TaskInterpreterLogHelper.LogInfo(String.Format("---- Time check selfreference: {0}ms", sw.ElapsedMilliseconds));
        }

        /// <summary>
        /// Reads RedirectInfo without a null check, so callers must pass an item whose RedirectInfo
        /// is set.
        /// </summary>
        private static bool CheckIfItemHasNoRedirectionInfoAtAll(IDataItem dataItem)
        {
            return null == dataItem.RedirectInfo.RedirectUrl &&
                   null == dataItem.RedirectInfo.OriginalUrl;
        }

        /// <summary>
        /// The target is looked up only when the source's RedirectUrl equals the RedirectedItem
        /// URL. If the redirect points elsewhere, or the lookup yields null, the method always
        /// throws.
        /// </summary>
        private IDataItem GetExistingTargetItemIfRedirectInfoExists(IDataItem dataItemSource)
        {
            IDataItem dataItemDestination = null;
            if (IfRedirectUrlExists(dataItemSource))
            {
                var controllerVaultItemTargetUri = new Uri(m_RedirectedItem.Url);
                var controllerVaultAttr = dataItemSource.RedirectInfo.RedirectUrl;
                if (controllerVaultAttr.Equals(controllerVaultItemTargetUri))
                {
                    dataItemDestination = FindMatchingTargetItemOfSourceItem(controllerVaultItemTargetUri, dataItemSource.Url);
                }


                // Loads whatever the source redirects to so that the error can name that
                // sequence's instrument.
                if (dataItemDestination == null)
                {
                    ISequence sequenceRedirectedTo = null;
                    try
                    {
                        IDataItem dataItem;
                        m_ItemCacheAdapter.TryGetItem(dataItemSource.RedirectInfo.RedirectUrl, out dataItem);
                        sequenceRedirectedTo = dataItem as ISequence;
                    }
                    catch (InvalidOperationException)
                    {
                        //archived resource not found anymore
                    }
                    catch (DataAdapterException)
                    {
                        //archived resource not found anymore
                    }
                    if (sequenceRedirectedTo != null)
                    {
                        throw new IsPermanentLockedException(
                            string.Format(
                                Resources.PDS00_IsRedirectedTo, dataItemSource.Url, sequenceRedirectedTo.Instrument));

                    }
                    // Without a resolvable sequence, the message names the host of the redirect
                    // URL instead of an instrument.
                    throw new IsPermanentLockedException(
                        string.Format(
                            Resources.PDS00_IsRedirectedToUnknownInstrument,
                            dataItemSource.Url,
                            (dataItemSource.RedirectInfo.RedirectUrl != null
                                ? dataItemSource.RedirectInfo.RedirectUrl.Host
                                : Resources.UnknownInstrument
                                )));
                }
            }
            return dataItemDestination;
        }

        private static bool IfRedirectUrlExists(IDataItem dataItemSource)
        {
            return dataItemSource.RedirectInfo.RedirectUrl != null;
        }

        /// <summary>
        /// Loads the target and, if found, checks its schema version, that it is not itself
        /// redirected, and that its original matches the source, each check throwing on failure. A
        /// missing item becomes PermanentLockForMissingRedirectionItemException.
        /// </summary>
        private IDataItem FindMatchingTargetItemOfSourceItem(Uri targetUri, Uri sourceItemUri)
        {
            IDataItem dataItem = null;
            try
            {
                dataItem = m_ItemCacheAdapter.GetItem(targetUri);
                if (dataItem != null)
                {
                    ActionHandlerUtil.CheckDatabaseSchemaVersion(dataItem);
                    CheckIfTargetItemIsRedirected(dataItem);
                    CheckIfTargetItemHasSourceItemAsOriginal(dataItem, sourceItemUri);
                }
            }
            catch (ItemNotFoundException e)
            {
                throw new PermanentLockForMissingRedirectionItemException(Resources.RedirectsToANonExistingItem, e);
            }
            catch (DataAdapterException ex)
            {
                // A data adapter error caused by SQL is only logged, and the method returns
                // whatever was assigned, which is null when GetItem threw. Any other adapter error
                // is rethrown unchanged.
                if (ex.InnerException is SqlException)
                {
                    var sqlEx = ex.InnerException as SqlException;
                    // Error number 4060 gets an extra info line before the SQL error itself is
                    // logged.
                    if (sqlEx.Number == 4060)
                    {
                        TaskInterpreterLogHelper.LogInfo("Sql Database Connection Failed");
                    }
                    TaskInterpreterLogHelper.LogError(sqlEx);
                }
                else
                {
                    throw;
                }
            }
            return dataItem;
        }

        private static void CheckIfTargetItemHasSourceItemAsOriginal(IDataItem dataItem, Uri sourceItemUri)
        {
            if (null != dataItem.RedirectInfo.OriginalUrl)
                if (dataItem.RedirectInfo.OriginalUrl.OriginalString.ToUpperInvariant().CompareTo(
                    sourceItemUri.OriginalString.ToUpperInvariant()) != 0)
                {
                    throw new ControllerVaultHasDifferentOriginalException(string.Format(Resources.DestinationItemHasADifferentOriginal,
                        dataItem.RedirectInfo.OriginalUrl));

                }
        }

        /// <summary>
        /// Any RedirectUrl on the target means it points on to another vault item, which is
        /// refused.
        /// </summary>
        private static void CheckIfTargetItemIsRedirected(IDataItem dataItem)
        {
            if (null != dataItem.RedirectInfo.RedirectUrl)
            {
                throw new TargetItemIsRedirectedToAnotherControllerVaultException(string.Format(Resources.DestinationItemIsRedirectedItSelf,
                    dataItem.RedirectInfo.RedirectUrl));

            }
        }

        /// <summary>
        /// Returns null when there is no RedirectedItem. Load failures are wrapped with the
        /// original exception as inner. SourceItemNotFoundException is used when a more specific
        /// data exception exists; ControllerVaultItemNotFoundException is used otherwise.
        /// </summary>
        private IDataItem GetControllerVaultItem()
        {
            IDataItem controllerVaultItem = null;
            if (null != m_RedirectedItem)
            {
                string itemName;

                string itemTypeName = GetItemTypeName(m_RedirectedItem.Url, out itemName);
                try
                {
                    controllerVaultItem = m_ItemCacheAdapter.GetItem(new Uri(m_RedirectedItem.Url));
                }
                catch (Exception ex)
                {
                    string accessXVaultItemMessage = string.Format(CultureInfo.CurrentCulture,
                        Resources.ErrorAccessXVaultItem,
                        itemTypeName,
                        itemName);

                    var meaningfullException = ex.GetMeaningfulDataException();

                    if (meaningfullException != null)
                        throw new SourceItemNotFoundException(string.Format(CultureInfo.CurrentCulture,
                            "{0} {1}", accessXVaultItemMessage, meaningfullException.Message), ex);

                    throw new ControllerVaultItemNotFoundException(string.Format(CultureInfo.CurrentCulture,
                            "{0}", accessXVaultItemMessage), ex); 
                }
            }
            return controllerVaultItem;
        }

        /// <summary>
        /// Only sequences are checked: schema version first, then the item must still hold a
        /// RedirectUrl or an OriginalUrl. An item with neither is reported as having lost its
        /// permanent lock.
        /// </summary>
        private static void CheckSyncOrUploadPreConditionsOfSequencesControllerVaultItem(IDataItem controllerVaultItem)
        {
            if (controllerVaultItem is ISequence)
            {
                var sw = new Stopwatch();
                sw.Start();
                ActionHandlerUtil.CheckDatabaseSchemaVersion(controllerVaultItem);
                sw.Stop();
                TaskInterpreterLogHelper.LogInfo(String.Format("Time to check database schema version: {0} ms", sw.ElapsedMilliseconds));
                sw.Reset();
                sw.Start();
                if (CheckIfItemHasNoRedirectionInfoAtAll(controllerVaultItem))
                {
                    throw new
                        LostPermanentLockException(
                            string.Format(
                                Resources.LostPermanentLock, controllerVaultItem.Url));
                }
                sw.Stop();
                TaskInterpreterLogHelper.LogInfo(String.Format("Time to check redirectinfo: {0} ms", sw.ElapsedMilliseconds));

            }
        }
    }
}
