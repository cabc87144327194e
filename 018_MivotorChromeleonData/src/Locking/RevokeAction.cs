/*
 * Wraps a lock revoke for a set of items into one RevokeLocksCommand, sends it through the data
 * vault service client and reports the outcome to optional success and error callbacks. DoExecute
 * must run before DoHandleResult: DoExecute only stores the result or any exception, and
 * DoHandleResult reads those stored values to pick a callback.
 */
namespace Mivotor.Chromeleon.Data.Locking
{
    using global::Mivotor.Chromeleon.Data.Common.Commands;
    using global::Mivotor.Chromeleon.Data.Common.Exceptions;
    using global::Mivotor.Common.Utilities;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    

    internal class RevokeAction : BulkableLockingAction
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(RevokeAction));
        private readonly Action m_SuccessCallBack;
        private readonly Action<Exception> m_ErrorCallBack;

        /// <summary>
        /// Every id becomes a Normal revoke with an empty name; an empty id list still yields a
        /// command, just with no items.
        /// </summary>
        public RevokeAction(IEnumerable<Guid> itemIds, LockingIdentity identity, Action successCallBack, Action<Exception> errorCallBack)
        {
            // The check keeps Count and ToDelimitedString from enumerating the ids when debug
            // logging is off.
            if (s_Log.IsDebugEnabled)
            {
                s_Log.DebugFormat("Sending Revoke for {0} item ids: {1}", itemIds.Count(), itemIds.ToDelimitedString(";\n"));
            }

            this.m_SuccessCallBack = successCallBack;
            this.m_ErrorCallBack = errorCallBack;
            List<RevokeLocksCommandItem> items = itemIds
                        .Select(itemId => new RevokeLocksCommandItem(itemId, string.Empty, RevokeType.Normal)).ToList();
            RevokeLocksCommand = new RevokeLocksCommand(items, identity);
        }

        public RevokeAction(IEnumerable<IDataItem> revokeNormal, IEnumerable<IDataItem> revokeRecursive, LockingIdentity identity,					Action successCallBack, Action<Exception> errorCallBack)
        {
            if (s_Log.IsDebugEnabled)
            {
                s_Log.DebugFormat("Sending recursive revoke for {0} items: {1} \n normal revoke for {2} items: {3}", revokeRecursive.Count(),
                                    revokeRecursive.ToDelimitedString(";\n"), revokeNormal.Count(), revokeNormal.ToDelimitedString(";\n"));
            }

            List<RevokeLocksCommandItem> mixedList = new List<RevokeLocksCommandItem>();
            this.m_SuccessCallBack = successCallBack;
            this.m_ErrorCallBack = errorCallBack;
            // Normal revokes are listed before recursive ones in the single command, and each
            // entry carries the item's id and name.
            foreach (IDataItem item in revokeNormal)
            {
                RevokeLocksCommandItem lic = new RevokeLocksCommandItem(item.Id, item.Name, RevokeType.Normal);
                mixedList.Add(lic);
            }
            foreach (IDataItem item in revokeRecursive)
            {
                RevokeLocksCommandItem lic = new RevokeLocksCommandItem(item.Id, item.Name, RevokeType.Recursive);
                mixedList.Add(lic);
            }
            RevokeLocksCommand = new RevokeLocksCommand(mixedList, identity);
        }

        /// <summary>
        /// Checks run in precedence order: a caught exception wins over a Failed result, which wins
        /// over simulation. A null result with no exception, as when no service client was
        /// available, falls through to the success branch.
        /// </summary>
        protected override void DoHandleResult()
        {
            if (CommunicationError != null)
            {
                s_Log.Error("encountered exception", CommunicationError);
                if (m_ErrorCallBack != null)
                {
                    m_ErrorCallBack(CommunicationError);
                }
            }
            else if (RevokeLocksResult != null && RevokeLocksResult.Result == RevokeResultType.Failed)
            {
                s_Log.Error("Result of request was: " + RevokeLocksResult.ErrorCode);
                if (m_ErrorCallBack != null)
                {
                    // The service's error code is wrapped in an exception, so the error callback
                    // gets an exception just as it does for communication errors.
                    m_ErrorCallBack(new DataVaultServiceException(RevokeLocksResult.ErrorCode));
                }
            }
            else if (IsSimulating)
            {
                s_Log.DebugFormat("Simulating empty revoke result");
                if (m_SuccessCallBack != null)
                {
                    m_SuccessCallBack();
                }
            }
            else
            {
                s_Log.DebugFormat("request returned.");
                if (m_SuccessCallBack != null)
                {
                    this.m_SuccessCallBack();
                }
            }
        }

        /// <summary>
        /// Any exception from the service call is caught and kept in CommunicationError rather than
        /// thrown, so DoHandleResult can route it to the error callback. In simulation, or with no
        /// client, no call is made and the result stays null.
        /// </summary>
        protected override void DoExecute()
        {
            try
            {
                if (!IsSimulating)
                {
                    var client = DataVaultClient.DataSourceServiceClient;
                    if (client != null)
                    {
                        RevokeLocksResult = client.RevokeLocks(RevokeLocksCommand);
                    }
                }
            }
            catch (Exception ex)
            {
                CommunicationError = ex;
            }
        }

        private RevokeLocksCommand RevokeLocksCommand { get; set; }
        private RevokeLocksResult RevokeLocksResult { get; set; }
        internal override CommandBase Command { get { return RevokeLocksCommand; } }
        internal override ResultBase Result
        {
            get
            {
                return RevokeLocksResult;
            }
            set
            {
                // The as cast leaves the result null for any other result type, which
                // DoHandleResult then treats as success.
                RevokeLocksResult = value as RevokeLocksResult;
            }
        }
    }
}
