/*
 * Keeps a most-recently-used list of data items and stores it as a user setting.
 * ReadFromConfiguration loads the saved list, or starts an empty one when nothing is stored. Add
 * moves an existing entry to the front or inserts a new one there, then trims the list to nine
 * entries. Changes persist only when SaveToConfiguration is called. Each entry keeps a URL and a
 * name, and looks up the live item and its image through ItemCache on demand.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Configuration;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    [CmDataContract(ContractName = "StudioRecentList")]
    class RecentList
    {
        internal const string SECTION = "ChromatographyStudio";
        internal const string SETTING_NAME = "RecentItems";

        internal const int MAX_NUMBER_OF_RECENT_ITEMS = 9;

        [CmDataMember(MemberName = "Items", KnownType = typeof(RecentItem))]
        List<RecentItem> m_Items;

        internal IList<RecentItem> Items
        {
            get
            {
                if (m_Items == null)
                {
                    m_Items = new List<RecentItem>();
                }

                return m_Items;
            }

            set
            {
                // Copies the given sequence, so later changes to the caller's collection do not
                // affect this list.
                m_Items = new List<RecentItem>(value);
            }
        }

        internal RecentList()
        {
        }

        internal static RecentList ReadFromConfiguration()
        {
            RecentList retVal = CmConfiguration.ReadUserSetting<RecentList>(SECTION, SETTING_NAME, null);
            if (retVal == null)
            {
                retVal = new RecentList();
            }
            return retVal;
        }

        /// <summary>
        /// For example, adding B to [A, B, C] gives [B, A, C]. Adding a new item to a full list of
        /// nine drops the last, oldest entry.
        /// </summary>
        internal void Add(IDataItem dataItem)
        {
            foreach (RecentItem item in Items)
            {
                if (item.Url == dataItem.Url)
                {
                    Items.Remove(item);
                    // Leaving the loop right after Remove is required, because continuing to
                    // enumerate a List after changing it throws InvalidOperationException. Only
                    // the first match is removed.
                    break;
                }
            }

            {
                RecentItem item = new RecentItem();
                item.Url = dataItem.Url;
                item.Name = dataItem.Name;//needed in case the item is no longer there, such as deleted from the database.
                Items.Insert(0, item);

                while (Items.Count > MAX_NUMBER_OF_RECENT_ITEMS)
                {
                    Items.RemoveAt(Items.Count - 1);
                }
            }
        }

        internal void SaveToConfiguration()
        {
            CmConfiguration.WriteUserSetting(SECTION, SETTING_NAME, this);
        }

        [CmDataContract]
        internal class RecentItem
        {
            [CmDataMember]
            public string Name { get; set; }

            [CmDataMember]
            public Uri Url { get; set; }

            public IDataItem DataItem
            {
                get
                {
                    return ItemCache.GetItem(Url);
                }
            }

            public Image ItemImage
            {
                get
                {
                    // Any failure while resolving the item type or its image yields no image
                    // instead of an exception.
                    try
                    {
                        ItemType itemType = ItemCache.GetItemTypeFromUri(Url);
                        ItemTypeId typeId = itemType.ItemTypeId;
                        return typeId.GetItemTypeImage(false);
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
        }
    }
}
