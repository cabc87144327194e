using System;
using System.Collections;
using System.ComponentModel;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Base of the items kept in a parent item's simple item lists: a project-wide Id, an id
    /// relative to the parent and the id of the item it was copied from.
    /// </summary>
    public abstract class SimpleItem : ISimpleItem, ICmSerializable, IHashable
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
        public ExtensibleItemData ExtensibleData { get; set; }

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

        // The ids are not serialized or hashed: a list gives them to the items that join it and the
        // store keeps them, so a read copy gets ids of its own. Derived items add their members.
        public virtual void ReadFrom(ICmSerializationSource source)
        {
        }

        public virtual void WriteTo(ICmSerializationTarget target)
        {
        }

        public virtual void AddToHash(IHashWriter writer)
        {
        }
    }
}
