/*
 * Locks and unlocks finished injections of one sequence by setting their SingleInjectionLocked
 * flag in a single committed transaction. The public lock and unlock methods first check policy,
 * sequence state and the current user's privilege, and take a snapshot of transaction numbers: for
 * locking, of every item that RelatedItemsAccumulator finds the injections' results depend on; for
 * unlocking, of the injections alone. A TmpCache then looks the injections up again by URL inside
 * a new item cache and requests server locks. Next an authorization and comment dialog may run,
 * after which the privilege and the snapshot are checked again against the fresh copies. The flag
 * change runs through a TransactionContext that accepts only updates to the injections and their
 * chromatograms, and the sequence is reloaded on success. Rule violations throw; a cancelled
 * dialog or an external library reference returns false with nothing changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Transactions;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Locking;
using Mivotor.Chromeleon.Evaluation.Chromatogram;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
    /// <summary>
    /// Works on the sequence given to the constructor. The policy, authentication, privilege,
    /// lock-info and commit-hook members are virtual, so a derived type can replace them.
    /// </summary>
    internal class InjectionLockHelper
    {
        /// <summary>
        /// Both LockInjections and UnlockInjections throw ArgumentException when this is false.
        /// </summary>
        protected virtual bool EnableLockInjections
        {
            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
                Justification = "Client must be prepared for Data Vault connection errors during startup.")]
            get { return LogonData.GlobalPolicies.EnableLockInjections; }
        }

        /// <summary>
        /// When the user management server supports the "Privileged Actions" feature this is false,
        /// and any authorization comes from the privileged action configured on the sequence.
        /// Otherwise it is true only when user mode is on and the lock policy demands
        /// authentication.
        /// </summary>
        protected virtual bool EnforceAuthenticationForLockInjections
        {
            get
            {
                var enforceAuthentication = false;

                if (!LogonData.IsFeatureSupportedByUserManagementServer("Privileged Actions"))
                {
                    enforceAuthentication = LogonData.IsUserModeEnabled &&
                        LogonData.Policies.EnforceAuthenticationForLockInjections;
                }
                return enforceAuthentication;
            }
        }

        /// <summary>
        /// Same rule as EnforceAuthenticationForLockInjections, but it reads the unlock policy.
        /// </summary>
        protected virtual bool EnforceAuthenticationForUnlockInjections
        {
            get
            {
                var enforceAuthentication = false;
                if (!LogonData.IsFeatureSupportedByUserManagementServer("Privileged Actions"))
                {
                    enforceAuthentication = LogonData.IsUserModeEnabled &&
                        LogonData.Policies.EnforceAuthenticationForUnlockInjections;
                }
                return enforceAuthentication;
            }
        }

        /// <summary>
        /// Grants every privilege when user mode is off or the logon is in service mode. Otherwise
        /// it checks the privilege against the sequence for the user who authorized in the dialog
        /// (lockInfo) or, when lockInfo is null, for the logged-on user. The scope makes
        /// AccessCheck see that user for the duration of the using block.
        /// </summary>
        protected virtual bool HasPrivilege(LockInfo lockInfo, string privilege)
        {
            if (!LogonData.IsUserModeEnabled)
                return true;

            if (LogonData.IsServiceModeLogon)
                return true;

            var userData = lockInfo != null ? lockInfo.LogonUserData : LogonData.LogonUserData;

            bool result;
            using (new ThreadLocalLogonUserDataScope(userData))
            {
                result = AccessCheck.HasPrivilege(Sequence, privilege);
            }

            return result;
        }

        /// <summary>
        /// Canceled is the inverse of IsAuthorized. When authorization succeeded without a dialog,
        /// the result carries no token, so a new LogonUserToken is used instead; the callers'
        /// UserToken == null check then does not fail. LogonUserData is passed as null and is
        /// resolved lazily from the token.
        /// </summary>
        protected virtual LockInfo GetLockInfo(string privilegeId, bool authorizationRequired)
        {
            var authorizeAndComment = AuthorizeAndComment(Sequence, privilegeId, authorizationRequired);
            var userToken = authorizeAndComment.UserToken;

            if (authorizeAndComment.IsAuthorized && userToken == null)
                userToken = new LogonUserToken();

            var lockInfo = new LockInfo(userToken, null, !authorizeAndComment.IsAuthorized,
                authorizeAndComment.Comment);

            return lockInfo;
        }

        /// <summary>
        /// If no privileged action applies, or it needs neither authorization nor a comment, it
        /// returns an authorized result with a null token and a null comment and shows nothing.
        /// Otherwise it shows the modal dialog for that single action and returns the dialog's
        /// result.
        /// </summary>
        private static UserManager.UserInterface.PrivilegedAction.PrivilegedActionResult AuthorizeAndComment(IDataItem dataItem,
            string privilegeId, bool authorizationRequired)
        {
            var privilegedAction = GetPrivilegedActions(dataItem, privilegeId, authorizationRequired);

            if (privilegedAction == null || (!privilegedAction.AuthorizationRequired && !privilegedAction.CommentRequired))
                return new UserManager.UserInterface.PrivilegedAction.PrivilegedActionResult(true, null, null);

            UserManager.UserInterface.PrivilegedAction.PrivilegedActionResult result;
            using (var dialog = new AuthorizationCommentDialog())
            {
                dialog.EnableUserNameChange();
                dialog.PrivilegedActions = new[] { privilegedAction };
                dialog.ShowDialog();
                result = dialog.PrivilegedActionResult;
            }

            return result;
        }

        /// <summary>
        /// Three cases. If the sequence configures an action for the privilege and authorization is
        /// forced, the action is wrapped in a new PrivilegedAction with AuthorizationRequired set
        /// to true. If no action is configured but authorization is forced, one is built from the
        /// privilege id: "LockInjections" maps to the lock action and any other id maps to unlock.
        /// If no action is configured and authorization is not forced, the result is null.
        /// </summary>
        private static IPrivilegedAction GetPrivilegedActions(IDataItem dataItem, string privilegeId,
            bool authorizationRequired)
        {
            var action = dataItem.GetPrivilegedActionByPrivilegeId(privilegeId);

            if (action != null)
            {
                if (authorizationRequired && !action.AuthorizationRequired)
                    action = new PrivilegedAction(action) { AuthorizationRequired = true };
            }
            else if (authorizationRequired)
            {
                var privilegedActionId = privilegeId == "LockInjections"
                    ? PrivilegedActions.Injection.Lock
                    : PrivilegedActions.Injection.Unlock;
                action = new PrivilegedAction(privilegedActionId, authorizationRequired, false, string.Empty);
            }

            return action;
        }

        /// <summary>
        /// Called by TmpCache.AtomicSetLocked after the flags are set and before the commit. An
        /// exception here skips CommitNoRollback, and the finally block still clears the
        /// transaction context.
        /// </summary>
        protected virtual void DuringCommit()
        {
        }

        /// <summary>
        /// Walks the items an injection's results depend on, using an explicit stack instead of
        /// recursion over injections. Injections are first registered (pushed once) and then
        /// processed, and processing can register more injections, so the loop runs until the stack
        /// is empty. Items and DataItemVersions are filled together by AddIfNew.
        /// </summary>
        private class RelatedItemsAccumulator
        {
            private readonly HashSet<IDataItem> m_Items = new HashSet<IDataItem>();
            /// <summary>
            /// LIFO worklist, so injections are processed in reverse of their registration order.
            /// </summary>
            private readonly Stack<IInjection> m_PendingInjections = new Stack<IInjection>();
            /// <summary>
            /// Guards the stack: each injection is pushed at most once, so injections that refer to
            /// each other, for example through calibration, cannot loop forever.
            /// </summary>
            private readonly HashSet<IInjection> m_RegisteredInjections = new HashSet<IInjection>();
            /// <summary>
            /// Maps URL strings to the LastTransactionNumber each item had when it was first added.
            /// </summary>
            private readonly Dictionary<string, long> m_DataItemVersions = new Dictionary<string, long>();

            public HashSet<IDataItem> Items { get { return m_Items; } }

            public Dictionary<string, long> DataItemVersions { get { return m_DataItemVersions; } }

            /// <summary>
            /// Registers the given injections, then drains the worklist. Null injections and a null
            /// sequence of injections are ignored.
            /// </summary>
            public void Collect(IEnumerable<IInjection> injections)
            {
                RegisterAll(injections);
                ProcessAllPendingInjections();
            }

            private void ProcessAllPendingInjections()
            {
                while (m_PendingInjections.Count > 0)
                    ProcessInjection(m_PendingInjections.Pop());
            }

            /// <summary>
            /// AddIfNew runs before the lock test. An already locked injection is therefore still
            /// added to Items and versioned, but its children, processing method and dependencies
            /// are not walked.
            /// </summary>
            private void ProcessInjection(IInjection injection)
            {
                if (AddIfNew(injection) && !injection.SingleInjectionLocked)
                {
                    AddChildren(injection);
                    var method = injection.ProcessingMethod;
                    if (method != null)
                    {
                        // A processing method shared by several injections has its own children
                        // expanded only once. Its per-injection dependencies are still registered
                        // for every injection that uses it.
                        if (AddIfNew(method))
                            AddOrRegisterProcessingMethodDependentItems(method);
                        RegisterInjectionDependentObjectsRequiredForResults(method, injection);
                    }
                }
            }

            /// <summary>
            /// Adds the method's children, every matrix injection of the method's sequence when
            /// matrix blank subtraction is on, and the spectral libraries that screening uses.
            /// </summary>
            private void AddOrRegisterProcessingMethodDependentItems(IProcessingMethod processingMethod)
            {
                this.AddChildren(processingMethod);

                if (processingMethod.MatrixBlankSubtractionEnabled)
                    this.AddMatrixInjections(processingMethod.Sequence);

                AddReferencedSpectraLibraries(processingMethod);
            }

            private void AddReferencedSpectraLibraries(IProcessingMethod processingMethod)
            {
                // Only the libraries that GetActiveAndAvailableLibraries returns for the screening
                // settings are added.
                var libraries = LibrarySearch.GetActiveAndAvailableLibraries(processingMethod.SpectraLibraryScreening);

                foreach (var library in libraries)
                    this.AddIfNew(library);
            }

            /// <summary>
            /// Dependencies are registered, not added, so they go through ProcessInjection later
            /// and their own dependencies are followed too.
            /// </summary>
            private void RegisterInjectionDependentObjectsRequiredForResults(IProcessingMethod processingMethod,
                IInjection injection)
            {
                // Any calibration mode other than UnknownEnumValue brings in the injections that
                // the generated calibration settings refer to for this injection.
                if (processingMethod.GlobalCalibrationSettings.CalibrationMode != CalibrationMode.UnknownEnumValue)
                    RegisterCalibrationInjections(processingMethod, injection);

                if (PreviousRetentionIsUsed(processingMethod))
                    RegisterPreviousInjections(injection);

                if (processingMethod.BlankRunSubtraction.SubtractionMode == BlankRunSubtractionMode.SubtractRecentInjection)
                    Register(GetRecentBlankRunInjection(injection));
            }

            /// <summary>
            /// Calibration settings are generated per injection, so different injections can pull
            /// in different calibration injections.
            /// </summary>
            private void RegisterCalibrationInjections(IProcessingMethod processingMethod, IInjection injection)
            {
                var settings = processingMethod.Calibration.GenerateCalibrationSettings(injection);
                var injectionsUsedByCalibration =
                    settings.Select(setting => setting.Injection).ToArray();

                RegisterAll(injectionsUsedByCalibration);
            }

            /// <summary>
            /// Registers every injection that comes before this one in sequence order. If the
            /// injection is not found in the list, TakeWhile yields the whole list.
            /// </summary>
            private void RegisterPreviousInjections(IInjection injection)
            {
                var injections = injection.Sequence.Injections;
                RegisterAll(injections.TakeWhile<IInjection>(i => i != injection));
            }

            /// <summary>
            /// Registers matrix injections at any position in the sequence, not only those before
            /// the current injection.
            /// </summary>
            private void AddMatrixInjections(ISequence sequence)
            {
                var allInjections = sequence.Injections;
                RegisterAll(allInjections.Where<IInjection>(injection => injection.Is(SampleType.Matrix)));
            }

            /// <summary>
            /// True when at least one component has previous retention enabled and is not
            /// interpreted as a retention time standard.
            /// </summary>
            private static bool PreviousRetentionIsUsed(IProcessingMethod method)
            {
                return method.Components.Any(component => component.PreviousRetention.Enabled &&
                    component.Retention.Interpretation != RetentionInterpretation.RetentionTimeStandard);
            }

            /// <summary>
            /// Returns the last blank at or before the injection. For [B1, S1, B2, S2], S1 gives
            /// B1, S2 gives B2, and B2 gives itself. If no blank comes first, the result is null,
            /// and Register ignores null.
            /// </summary>
            private static IInjection GetRecentBlankRunInjection(IInjection injection)
            {
                var sequence = injection.Sequence;
                IInjection recentBlankRunInjection = null;

                foreach (var i in sequence.Injections)
                {
                    if (i.Is(SampleType.Blank))
                        recentBlankRunInjection = i;

                    if (i == injection)
                        break;
                }
                return recentBlankRunInjection;
            }

            /// <summary>
            /// Returns true only for a non-null item that Items did not contain yet; only then is
            /// its version recorded. GetTransactionNumber throws for items that are not DataItem
            /// instances.
            /// </summary>
            private bool AddIfNew(IDataItem item)
            {
                if (item != null && Items.Add(item))
                {
                    m_DataItemVersions.Add(item.Url.ToString(), GetTransactionNumber(item));
                    return true;
                }

                return false;
            }

            private void AddChildren(IParentItem item)
            {
                if (item != null)
                {
                    foreach (var child in item.Children)
                    {
                        // Each child goes into Items and DataItemVersions through AddIfNew, and a
                        // new child recurses through AddChildren. AddChildren(null) adds nothing.
                        if (AddIfNew(child))
                            AddChildren(child as IParentItem);
                    }
                }
            }

            /// <summary>
            /// A null enumerable registers nothing.
            /// </summary>
            private void RegisterAll(IEnumerable<IInjection> injections)
            {
                if (injections != null)
                {
                    foreach (var injection in injections)
                        Register(injection);
                }
            }

            /// <summary>
            /// Registering pushes an injection only the first time it is seen; null is skipped.
            /// </summary>
            private void Register(IInjection injection)
            {
                if (injection != null && m_RegisteredInjections.Add(injection))
                    m_PendingInjections.Push(injection);
            }
        }

        /// <summary>
        /// Outcome of the authorization step: who authorized, the optional audit comment, and
        /// whether the user cancelled.
        /// </summary>
        public class LockInfo
        {
            private LogonUserData m_LogonUserData;

            public LockInfo(UserToken userToken, LogonUserData logonUserData, bool canceled, string comment)
            {
                Canceled = canceled;
                UserToken = userToken;
                Comment = comment;
                LogonUserData = logonUserData;
            }

            public bool Canceled { get; private set; }

            public UserToken UserToken { get; private set; }

            public string Comment { get; private set; }

            /// <summary>
            /// Resolved from UserToken on first read and cached after that. It stays null while
            /// there is no token.
            /// </summary>
            public LogonUserData LogonUserData
            {
                get
                {
                    if (m_LogonUserData == null && UserToken != null)
                        m_LogonUserData = GetLogonUserData(UserToken);

                    return m_LogonUserData;
                }
                private set { m_LogonUserData = value; }
            }

            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
                Justification = "Exception is not relevant here.")]
            private static LogonUserData GetLogonUserData(UserToken userToken)
            {
                if (userToken != null)
                {
                    var userData = LogonData.GetFullUserData(userToken.User.Id);
                    var roles = LogonData.AllRoles;
                    var accessGroups = LogonData.AllAccessGroups;
                    return new LogonUserData(userData, roles, accessGroups, (Role)null);
                }

                return null;
            }
        }

        /// <summary>
        /// Item-cache context for the temporary cache. It lets only items in AllowedItems be
        /// written, and only as updates, inside the transaction that AtomicSetLocked sets. Database
        /// state updates and lock notifications are ignored here.
        /// </summary>
        private class TransactionContext : ITransactionContext, IOverrideCurrentAuditTrailOperation
        {
            public TransactionContext()
            {
                AllowedItems = new HashSet<IDataItem>();
            }

            public HashSet<IDataItem> AllowedItems { get; private set; }

            public CommittableTransaction Transaction { get; set; }

            public Transaction GetAppropriateTransaction(IDataItem item, IParentItem parent,
                TransactionalItemStates status)
            {
                // Because AllowedItems is cleared after each commit, any later write through this
                // cache fails here with ArgumentException.
                Require(AllowedItems.Contains(item), "internal error: only injections to lock/unlock can be modified");
                Require(status == TransactionalItemStates.Updated, "internal error: " +
                    "only update is allowed for lock transaction context");
                return Transaction;
            }

            public bool HasTransactionContext(IDataItem dataItem)
            {
                return AllowedItems.Contains(dataItem);
            }

            public void UpdateTransactionalStates(Transaction transaction, IDataItem item, IParentItem parent,
                TransactionalItemStates states)
            {
                // Place holder to ignore any database update
            }

            /// <summary>
            /// Always reports false.
            /// </summary>
            public bool LockAppropriateDataItems(IDataItem item, IParentItem parent, TransactionalItemStates status)
            {
                return false;
            }

            public void NotifyLockChanged(Transaction t, ITransactionLockStatus status)
            {
                // Place holder to ignore lock notification
            }

            public ItemOperation CurrentItemOperation { get; set; }

            /// <summary>
            /// Records an update to an allowed item under CurrentItemOperation, for example
            /// SingleInjectionLocked instead of Update. Every other item and operation keeps its
            /// default.
            /// </summary>
            public ItemOperation GetCurrentAuditTrailOperation(IDataItem item, ItemOperation defaultOperation)
            {
                return (defaultOperation == ItemOperation.Update) && AllowedItems.Contains(item) ?
                    CurrentItemOperation :
                    defaultOperation;
            }
        }

        /// <summary>
        /// Holds a private ItemCache and CacheScope for the duration of one lock or unlock. Callers
        /// use it in this order: construct, RequestLocks, AtomicSetLocked, then Dispose.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
            Justification = "Rule is not correct in this context.")]
        private class TmpCache : IDisposable
        {
            private readonly ItemCache m_Cache;
            private readonly CacheScope m_CacheScope;
            private readonly InjectionLockHelper m_Owner;
            private bool m_NeedsReleaseOfLocks;

            public TmpCache(InjectionLockHelper owner, IEnumerable<IInjection> injections)
            {
                m_Owner = owner;

                // ItemCache.IsUnitTest is read before the cache and scope are built and written
                // back afterwards, so its value afterwards matches the value before.
                var oldIsTestValue = ItemCache.IsUnitTest;
                // URLs are read from the caller's injection objects before the new scope exists;
                // within the scope they are looked up again.
                Uri[] urls = injections.Select(i => i.Url).ToArray();

                TransactionContext = new TransactionContext();
                m_Cache = new ItemCache(TransactionContext);
                m_CacheScope = new CacheScope(m_Cache);
                ItemCache.IsUnitTest = oldIsTestValue;

                // ToArray runs the lazy lookup while the new scope is active. URLs that do not
                // resolve to an injection are dropped, so FreshInjections can be shorter than the
                // input.
                FreshInjections = GetInjectionsWithUrls(urls).ToArray();
            }

            private static IEnumerable<IInjection> GetInjectionsWithUrls(IEnumerable<Uri> urls)
            {
                foreach (var url in urls)
                {
                    ItemCache.TryGetItem(url, out IDataItem item);
                    var localInjection = item as IInjection;
                    if (localInjection != null)
                        yield return localInjection;
                }
            }

            private TransactionContext TransactionContext { get; set; }

            public IInjection[] FreshInjections { get; private set; }

            /// <summary>
            /// userToken must not be null, because its User is read at once; both callers check
            /// this first. The transaction has no timeout. The context's transaction and operation
            /// must be set before the flags change, because each write asks the context for the
            /// transaction and the audit operation.
            /// </summary>
            public void AtomicSetLocked(UserToken userToken, string comment, bool value)
            {
                using (var transaction = new CommittableTransaction(TimeSpan.MaxValue))
                {
                    TransactionHelper.SetTransactionUser(transaction, userToken.User);
                    if (!string.IsNullOrEmpty(comment))
                        TransactionHelper.SetTransactionComment(transaction, comment);

                    TransactionContext.Transaction = transaction;
                    TransactionContext.CurrentItemOperation = value ? ItemOperation.SingleInjectionLocked :
                        ItemOperation.SingleInjectionUnlocked;
                    // After this the locks belong to the transaction, and Dispose no longer
                    // releases them.
                    AssociateLocksWithTransaction(transaction);
                    try
                    {
                        SetSingleInjectionLocked(FreshInjections, value);
                        m_Owner.DuringCommit();
                        transaction.CommitNoRollback();
                    }
                    finally
                    {
                        TransactionContext.Transaction = null;
                        TransactionContext.AllowedItems.Clear();
                    }
                }
            }

            /// <summary>
            /// Each injection and every signal's chromatogram are allowed before the flag is set.
            /// ForceChanged makes the chromatograms part of the write as well.
            /// </summary>
            private void SetSingleInjectionLocked(IEnumerable<IInjection> injections, bool value)
            {
                foreach (var injection in injections)
                {
                    TransactionContext.AllowedItems.Add(injection);
                    foreach (var signal in injection.Signals)
                    {
                        var chromatogram = signal.Chromatogram;
                        TransactionContext.AllowedItems.Add(chromatogram);
                        chromatogram.ForceChanged();
                    }
                    injection.SingleInjectionLocked = value;
                }
            }

            private void AssociateLocksWithTransaction(CommittableTransaction transaction)
            {
                var set = new AtomicLock();
                set.RecursiveLocks.AddRange(FreshInjections);
                LockingComponent.AssociateLockableItemsWithTransaction(set, transaction);
                m_NeedsReleaseOfLocks = false;
            }

            /// <summary>
            /// A communication error or a timeout is treated as an unavailable service: the state
            /// checks are skipped, the operation goes on without server locks, and
            /// m_NeedsReleaseOfLocks stays false. Other vault errors still run the checks, and
            /// exceptions of other types propagate. With no fresh injections nothing is checked.
            /// </summary>
            public void RequestLocks(string staleDataMessage)
            {
                var serviceUnavailable = false;
                try
                {
                    LockingComponent.RequestLocks(new IDataItem[0], FreshInjections);
                    m_NeedsReleaseOfLocks = true;
                }
                catch (DataVaultServiceException exception)
                {
                    serviceUnavailable = exception.DataVaultError == DataVaultError.CommunicationError;
                }
                catch (TimeoutException)
                {
                    serviceUnavailable = true;
                }

                if (serviceUnavailable == false)
                {
                    var lockStatuses = FreshInjections.Select(i => i.LockStatus).ToArray();
                    if (lockStatuses.Any())
                    {
                        var first = lockStatuses.First();

                        // Every injection must be recursively locked by us or stale. The
                        // message names the other user and host only when the first injection is
                        // locked by another instance.
                        FailIf(lockStatuses.Any(s => s.CurrentState != LockableItemStates.LockedRecursive &&
                                                     s.CurrentState != LockableItemStates.StaleData),
                                    first.CurrentState == LockableItemStates.LockedByOtherInstance &&
                                    first.OtherInstance != null ?
                                    string.Format(CultureInfo.CurrentCulture,
                                        Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources
                                        .ERR_LOCK_MULTIUSER_LOCK_FAILED, first.OtherInstance.UserName,
                                        first.OtherInstance.HostName) :
                                    Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.
                                        Properties.Resources.ERR_LOCK_LOCK_FAILED);

                        // Stale data means the cached copy is out of date with the server, so
                        // the operation stops with the stale-data message the caller passed in.
                        FailIf(lockStatuses.Any(s => s.CurrentState == LockableItemStates.StaleData),
                                staleDataMessage);
                    }
                }
            }

            /// <summary>
            /// Locks are released only when RequestLocks succeeded and
            /// AssociateLocksWithTransaction did not take them over. Vault and timeout errors
            /// during release are ignored. The scope is disposed before the cache.
            /// </summary>
            public void Dispose()
            {
                if (m_NeedsReleaseOfLocks)
                {
                    try
                    {
                        LockingComponent.ReleaseLocks(FreshInjections);
                    }
                    catch (DataVaultServiceException)
                    {
                    }
                    catch (TimeoutException)
                    {
                    }
                }
                m_CacheScope.Dispose();
                m_Cache.Dispose();
            }
        }

        /// <summary>
        /// The sequence may be null here. Lock and unlock then fail with InvalidOperationException.
        /// </summary>
        public InjectionLockHelper(ISequence sequence)
        {
            Sequence = sequence;
        }

        public ISequence Sequence { get; private set; }

        /// <summary>
        /// An unlocked injection is locked and a locked one is unlocked; the return value is that
        /// of the chosen call.
        /// </summary>
        public bool ToggleSingleInjectionLocked(IInjection injection)
        {
            RequireNotNull(injection, "injection");
            return !injection.SingleInjectionLocked ? LockInjection(injection) : UnlockInjection(injection);
        }

        public bool LockInjection(IInjection injection)
        {
            RequireNotNull(injection, "injection");
            return LockInjections(new[] { injection });
        }

        public bool LockInjections(IEnumerable<IInjection> injections)
        {
            RequireNotNull(injections, "injections");
            return LockInjections(injections.ToArray());
        }

        /// <summary>
        /// Cheap checks come first, then the related-item version snapshot, then the per-injection
        /// checks. The snapshot is taken before the dialog and compared with the fresh injections
        /// after it, so a change to any dependent item in the meantime fails the lock with the
        /// stale-data message. The privilege is checked twice: for the logged-on user up front, and
        /// for the authorizing user after the dialog.
        /// </summary>
        private bool LockInjections(IInjection[] injections)
        {
            RequireNotNull(injections, "injections");

            RequireNotNullSequence();
            Require(EnableLockInjections, Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.
                ERR_LOCK_INJECTION_LOCK_POLICY_NOT_ENABLED);
            RequireCurrentVersionOfSequence();
            FailIf(!IsVersioningAvailable(Sequence), Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.
                Resources.ERR_LOCK_VERSIONING_NOT_ENABLED);
            RequireCompatibleSchemaVersion(Sequence.DataSource);

            // Null injections in the array are skipped by the accumulator, so this runs before the
            // null check below without failing.
            Dictionary<string, long> itemVersions = GetRelatedDataItemVersions(injections);

            Require(injections.All(i => i != null), Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.
                Resources.ERR_LOCK_INJECTION_MUST_NOT_BE_NULL);
            Require(injections.All(i => i.Parent == Sequence), Chromeleon.UserInterface.VisualComponents.
                DataPresentation.Frame.Properties.Resources.ERR_LOCK_INJECTION_MUST_BE_CHILD_OF_SEQUENCE);
            Require(!injections.Any(i => i.SingleInjectionLocked), Chromeleon.UserInterface.VisualComponents.
                DataPresentation.Frame.Properties.Resources.ERR_LOCK_INJECTIONS_ARE_ALREADY_LOCKED);
            // The status value is compared as a double against InjectionStatus.Finished; any other
            // status fails.
            FailIf(injections.Any(i => i.Status.Value != (double)InjectionStatus.Finished), Chromeleon.UserInterface.
                VisualComponents.DataPresentation.Frame.Properties.Resources.ERR_LOCK_INJECTIONS_NOT_FINISHED);
            FailIf(injections.Any(i => i.ProcessingMethod == null), Chromeleon.UserInterface.VisualComponents.
                DataPresentation.Frame.Properties.Resources.ERR_LOCK_PROCESSING_METHOD_MISSING);
            FailIf(SequenceHasPendingChanges(Sequence), Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.
                Properties.Resources.ERR_LOCK_SEQUENCE_IS_NOT_CLEAN);

            FailIfPrivilegeIsMissing(null, "LockInjections");

            // Any reference to an external spectral library stops the lock: an error dialog lists
            // the affected items and the method returns false without requesting locks.
            var spectralLibraryReferences = ExternalReferenceHelper.CheckForExternalSpectralLibraries(injections);
            if (spectralLibraryReferences.AffectedItemsFound)
            {
                using (var dlg = new LibraryReferenceDlg(Chromeleon.UserInterface.
                    VisualComponents.DataPresentation.Frame.Properties.Resources.LibraryReferenceLockErrorCaption,
                    Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.
                    LibraryReferenceLockErrorText, spectralLibraryReferences.AffectedItems,
                    LibraryReferenceDlgButtons.Ok, LibraryReferenceDlgIcon.Error))
                {
                    dlg.ShowDialog();
                    return false;
                }
            }
            else
            {
                var enforceAuthentication = EnforceAuthenticationForLockInjections;
                var success = false;

                // Any failure inside this block leaves through Dispose, which releases the server
                // locks and drops the temporary cache.
                using (var cache = new TmpCache(this, injections))
                {
                    cache.RequestLocks(Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.
                        ERR_LOCK_STALE_DATA);
                    var lockInfo = GetLockInfo("LockInjections", enforceAuthentication);

                    // A cancelled dialog returns false with nothing changed.
                    if (!lockInfo.Canceled)
                    {
                        FailIf(lockInfo.UserToken == null, Chromeleon.UserInterface.VisualComponents.DataPresentation.
                            Frame.Properties.Resources.ERR_LOCK_AUTHENTICATION_FAILED);
                        FailIfPrivilegeIsMissing(lockInfo, "LockInjections");
                        FailIfRelatedDataItemsAreStale(cache.FreshInjections, itemVersions,
                            Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.
                            ERR_LOCK_STALE_DATA);
                        cache.AtomicSetLocked(lockInfo.UserToken, lockInfo.Comment, true);
                        success = true;
                    }
                }

                // The reload runs only after the temporary cache has been disposed.
                if (success)
                    ReloadAll();

                return success;
            }
        }

        /// <summary>
        /// False for a null item or when no Chromeleon7DataVaultSettings are found; otherwise the
        /// VersioningEnabled flag of those settings.
        /// </summary>
        private static bool IsVersioningAvailable(IDataItem item)
        {
            var versioningAvailable = false;
            if (item != null)
            {
                var dataVaultSettings = ExtractTorrerix7DataVaultSettings(item);
                if (dataVaultSettings != null)
                {
                    versioningAvailable = dataVaultSettings.VersioningEnabled;
                }
            }

            return versioningAvailable;
        }

        /// <summary>
        /// For redirected items the settings come from the original data vault, not from the data
        /// source the item was redirected to.
        /// </summary>
        private static Chromeleon7DataVaultSettings ExtractTorrerix7DataVaultSettings(IDataItem item)
        {
            Chromeleon7DataVaultSettings dataVaultSettings = null;

            if (IsRedirectedItem(item, out IRedirectInfo redirectInfo))
            {
                dataVaultSettings = redirectInfo.OriginalDataVaultSettings;
            }
            else
            {
                var dataSource = item.DataSource;
                if (dataSource != null)
                    dataVaultSettings = dataSource.ConfiguredSettings as Chromeleon7DataVaultSettings;
            }

            return dataVaultSettings;
        }

        /// <summary>
        /// Counts as redirected only when redirect info exists and at least one of its two URLs is
        /// set.
        /// </summary>
        private static bool IsRedirectedItem(IDataItem item, out IRedirectInfo redirectInfo)
        {
            var result = false;

            redirectInfo = item.RedirectInfo;
            if (redirectInfo != null && (redirectInfo.OriginalUrl != null || redirectInfo.RedirectUrl != null))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// The message shows both the present schema version and the required one.
        /// </summary>
        private static void RequireCompatibleSchemaVersion(IDataSource dataSource)
        {
            var schemaVersion = dataSource.PresentSchemaVersion;
            if (schemaVersion < Data.Common.SchemaVersions.VersionWithSingleInjectionWorkflow)
            {
                var message = string.Format(CultureInfo.CurrentCulture,
                    Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.
                    ERR_LOCK_SCHEMA_TOO_OLD,
                    schemaVersion, Data.Common.SchemaVersions.VersionWithSingleInjectionWorkflow);
                throw new InjectionLockFailedException(message);
            }
        }

        private static Dictionary<string, long> GetRelatedDataItemVersions(IEnumerable<IInjection> injections)
        {
            var accumulator = new RelatedItemsAccumulator();
            accumulator.Collect(injections);

            return accumulator.DataItemVersions;
        }

        /// <summary>
        /// Keys are URL strings, so passing the same injection twice makes ToDictionary throw
        /// ArgumentException.
        /// </summary>
        private static Dictionary<string, long> GetDataItemVersions(IEnumerable<IDataItem> items)
        {
            return items.ToDictionary(item => item.Url.ToString(), GetTransactionNumber);
        }

        /// <summary>
        /// Only concrete DataItem instances carry LastTransactionNumber; any other IDataItem throws
        /// ArgumentException.
        /// </summary>
        private static long GetTransactionNumber(IDataItem item)
        {
            var dataItemImp = item as DataItem;
            if (dataItemImp == null)
                // should never be thrown.
                throw new ArgumentException();

            return dataItemImp.LastTransactionNumber;
        }

        /// <summary>
        /// Key and value must both match. {a:5, b:7} against {a:5, b:8} is false because of the
        /// value, and against {a:5, b:7, c:1} it is false because of the count.
        /// </summary>
        private static bool AreSameSet(Dictionary<string, long> items, Dictionary<string, long> freshItems)
        {
            return items.Count == freshItems.Count &&
                items.All(item => freshItems.Contains(item));
        }

        private static bool SequenceHasPendingChanges(ISequence sequence)
        {
            return HasPendingChanges(sequence);
        }

        /// <summary>
        /// An item counts as pending when it has an open transaction; otherwise its children are
        /// searched recursively. Layout items, together with everything below them, are not
        /// examined.
        /// </summary>
        private static bool HasPendingChanges(IDataItem item)
        {
            var hasPendingChanges = false;

            if (item != null && !(item is IDataPresentationLayout))
            {
                hasPendingChanges = item.Transaction != null;

                var parent = item as IParentItem;
                if (!hasPendingChanges && parent != null)
                    hasPendingChanges = parent.Children.Any(HasPendingChanges);
            }

            return hasPendingChanges;
        }

        public bool UnlockInjection(IInjection injection)
        {
            RequireNotNull(injection, "injection");
            return UnlockInjections(new[] { injection });
        }

        public bool UnlockInjections(IEnumerable<IInjection> injections)
        {
            RequireNotNull(injections, "injections");
            return UnlockInjections(injections.ToArray());
        }

        /// <summary>
        /// Unlike locking, the policy is checked before the sequence null check. Only the
        /// injections' own versions are snapshot and compared, not the related items, and finished
        /// status and processing method are not required.
        /// </summary>
        public bool UnlockInjections(IInjection[] injections)
        {
            Require(EnableLockInjections, Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.
                Resources.ERR_UNLOCK_INJECTION_LOCK_POLICY_NOT_ENABLED);
            RequireNotNullSequence();
            RequireCurrentVersionOfSequence();

            RequireNotNull(injections, "injections");
            Require(injections.All(i => i != null), Chromeleon.UserInterface.VisualComponents.DataPresentation.
                Frame.Properties.Resources.ERR_LOCK_INJECTION_MUST_NOT_BE_NULL);
            Require(injections.All(i => i.Parent == Sequence), Chromeleon.UserInterface.VisualComponents.
                DataPresentation.Frame.Properties.Resources.ERR_LOCK_INJECTION_MUST_BE_CHILD_OF_SEQUENCE);
            Require(injections.All(i => i.SingleInjectionLocked),
                Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.
                ERR_UNLOCK_INJECTIONS_ARE_NOT_LOCKED);
            FailIf(SequenceHasPendingChanges(Sequence),
                Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.
                ERR_UNLOCK_SEQUENCE_IS_NOT_CLEAN);

            FailIfPrivilegeIsMissing(null, "UnlockInjections");

            // Taken before the dialog and compared with the fresh injections after it.
            var itemVersions = GetDataItemVersions(injections);
            var enforceAuthentication = EnforceAuthenticationForUnlockInjections;
            var success = false;

            using (var cache = new TmpCache(this, injections))
            {
                cache.RequestLocks(Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ERR_UNLOCK_STALE_DATA);
                var lockInfo = GetLockInfo("UnlockInjections", enforceAuthentication);

                if (!lockInfo.Canceled)
                {
                    FailIf(lockInfo.UserToken == null, Chromeleon.UserInterface.VisualComponents.DataPresentation.
                        Frame.Properties.Resources.ERR_UNLOCK_AUTHENTICATION_FAILED);
                    FailIfPrivilegeIsMissing(lockInfo, "UnlockInjections");
                    FailIfDataItemsAreStale(cache.FreshInjections, itemVersions,
                        Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.
                        ERR_UNLOCK_STALE_DATA);
                    cache.AtomicSetLocked(lockInfo.UserToken, lockInfo.Comment, false);
                    success = true;
                }
            }

            if (success)
                ReloadAll();

            return success;
        }

        /// <summary>
        /// Throws MissingPrivilegeException with the privilege name.
        /// </summary>
        private void FailIfPrivilegeIsMissing(LockInfo info, string privilege)
        {
            if (!HasPrivilege(info, privilege))
                throw new MissingPrivilegeException(privilege);
        }

        private void ReloadAll()
        {
            // The lock changed the injections (and their chromatograms), which the sequence holds.
            Sequence.Reload(ItemReloadOptions.Recursive);
        }

        private static void RequireNotNull(object value, string parameterName)
        {
            if (value == null)
                throw new ArgumentNullException(parameterName);
        }

        /// <summary>
        /// Throws ArgumentException when the condition is false; FailIf throws
        /// InjectionLockFailedException when its condition is true.
        /// </summary>
        private static void Require(bool condition, string message)
        {
            if (!condition)
                throw new ArgumentException(message);
        }

        private static void FailIf(bool condition, string message)
        {
            if (condition)
                throw new InjectionLockFailedException(message);
        }

        private static void FailIfDataItemsAreStale(IEnumerable<IInjection> injections,
            Dictionary<string, long> itemVersions, string message)
        {
            var freshVersions = GetDataItemVersions(injections);
            FailIf(!AreSameSet(itemVersions, freshVersions), message);
        }

        /// <summary>
        /// Recomputes the related set from the fresh injections, so an added or removed dependency
        /// also fails the check, through a count or key mismatch, and not only a changed
        /// transaction number.
        /// </summary>
        private static void FailIfRelatedDataItemsAreStale(IEnumerable<IInjection> injections,
            Dictionary<string, long> itemVersions, string message)
        {
            var freshVersions = GetRelatedDataItemVersions(injections);
            FailIf(!AreSameSet(itemVersions, freshVersions), message);
        }

        private void RequireNotNullSequence()
        {
            if (Sequence == null)
                throw new InvalidOperationException(Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ERR_LOCK_SEQUENCE_REQUIRED);
        }

        /// <summary>
        /// Reads Sequence directly, so it must run after RequireNotNullSequence.
        /// </summary>
        private void RequireCurrentVersionOfSequence()
        {
            if (!Sequence.IsCurrentVersion)
                throw new InvalidOperationException(Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ERR_LOCK_SEQUENCE_IS_NOT_CURRENT);
        }

        /// <summary>
        /// Runs the same traversal as the lock snapshot and returns the whole item set, which
        /// includes the non-null given injections themselves.
        /// </summary>
        public static IEnumerable<IDataItem> GetRelatedDataItems(IEnumerable<IInjection> injections)
        {
            var accumulator = new RelatedItemsAccumulator();
            accumulator.Collect(injections);

            return accumulator.Items;
        }

        public static IEnumerable<IDataItem> GetRelatedDataItems(IInjection injection)
        {
            return GetRelatedDataItems(new[] { injection });
        }
    }
}
