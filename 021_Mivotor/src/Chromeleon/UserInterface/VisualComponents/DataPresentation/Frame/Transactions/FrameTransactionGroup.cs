/*
 * Groups frame transaction infos and works out the item type each group shares. GroupTransactions
 * gives every info whose CommonItemType is None a group of its own and merges infos that share a
 * type into one group per type. A group's CommonItemType is computed by DetectItemType on first
 * read and cached in m_CommonItemTypeValid and m_CommonItemType. DataItemCount and Contains walk
 * the member infos on every call.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
    internal class FrameTransactionGroup
    {
        public FrameTransactionGroup()
        {
            m_Transactions = new List<FrameTransactionInfo>();
        }

        public FrameTransactionGroup(FrameTransactionInfo info)
        {
            m_Transactions = new List<FrameTransactionInfo>();
            m_Transactions.Add(info);
        }

        public FrameTransactionGroup(IEnumerable<FrameTransactionInfo> infoList)
        {
            // The list constructor copies the enumerable, so later changes to the caller's
            // collection do not reach the group.
            m_Transactions = new List<FrameTransactionInfo>(infoList);
        }

        public List<FrameTransactionInfo> Transactions
        {
            get { return m_Transactions; }
        }

        public ItemTypeId CommonItemType
        {
            get
            {
                // The type is computed on the first read only, from the Transactions present at
                // that moment, and then returned from the cache.
                if (!m_CommonItemTypeValid)
                {
                    m_CommonItemType = DetectItemType();
                    m_CommonItemTypeValid = true;
                }
                return m_CommonItemType;
            }
        }

        public int DataItemCount
        {
            get
            {
                int count = 0;
                foreach (FrameTransactionInfo ti in Transactions)
                {
                    count += ti.DataItemCount;
                }
                return count;
            }
        }

        /// <summary>
        /// Returns a type only when every member reports the same non-None type. A, A gives A; A, B
        /// gives None; any None member gives None; an empty group gives None.
        /// </summary>
        private ItemTypeId DetectItemType()
        {
            ItemTypeId itemType = ItemTypeId.None;
            foreach (FrameTransactionInfo info in Transactions)
            {
                ItemTypeId infoItemType = info.CommonItemType;
                if (infoItemType == ItemTypeId.None)
                    return ItemTypeId.None; // No common item type

                if (itemType == ItemTypeId.None)
                    itemType = infoItemType;
                else if (itemType != infoItemType)
                    return ItemTypeId.None; // No common item type
            }
            return itemType;
        }

        public bool Contains(IDataItem item)
        {
            foreach (FrameTransactionInfo info in Transactions)
            {
                if (info.Contains(item))
                    return true;
            }
            return false;
        }

        public static IEnumerable<FrameTransactionGroup> GroupTransactions(FrameTransactionContext transactionContext)
        {
            return GroupTransactions(FrameTransactionInfo.GetTransactionInfo(transactionContext));
        }

        public static IEnumerable<FrameTransactionGroup> GroupTransactions(IEnumerable<FrameTransactionInfo> infoList)
        {
            // Example: infos typed A, None, B, A give a lone group for the None info, then one
            // group with both A infos and one with the B info. Untyped groups come first in input
            // order, and typed groups follow in the dictionary's enumeration order.
            Dictionary<ItemTypeId, FrameTransactionGroup> groups = new Dictionary<ItemTypeId, FrameTransactionGroup>();
            List<FrameTransactionGroup> result = new List<FrameTransactionGroup>();
            foreach (FrameTransactionInfo info in infoList)
            {
                ItemTypeId itemType = info.CommonItemType;
                if (itemType == ItemTypeId.None)
                {
                    result.Add(new FrameTransactionGroup(info));
                }
                else if (groups.ContainsKey(itemType))
                {
                    // Adding through the Transactions property changes the group's own list, so
                    // the group already in the dictionary gains the info.
                    groups[itemType].Transactions.Add(info);
                }
                else
                {
                    groups.Add(itemType, new FrameTransactionGroup(info));
                }
            }
            result.AddRange(groups.Values);
            return result;
        }

        private List<FrameTransactionInfo> m_Transactions;
        private bool m_CommonItemTypeValid;
        private ItemTypeId m_CommonItemType;
    }
}
