using System;
using System.Collections;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Base of the items kept in a parent item's simple item lists: a project-wide Id, an id
    /// relative to the parent and the id of the item it was copied from.
    /// </summary>
    public abstract partial class SimpleItem : ISimpleItem
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A new item: a new Id; relative and copied ids are given when it joins a list.
        /// </summary>
        protected SimpleItem()
            : this(Guid.NewGuid(), Guid.Empty, 0)
        {
        }

        protected SimpleItem(Guid id, Guid copiedId, int relativeId)
        {
            Id = id;
            CopiedId = copiedId;
            RelativeId = relativeId;
        }

        public Guid Id { get; private set; }

        public int RelativeId { get; private set; }

        public Guid CopiedId { get; internal set; }

        /// <summary>
        /// Extension data stored with the item (null or default when there is none).
        /// </summary>
        public ExtensibleItemData ExtensibleData
        {
            get { return m_ExtensibleData; }
            set
            {
                // The events of the data replaced are unhooked, those of the new data hooked.
                UnhookExtensibleDataEvents();
                m_ExtensibleData = value;
                HookExtensibleDataEvents();
            }
        }

        private ExtensibleItemData m_ExtensibleData;

        /// <summary>
        /// Gives the item a relative id not yet used in the list (one above the largest) when it has
        /// none or its id is taken.
        /// </summary>
        internal void AdjustRelativeId(IEnumerable list)
        {
            int max = 0;
            bool taken = false;
            foreach (ISimpleItem other in list)
            {
                if (ReferenceEquals(other, this))
                {
                    continue;
                }
                max = Math.Max(max, other.RelativeId);
                taken |= other.RelativeId == RelativeId;
            }
            if (RelativeId <= 0 || taken)
            {
                RelativeId = max + 1;
            }
        }

        /// <summary>
        /// A list holds only one item coming from the same original: an item whose copied id is
        /// taken (or that has none) gets the copied id of its own relative id.
        /// </summary>
        internal void AdjustCopiedId(IEnumerable list)
        {
            foreach (ISimpleItem other in list)
            {
                if (!ReferenceEquals(other, this) && other.CopiedId == CopiedId)
                {
                    CopiedId = Guid.Empty;
                    break;
                }
            }
            if (CopiedId == Guid.Empty)
            {
                CopiedId = Common.CopiedIdConversions.RelativeId2CopiedId(RelativeId);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
    }
}
