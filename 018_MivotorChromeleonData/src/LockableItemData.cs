namespace Mivotor.Chromeleon.Data
{
   using Mivotor.Chromeleon.Common;
   using Mivotor.Common.Serialization;

   /// <summary>
   /// This ItemData describes an ItemData whose state of being locked can be changed by the user.
   /// </summary>
   [CmDataContract]
   public class LockableItemData : ItemData
   {
      /// <summary> Inidicates if the data item is locked </summary>
      [CmDataMember(MemberName = "Locked")]
      private bool m_Locked;

      /// <summary>
      /// Initializes a new instance of the LockableItemData class as a standard data.
      /// </summary>
      /// <param name="item">The item to add the copy to.</param>
      public LockableItemData(DataItem item)
         : base(item)
      {
         // A new item always starts unlocked, and is not treated as having been saved while
         // locked.
         m_Locked = false;
         SavedLockedState = false;
      }

      /// <summary>
      /// Initializes a new instance of the LockableItemData class as a copy of the passed data and item.
      /// </summary>
      /// <param name="data">The library data to copy.</param>
      /// <param name="item">The item to add the copy to.</param>
      internal LockableItemData(LockableItemData data, DataItem item)
         : base(data, item)
      {
         // The lock state is never copied, so a copy of a locked item starts unlocked and with
         // SavedLockedState cleared.
         m_Locked = false;
         SavedLockedState = false;
      }

      /// <summary>
      /// Gets or sets a value indicating whether the data is locked.
      /// </summary>
      internal bool Locked
      {
         get { return m_Locked; }
         set { m_Locked = value; }
      }

      /// <summary>
      /// Saved locked state of the item data.
      /// </summary>
      /// <remarks>
      /// The SavedLockedState field serves a special purpose: if an item data gets saved
      /// while it's locked, its ModifyTime property will still update when it's unlocked
      /// again. While sometimes this behavior is actually desired (e.g. when a library
      /// spectrum is extracted and then locked), sometimes it's not (e.g. when a report
      /// definition is assigned to a sequence and then unassigned again while that
      /// sequence is locked, the report definition should not be marked as changed later).
      /// This is particularly important when opening the Chromeleon 6.80 Project Upgrade
      /// Wizard on a 6.80 project: in this scenario, the upgrade wizard opens and locks a
      /// sequence, and then all report definitions are checked for assignments to this
      /// sequence. If one is found, it gets removed, and this removal causes the item to
      /// be saved. Because the sequence was locked by the wizard, the report definition
      /// currently does become "dirty" even though it is in fact not changed.
      /// As the semantics of the Locked property can't readily be changed due to legacy
      /// reasons, we need a new means for computing the ModifyTime of the item; this is
      /// the SavedLockedState field, which simply helps identifying whether an item data
      /// has been (even temporarily) locked during a save operation.
      /// </remarks>
      internal bool SavedLockedState { get; set; }

      /// <inheritdoc/>
      internal override ItemData Copy(DataItem newItem)
      {
         // The copy goes through the constructor above, which resets both lock flags.
         return new LockableItemData(this, newItem);
      }
   }
}
