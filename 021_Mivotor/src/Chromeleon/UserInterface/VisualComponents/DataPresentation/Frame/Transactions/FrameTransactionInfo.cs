/*
 * Groups a frame transaction context's modified data items by the committable transaction they
 * belong to. For each group it works out a shared item type and a master item that stands for the
 * whole group. GetTransactionInfo walks every modified item and its readable descendants to
 * collect distinct transactions, then builds one info per transaction. The constructor loads that
 * transaction's pending items, picks the master item and checks that each item is bound to that
 * same transaction. A separate static helper makes a name not yet used in a collection by
 * appending a counter in parentheses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
    /// <summary>
    /// This class manages the state of a transaction within a <see cref="FrameTransactionContext"/>.
    /// A <see cref="FrameTransactionContext"/> might contain multiple independent transactions.
    /// </summary>
    public class FrameTransactionInfo
    {
        FrameTransactionContext        m_TransactionContext;
        IDataItem                      m_MasterDataItem;
        List<IDataItem>                m_DataItems;
        CommittableTransaction         m_Transaction;
        /// <summary>
        /// Cache flag for m_CommonItemType. m_DataItems is filled once in the constructor and never
        /// changed afterwards, so the cached type stays valid for the object's lifetime.
        /// </summary>
        bool                           m_CommonItemTypeValid;
        ItemTypeId                     m_CommonItemType;

        FrameTransactionInfo(FrameTransactionContext transactionContext, CommittableTransaction transaction)
        {
            if (transactionContext == null)
                throw new ArgumentNullException("transactionContext");
            if (transaction == null)
                throw new ArgumentNullException("transaction");

            m_TransactionContext = transactionContext;
            m_Transaction        = transaction;
            // The items come from the transaction itself, not from the context; the loop below
            // verifies that each one points back to this same transaction.
            m_DataItems          = new List<IDataItem>(TransactionHelper.PendingItems(transaction));
            // This runs before the empty check, so with zero items DetectMasterItem returns null
            // before the constructor throws. It also fills the CommonItemType cache.
            m_MasterDataItem     = DetectMasterItem();

            if (m_DataItems.Count == 0)
                throw new ArgumentException("Transaction must contain at least one data item.");
            foreach (IDataItem dataItem in m_DataItems)
            {
                if (dataItem.Transaction == null)
                {
                    throw new ArgumentException("Data item " + dataItem.Url + " is not in a transaction.");
                }
                if (dataItem.Transaction != m_Transaction)
                {
                    throw new ArgumentException("Data item " + dataItem.Url + " is already part of a different transaction.");
                }
            }
        }

        public FrameTransactionContext   TransactionContext => m_TransactionContext;
        public CommittableTransaction    Transaction => m_Transaction;
        public IEnumerable<IDataItem>    DataItems => m_DataItems;
        public int                       DataItemCount => m_DataItems.Count;

        public ItemTypeId CommonItemType
        {
            get
            {
                if (!m_CommonItemTypeValid)
                {
                    m_CommonItemType = DetectItemType();
                    m_CommonItemTypeValid = true;
                }
                return m_CommonItemType;
            }
        }

        public IDataItem this[int index] => m_DataItems[index];

        public IDataItem MasterDataItem => m_MasterDataItem;

        /// <summary>
        /// Returns the one type shared by all items, or Unknown when two differ. Leading Unknown
        /// items are passed over, so [Unknown, Injection, Injection] gives Injection. An Unknown
        /// after a known type counts as a mismatch, so [Injection, Unknown] gives Unknown.
        /// </summary>
        ItemTypeId DetectItemType()
        {
            ItemTypeId itemType = ItemTypeId.Unknown;
            foreach (var item in DataItems)
            {
                ItemTypeId itemTypeX = item.GetItemTypeId();
                if (itemType == ItemTypeId.Unknown)
                {
                    itemType = itemTypeX;
                    continue;
                }
                if (itemType != itemTypeX)
                    return ItemTypeId.Unknown;
            }
            return itemType;
        }

        List<IDataItem> ExtractItems(ItemTypeId type)
        {
            // Items are collected in list order without duplicates; three injections in the same
            // sequence add that sequence only once.
            List<IDataItem> itemList = new List<IDataItem>();
            // When extracting Sequences, samples contribute their parent sequence.
            foreach (var item in m_DataItems)
            {
                if (item.GetItemTypeId() == ItemTypeId.Injection && type == ItemTypeId.Sequence && item.Parent is ISequence)
                {
                    if(itemList.Contains((IDataItem)item.Parent) == false) 
                        itemList.Add((IDataItem)item.Parent);
                }
                else if (item.GetItemTypeId() == type)
                {
                    if (itemList.Contains(item) == false) 
                        itemList.Add(item);
                }
            }
            return itemList;
        }
        
        /// <summary>
        /// Tries rules in a fixed order and returns at the first that yields exactly one candidate.
        /// Null means no single master item exists.
        /// </summary>
        IDataItem DetectMasterItem()
        {
            ItemTypeId commonItemType = CommonItemType;
            // A lone Chromatogram or Injection falls through, so that its sequence or parent
            // becomes the master instead of the item itself.
            if (m_DataItems.Count == 1 && commonItemType != ItemTypeId.Chromatogram && commonItemType != ItemTypeId.Injection)  // Independent Data Item -> use it
                return m_DataItems[0];

            List<IDataItem> items = ExtractItems(ItemTypeId.Sequence);
            if (items.Count > 1)              // Only multiple Sequence => no Master Item
                return null;
            if (items.Count == 1)             // One Sequence
                return items[0];

            // No Sequence in transaction
            if (commonItemType == ItemTypeId.Chromatogram)
                return m_DataItems[0].Parent;

            // Each remaining type is tried in turn; two or more items of a type move on to the
            // next type rather than returning null.
            items = ExtractItems(ItemTypeId.SystemSuitabilityTest);     // SystemSuitabilityConfiguration
            if (items.Count == 1)
                return items[0];

            items = ExtractItems(ItemTypeId.ElectronicReport);     // Signatures
            if (items.Count == 1)
                return items[0];

            items = ExtractItems(ItemTypeId.ReportDefinition);   // ReportMethod
            if (items.Count == 1)
                return items[0];

            items = ExtractItems(ItemTypeId.InstrumentMethod);   // InstrumentMethod
            if (items.Count == 1)
                return items[0];

            items = ExtractItems(ItemTypeId.Sequence);   // SampleSet
            if (items.Count == 1)
                return items[0];

            items = ExtractItems(ItemTypeId.Signal);   // Channel
            if (items.Count == 1)
                return items[0];

            return null;
        }

        /// <summary>
        /// Return true if this context contains item, otherwise return false.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(IDataItem item)
        {
            if (m_DataItems.Contains(item))
                return true;
            return false;
        }
        
        /// <summary>
        /// Depth-first walk that adds every descendant with a transaction, each parent before its
        /// own children. The starting item itself is never added, and items that are not
        /// IParentItem end the walk.
        /// </summary>
        static void AddAllChildrenWithTransactions(IDataItem item, List<IDataItem> list)
        {
            if (!(item is IParentItem parent))
                return;

            foreach (IDataItem child in parent.Children)
            {
                if (child.Transaction != null)
                    list.Add(child);
                AddAllChildrenWithTransactions(child, list);
            }
        }

        /// <summary>
        /// Records each distinct CommittableTransaction found on the item or its readable
        /// descendants. The int value is always 1, so the dictionary works as a set of
        /// transactions.
        /// </summary>
        static void AddToDict(Dictionary<CommittableTransaction, int> dict, IDataItem item)
        {
            // Condition:
            // 1 - item is Peak in Result m_DataItems[0] is a Result Transaction.Save() fails
            //  the isolated Transaction problem => Peak's Transaction == null
            // 2 - async data transfer transaction problem => Transaction is not a CommittableTransaction
            CommittableTransaction itemTransaction = item.Transaction as CommittableTransaction;
            // Items without a transaction, or with one that is not a CommittableTransaction, add
            // nothing, but their children are still visited.
            if (itemTransaction != null && !dict.ContainsKey(itemTransaction))
                dict.Add(itemTransaction, 1);
            if (item is IParentItem parent)
            {
                // Condition: In Result there is Result - Results - Peak path. In Result Peaks collection Peak component 
                //  has invalid parent path - Results path resulting in exceptions when accesing invalid Results.
                // Check whether item is readable before checking if has items in Items collection to avoid above mentioned exception
                if(AccessCheck.HasAccess(parent))
                    foreach (var child in parent.Children)
                        AddToDict(dict, child);
            }
        }

        /// <summary>
        /// Builds one FrameTransactionInfo per distinct transaction reachable from the context's
        /// modified items. The constructor throws if a transaction has no pending items or any of
        /// them is tied to another transaction, and that exception propagates out of this method.
        /// </summary>
        public static IEnumerable<FrameTransactionInfo> GetTransactionInfo(FrameTransactionContext transactionContext)
        {
            Dictionary<CommittableTransaction, int> experimentDict = new Dictionary<CommittableTransaction, int>();
            IEnumerable<IDataItem> modifiedItems = transactionContext.AllModifiedDataItems;
            foreach (IDataItem item in modifiedItems)
            {
                AddToDict(experimentDict, item);
            }
            List<FrameTransactionInfo> list = new List<FrameTransactionInfo>();
            foreach (CommittableTransaction trans in experimentDict.Keys)
            {
                FrameTransactionInfo ti = new FrameTransactionInfo(transactionContext, trans);
                list.Add(ti);
            }
            return list;
        }
        
        // Creates a data item name that does not exist yet
        // Condition: produces for Sample1 name Sample1(1), Sample1(2), ...
        public static string CreateUniqueName(IList itemCollection, string preferredName)
        {
            // Strips a trailing numeric suffix, so "Sample1(2)" restarts counting from "Sample1".
            // A non-numeric suffix such as "Sample(A)" or "Sample()" is kept as part of the name.
            if (preferredName.EndsWith(")"))
            {
                // Whether .. ends with number
                int start = preferredName.LastIndexOf("(");
                int end = preferredName.LastIndexOf(")");

                // With no "(" at all, start is -1 and the name is left unchanged.
                if (start >= 0)
                {
                    string end_number = preferredName.Substring(start + 1, end - start - 1);
                    if (int.TryParse(end_number, out int result))
                    {
                        preferredName = preferredName.Substring(0, start);
                    }
                }
            }

            // check whether a name already exist
            string newName = preferredName;
            bool success = false;
            int counter = 0;

            // Each pass rescans the whole collection; on a match the counter grows and the scan
            // restarts with the new name. Example: base "Sample1" with existing "Sample1" and
            // "sample1(1)". Pass one gives "Sample1(1)", pass two matches case-insensitively and
            // gives "Sample1(2)", and pass three finds no match and ends the loop.
            while(!success)
            {
                success = true;
                // Every element is cast to IDataItem by this foreach, so the collection must hold
                // only data items.
                foreach (IDataItem value in itemCollection)
                {
                    if (value.Name.Equals(newName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        success = false;
                        counter++;
                        newName = preferredName + "(" + counter + ")";
                        break;
                    }
                }
            }

            // When nothing conflicts, the stripped base is returned without a suffix, so
            // "Sample1(2)" against an empty collection yields "Sample1".
            return newName;
        }
    }
}
