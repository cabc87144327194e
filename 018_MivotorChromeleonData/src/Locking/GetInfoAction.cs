/*
 * Asks the data vault for lock information on a set of data items and reports it through
 * callbacks. The constructor builds a command tree from the items, marking each requested item for
 * a lock query. DoExecute sends the command through the bound client's service client and stores
 * any exception instead of throwing. DoHandleResult then takes the error, failure, simulation or
 * success path, and on success walks the result tree and maps each node whose id matches requested
 * items to those items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Locking
{
    /// <summary>
    /// Request that retrieves the lock information for the indicated items
    /// </summary>
    internal class GetInfoAction : BulkableLockingAction
    {
        private static readonly ILog s_Log = LogManager.GetLogger(Mivotor.Chromeleon.Data.Common.LogNames.ShortName(typeof(GetInfoAction)));
        /// <summary>
        /// Receives a map from each requested item to its result node.
        /// </summary>
        private readonly Action<IDictionary<IDataItem, GetInfoResultItem>> m_SuccessCallBack;
        private readonly Action<Exception> m_ErrorCallBack;
        /// <summary>
        /// Keyed by item id; several item instances may share one id, and each of them is mapped to
        /// the same result node.
        /// </summary>
        private readonly KeyedDataItemCollection m_RequestedItems;
        public GetInfoAction(IEnumerable<DataItem> requestedItems, LockingIdentity lockingIdentity, Action<IDictionary<IDataItem, GetInfoResultItem>> successCallBack, Action<Exception> errorCallBack)
        {
            m_SuccessCallBack = successCallBack;
            m_ErrorCallBack = errorCallBack;
            m_RequestedItems = new KeyedDataItemCollection(requestedItems);
            s_Log.DebugFormat("Sending GetInfo for {0} items: {1}", requestedItems.Count(), requestedItems.ToDelimitedString(";" + Environment.NewLine));
            GetInfoCommandItem root;
            List<GetInfoCommandItem> newlyAdded;
            Dictionary<Guid, GetInfoCommandItem> dictionary;

            // CreateGetInfoCommandItem gives every node the Info type; the out dictionary indexes
            // the nodes by id.
            LockingComponent.CreateCommandTree(requestedItems, out root, out newlyAdded, out dictionary, CreateGetInfoCommandItem);
            GetInfoCommandItem commandItem;
            foreach (var item in requestedItems)
            {
                // Only requested ids found in the tree are raised to Lock; any other node keeps
                // Info.
                if (dictionary.TryGetValue(item.Id, out commandItem))
                {
                    commandItem.CommandType = GetInfoCommandType.Lock;
                }
            }
            GetInfoCommand = new GetInfoCommand(lockingIdentity, root);
        }

        private GetInfoCommand GetInfoCommand { get; set; }
        internal GetInfoResult GetInfoResult { get; set; }

        internal override CommandBase Command
        {
            get
            {
                return GetInfoCommand;
            }
        }
        internal override ResultBase Result
        {
            get { return GetInfoResult; }
            set { GetInfoResult = value as GetInfoResult; }
        }

        /// <summary>
        /// Gets a value indicating whether we're operating in locking simulation mode.
        /// </summary>
        /// <value><c>true</c> if [simulation mode]; otherwise, <c>false</c>.</value>
        internal override bool IsSimulating
        {
            get
            {
                // A command without a tree counts as simulating, so nothing is sent and the
                // success callback receives an empty map.
                return (base.IsSimulating || ((GetInfoCommand != null) && (GetInfoCommand.CommandTree == null)));
            }
        }
        protected override void DoExecute()
        {
            try
            {
                // Exceptions and a missing service client are stored in CommunicationError rather
                // than thrown, so they reach the error callback when the result is handled.
                if (!IsSimulating)
                {
                    var client = DataVaultClient.DataSourceServiceClient;
                    if (client != null)
                    {
                        GetInfoResult = client.GetInfo(GetInfoCommand);
                    }
                    else
                    {
                        CommunicationError = new InvalidOperationException("Data source service client is not available.");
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
            // Branch order matters: a communication error wins over a Failed result, which wins
            // over simulation. When the matching callback is null, an error is only logged.
            if (CommunicationError != null)
            {
                s_Log.Error("encountered exception", CommunicationError);
                if (m_ErrorCallBack != null)
                {
                    m_ErrorCallBack(CommunicationError);
                    return;
                }
            }
            else if (GetInfoResult != null && GetInfoResult.Result == GetInfoResultType.Failed)
            {
                s_Log.Error("Result of GetInfo request was: " + GetInfoResult.ErrorCode);
                if (m_ErrorCallBack != null)
                {
                    m_ErrorCallBack(new DataVaultServiceException(GetInfoResult.ErrorCode));
                    return;
                }
            }
            else if (IsSimulating)
            {
                s_Log.DebugFormat("Simulating empty GetInfo result");
                if (m_SuccessCallBack != null)
                {
                    m_SuccessCallBack(new Dictionary<IDataItem, GetInfoResultItem>());
                    return;
                }
            }
            else
            {
                if (m_SuccessCallBack != null)
                {
                    var extractGetInfoResult = ExtractGetInfoResult();
                    s_Log.DebugFormat("GetInfo returned {0} items:{1}", extractGetInfoResult.Count, extractGetInfoResult.Values.ToDelimitedString());
                    m_SuccessCallBack(extractGetInfoResult);
                }
            }
        }

        private static GetInfoCommandItem CreateGetInfoCommandItem(DataItem dataItem)
        {
            // The item type id is looked up by the item's runtime type.
            var itemDescription = ItemTypeCollection.KnownTypes[dataItem.GetType()];
            return new GetInfoCommandItem(dataItem.Id, dataItem.Name, itemDescription.ItemTypeId, GetInfoCommandType.Info);
        }

        private Dictionary<IDataItem, GetInfoResultItem> ExtractGetInfoResult()
        {
            var extractedResultTrees = new Dictionary<IDataItem, GetInfoResultItem>();
            // A missing result or tree yields an empty map, not an error.
            if (GetInfoResult == null || GetInfoResult.Tree == null)
            {
                return extractedResultTrees;
            }
            TraverseResultTree(GetInfoResult.Tree, extractedResultTrees);
            return extractedResultTrees;
        }

        /// <summary>
        /// Walks the result tree depth first. Each requested item is expected to appear once, since
        /// Dictionary.Add throws on a repeated key.
        /// </summary>
        private void TraverseResultTree(GetInfoResultItem resultItem, IDictionary<IDataItem, GetInfoResultItem> extractedResultTrees)
        {
            if (resultItem == null)
            {
                return;
            }
            List<DataItem> itemsWithSameId;
            var hasRequestedItems = m_RequestedItems.TryGetValues(resultItem.Id, out itemsWithSameId);
            if (hasRequestedItems)
            {
                foreach (var dataItem in itemsWithSameId)
                {
                    extractedResultTrees.Add(dataItem, resultItem);
                }
            }
            foreach (var childItem in resultItem.Children)
            {
                TraverseResultTree(childItem, extractedResultTrees);
            }
        }
    }
}
