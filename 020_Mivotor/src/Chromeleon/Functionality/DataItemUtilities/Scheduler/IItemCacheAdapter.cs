using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Data;
using log4net;

using CopyOptions = Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.CopyOptions;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    /// <summary>
    /// Wraps item cache and data item operations behind an interface, so the scheduler can use a
    /// mock in tests.
    /// </summary>
    internal interface IItemCacheAdapter
    {
        IDataItem GetItem(Uri uri);
        IDataItem GetOrCreateItem(Uri uri);
        bool Reload(Uri getDataVaultUrl);
        bool TryGetItem(Uri originalUrl, out IDataItem dataItem);
        bool TryExists(Uri backupFolderUri);
        string GetRawServerDataVaultPath(Uri cacheUri);
        bool IsOnline(Uri url);
        /// <summary>
        /// The out parameter gives the copy's audit trail details to the caller.
        /// </summary>
        IDataItem CreateOrOverwrite(IDataItem dataItemSource, string targetUrl, CopyOptions overwrite, bool removeRedirectInfo, out string detailCopyAuditTrailMessage);
        bool Delete(IDataItem dataItem);
        bool IsDuplicateItemRemoved(IParentItem parentItem, IDataItem duplicateItem, IDataItem validatedSourceItem);
        IParentItem GetOrCreateParentItem(string validUnescapedChromeleonUrl);
        void RunDeleteTransaction(IDataItem dataItemSource);
        bool HasMissingPrivileges(Chromeleon.Data.IDataItem dataItemSource);

        /// <summary>
        /// Sets a temporary topmost third-party temporary lock on behalf of a security context 
        /// on the data item requested.
        /// </summary>
        /// <param name="dataItem">on which the third-party temporary lock will be placed</param>
        /// <param name="revokeOldLock">indicates if and action should wait for deleting the data item</param>
        void RequestTemporaryLock(IDataItem dataItem, bool revokeOldLock, ActionType actionType);

        /// <summary>
        /// Tries to releases the specified data item temporary lock, 
        /// independently of who has placed the data item temporary lock.
        /// </summary>
        /// <param name="dataItemSource">that must be released</param>
        void TryReleaseTemporaryLock(IDataItem dataItemSource);
    }
}
