using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    /// <summary>
    /// Sorts name cells for the list: directories first, then instrument methods, then report
    /// templates, then the rest by natural name order.
    /// </summary>
    internal class NameComparer : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            var sx = x as StringWithSortInfo;
            var sy = y as StringWithSortInfo;
            // Anything that is not a StringWithSortInfo compares equal to everything, so mixed
            // values keep no defined order.
            if (sx == null || sy == null)
            {
                return 0;
            }
            var tx = sx.m_TypeId;
            var ty = sy.m_TypeId;
            // Type ranks are checked in fixed order: a directory beats everything, then an
            // instrument method beats anything but a directory, then a report template. Reordering
            // these pairs changes the group order.
            if (tx == ItemTypeId.SubFolder && ty != ItemTypeId.SubFolder)
            {
                return -1; // consider DataDirectory smaller (in front)
            }
            if (tx != ItemTypeId.SubFolder && ty == ItemTypeId.SubFolder)
            {
                return +1; // consider DataDirectory smaller (in front)
            }
            if (tx == ItemTypeId.InstrumentMethod && ty != ItemTypeId.InstrumentMethod)
            {
                return -1; // consider InstrumentMethod smaller (in front)
            }
            if (tx != ItemTypeId.InstrumentMethod && ty == ItemTypeId.InstrumentMethod)
            {
                return +1; // consider InstrumentMethod smaller (in front)
            }
            if (tx == ItemTypeId.ReportDefinition && ty != ItemTypeId.ReportDefinition)
            {
                return -1; // consider ReportFormula smaller (in front)
            }
            if (tx != ItemTypeId.ReportDefinition && ty == ItemTypeId.ReportDefinition)
            {
                return +1; // consider ReportFormula smaller (in front)
            }

            // fallback to sorting by name
            return s_NameComparer.Compare(sx.ToString(), sy.ToString());
        }


        static readonly StringNaturalComparer s_NameComparer = new StringNaturalComparer();
    }

    /// <summary>
    /// The name of the object with a sort key objects are sorted ascending. 
    /// Therefore, the name of the record should be displayed in the first column.
    /// </summary>
    internal class StringWithSortInfo
    {
        readonly string m_Name;
        internal ItemTypeId m_TypeId;

        public StringWithSortInfo(string name, ItemTypeId typeId)
        {
            m_Name = name;
            m_TypeId = typeId;
        }

        public override string ToString()
        {
            return m_Name;
        }
    }

    /// <summary>
    /// Contains all locked chromeleon databases items that belong to the same object.
    /// Usually all attached databases items.
    /// </summary>
    internal class LockItemGroup
    {
        /// <summary>
        /// Used for data binding of object list.
        /// Tags of bound properties that can be grouped by.
        /// </summary>
        public const string PropertyName = nameof(Name);
        public const string PropertyOwner = nameof(Owner);
        public const string PropertyOwnerHostName = nameof(HostName);
        public const string PropertyLockDate = nameof(LockDate);
        public const string PropertyItemTypeName = nameof(ItemTypeName);

        private readonly GetInfoResultItem m_MainItem;
        private readonly List<GetInfoResultItem> m_Items = new List<GetInfoResultItem>();
        private string m_NameOverwrite;
        /// <summary>
        /// The first item becomes the main item and supplies every shown property. Sub-items only
        /// join the list of locked items.
        /// </summary>
        internal LockItemGroup(GetInfoResultItem resultItem)
        {
            m_MainItem = resultItem;
            m_Items.Add(resultItem);
        }

        internal ItemTypeId ItemType
        {
            get { return m_MainItem.TypeId; }
        }

        /// <summary>
        /// A new sort wrapper is built on every read, so the displayed name and its type rank
        /// always match the current main item and override.
        /// </summary>
        public StringWithSortInfo Name
        {
            get
            {
                // An empty override string still replaces the item name; only null falls back to
                // it.
                if (m_NameOverwrite != null)
                {
                    return new StringWithSortInfo(m_NameOverwrite, ItemType);
                }
                return new StringWithSortInfo(m_MainItem.Name, ItemType);
            }
        }

        public string ItemTypeName
        {
            // Throws if the item's type is not among the known types.
            get { return ItemTypeCollection.KnownTypes[ItemType].Name; }
        }

        public string Owner
        {
            get { return m_MainItem.Owner.UserName; }
        }

        public string HostName
        {
            get { return m_MainItem.Owner.HostName; }
        }

        public DateTimeOffset LockDate
        {
            // Converted to local time so the lock time matches the user's clock.
            get { return m_MainItem.CreationDateTimeOffset.ToLocalTime(); }
        }

        public IEnumerable<GetInfoResultItem> GetLockedItems()
        {
            return m_Items;
        }

        internal GetInfoResultItem GetMainItem()
        {
            return m_MainItem;
        }
        internal void AddSubItem(GetInfoResultItem subItem)
        {
            m_Items.Add(subItem);
        }

        /// <summary>
        /// The overwritten name is displayed instead of the actual data item name.
        /// </summary>
        public void OverwriteName(string newName)
        {
            m_NameOverwrite = newName;
        }
    }
}
