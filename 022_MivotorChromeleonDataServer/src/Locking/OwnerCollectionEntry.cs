using System;
using System.Collections.ObjectModel;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
  /// <summary>
  /// Piggy-backed weak reference and keeps Id outside of Owner to that lookup does not have be locked
  /// OperationContract is not called until global lock is gained => at timeout Owner is set to null
  /// </summary>
  internal class OwnerCollectionEntry
  {
    /// <summary>
    /// The entry holds its Owner only weakly. After the Owner is collected, the Owner getter
    /// returns null and CleanUpNow removes the entry.
    /// </summary>
    private readonly WeakReference m_Reference;

    internal OwnerCollectionEntry( Owner owner )
    {
      // The key is copied out of the Owner, so the entry keeps its key even after the weak
      // reference returns null.
      Id = owner.Identity.InstanceId;
      m_Reference = new WeakReference( owner );
    }

    // no ned to make thread safe - is set once only!
    public Guid Id { get; private set; }

    public Owner Owner
    {
      get
      {
        return m_Reference.Target as Owner;
      }
      set
      {
        m_Reference.Target = value;
      }
    }

    public override string ToString()
    {
      string itentity = "Entry(";
      var owner = this.Owner;
      if( null != owner )
        itentity += owner.Identity;
      else
        itentity += "null";
      itentity += ")";
      return itentity;
    }
  }

  /// <summary>
  /// Collection of Owners with one entry per Owner.InstanceId => Library level
  /// Call only within global lock!!!!
  /// </summary>
  internal class OwnerCollection: KeyedCollection< Guid, OwnerCollectionEntry >
  {
    /// <summary>
    /// The key is the instance id, so adding a second entry with the same id throws.
    /// </summary>
    protected override Guid GetKeyForItem( OwnerCollectionEntry item )
    {
      return item.Id;
    }

    public bool TryGetValue( Guid key, out OwnerCollectionEntry value )
    {
      // KeyedCollection builds its internal dictionary only when the first item is added, so
      // Dictionary is null while the collection is empty.
      if( Dictionary != null )
        return Dictionary.TryGetValue( key, out value );
      value = null;
      return false;
    }
  }
}
