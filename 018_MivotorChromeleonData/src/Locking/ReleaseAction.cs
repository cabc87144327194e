/*
 * Releases locks on a set of data items and updates their local status. The action is created
 * empty, and PrepareRequest must run before it is queued: it registers the action as a pending
 * release on each item and builds the release command tree. DoExecute sends the command and
 * captures exceptions. DoHandleResult removes the pending registration from every item, sets each
 * item's state to none after an error as well as after success, and calls the matching callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using log4net;
using Mivotor.Chromeleon.Data.Common;

using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Locking
{
    /// <summary>
    /// Request that represents a release action for the indicated items
    /// </summary>
    internal class ReleaseAction : BulkableLockingAction, IPendingAction
    {
        #region Private instance members
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(ReleaseAction)));
        #endregion
        private Action m_SucessCallBack;
        private Action<Exception> m_ErrorCallBack;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of a <see cref="ReleaseAction"/>
        /// </summary>
        public ReleaseAction()
        {
        }
        #endregion
        #region Public Members
        internal KeyedDataItemCollection RequestedDataItems { get; private set; }
        internal ReleaseLocksCommand ReleaseCommand { get; private set; }
        /// <summary>
        /// Tree nodes reported as newly created by CreateCommandTree.
        /// </summary>
        internal List<ReleaseCommandItem> NewlyCreatedItems { get; private set; }
        private ReleaseLocksResult ReleaseResult { get; set; }
        #endregion

        #region OverrideS

        /// <summary>
        /// Gets a value indicating whether we're operating in locking simulation mode.
        /// </summary>
        /// <value><c>true</c> if [simulation mode]; otherwise, <c>false</c>.</value>
        internal override bool IsSimulating
        {
            get
            {
                // A command without a tree counts as simulating, so nothing is sent and items are
                // released locally only.
                return (base.IsSimulating || ((ReleaseCommand != null) && (ReleaseCommand.CommandTree == null)));
            }
        }

        protected override void DoExecute()
        {
            try
            {
                // If the service client is null, nothing is sent and no error is recorded, so
                // DoHandleResult takes its final branch with a null result.
                if (!IsSimulating)
                {
                    var client = DataVaultClient.DataSourceServiceClient;
                    if (client != null)
                    {
                        ReleaseResult = client.ReleaseLocks(ReleaseCommand);
                    }
                }
            }
            catch (Exception e)
            {
                CommunicationError = e;
            }
        }

        protected override void DoHandleResult()
        {
            // Pending registrations are removed before any branch, so they are cleared whatever
            // the outcome.
            foreach (var dataItem in RequestedDataItems)
            {
                DataItem item = dataItem;
                item.ItemStatus.RemovePendingAction(this);
            }
            if (CommunicationError != null)
            {
                s_Log.Error("encountered exception", CommunicationError);
                // Even on failure each item's state is set to none and its heart beat enlistment
                // removed before the error callback runs.
                UpdateLockStateAfterErrror();
                if (m_ErrorCallBack != null)
                {
                    m_ErrorCallBack(CommunicationError);
                    return;
                }
            }
            else if (ReleaseResult != null && ReleaseResult.Result == ReleaseLocksResultType.Failed)
            {
                s_Log.Error("Result of request was: " + ReleaseResult.ErrorCode);
                UpdateLockStateAfterErrror();
                if (m_ErrorCallBack != null)
                {
                    m_ErrorCallBack(new DataVaultServiceException(ReleaseResult.ErrorCode));
                    return;
                }
            }
            else if (IsSimulating)
            {
                // Simulation applies the same local updates as a real release, then reports
                // success.
                SimulateReleaseResult();
                if (m_SucessCallBack != null)
                {
                    m_SucessCallBack();
                    return;
                }
            }
            else
            {
                UpdateLockStatus();
                if (m_SucessCallBack != null)
                {
                    m_SucessCallBack();
                }
            }
        }
        internal override CommandBase Command
        {
            get
            {
                return ReleaseCommand;
            }
        }
        internal override ResultBase Result
        {
            get { return ReleaseResult; }
            set { ReleaseResult = value as ReleaseLocksResult; }
        }
        #endregion

        private void UpdateLockStateAfterErrror()
        {
            foreach (var item in RequestedDataItems)
            {
                UpdateLockStatus(item);
            }
        }

        private void SimulateReleaseResult()
        {
            foreach (var dataItem in RequestedDataItems)
            {
                UpdateLockStatus(dataItem);
            }
            if (s_Log.IsDebugEnabled)
            {
                s_Log.DebugFormat("{0} Simulating release for {1} items: {2}",
                                                                  LockingComponent.LockingIdentity,
                    RequestedDataItems.Count(),
                                                                  RequestedDataItems.ToDelimitedString(";\n"));
            }
        }
        private void UpdateLockStatus()
        {
            foreach (var dataItem in RequestedDataItems)
            {
                UpdateLockStatus(dataItem);
            }
            if (s_Log.IsDebugEnabled)
            {
                s_Log.DebugFormat("{0} Release returned for {1} items: {2}",
                                                                  LockingComponent.LockingIdentity,
                    RequestedDataItems.Count(),
                                                                  RequestedDataItems.ToDelimitedString(";\n"));
            }
        }

        private void UpdateLockStatus(DataItem item)
        {
            // Every release path ends here: the state becomes none and RemoveHeartBeatEnlistment
            // is called for the item.
            item.ItemStatus.SetStateToNone();
            RemoveHeartBeatEnlistment(item);
        }

        #region Implementation of IPendingAction
        /// <summary>
        /// Gets the time the action was sent
        /// </summary>
        public DateTime Sent
        {
            // The base class's Executed time.
            get { return Executed; }
        }

        /// <summary>
        /// Gets the items sent with this action.
        /// </summary>
        public IEnumerable<IDataItem> SentItems { get { return RequestedDataItems.Cast<IDataItem>(); } }

        #endregion
        /// <summary>
        /// DoHandleResult and Command rely on RequestedDataItems and ReleaseCommand, which stay
        /// null until this runs.
        /// </summary>
        public void PrepareRequest(IEnumerable<DataItem> toBeReleased, LockingIdentity identity, Action successCallBack, Action<Exception> errorCallBack)
        {
            if (s_Log.IsDebugEnabled)
            {
                s_Log.DebugFormat("Releasing {0} items:{1}", toBeReleased.Count(), toBeReleased.ToDelimitedString());
            }
            RequestedDataItems = new KeyedDataItemCollection(toBeReleased);
            m_SucessCallBack = successCallBack;
            m_ErrorCallBack = errorCallBack;
            foreach (var item in toBeReleased)
            {
                // Registered before the command is built; DoHandleResult removes these
                // registrations again.
                item.ItemStatus.AddPendingReleaseAction(this);
            }
            ReleaseCommandItem root;
            Dictionary<Guid, ReleaseCommandItem> dictionary;
            // CreateReleaseCommandItem gives every node AccessModeOnly; the loop below raises the
            // requested items to Explicit.
            LockingComponent.CreateCommandTree(toBeReleased, out root, out List<ReleaseCommandItem> newlyCreated, out dictionary, CreateReleaseCommandItem);
            foreach (var item in toBeReleased)
            {
                var hasCommand = dictionary.TryGetValue(item.Id, out ReleaseCommandItem commandItem);
                if (hasCommand)
                {
                    commandItem.ReleaseType = ReleaseType.Explicit;
                }
            }
            ReleaseCommand = new ReleaseLocksCommand(identity, root);
            NewlyCreatedItems = newlyCreated;
        }

        private static ReleaseCommandItem CreateReleaseCommandItem(DataItem dataItem)
        {
            // Default release type for a node, kept by any node that is not a requested item.
            return new ReleaseCommandItem(dataItem.Id, dataItem.Name, ReleaseType.AccessModeOnly);
        }
    }
}
