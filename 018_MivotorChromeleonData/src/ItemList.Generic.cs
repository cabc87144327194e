using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	#region -------------------- ItemList<TItem> --------------------
	/// <summary>
	/// Strongly typed list of data items, accessible by position and by dictionary key.
	/// </summary>
	public abstract class ItemList< TItem > : ItemList, IItemList< TItem > where TItem : IDataItem
	{
		#region ---------- construction ----------

		/// <summary>
		/// Constructor 
		/// </summary>
		internal ItemList( ChildCollection masterCollection, int minCount, int maxCount, ParentChildRelationType relationType )
			: base( masterCollection, minCount, maxCount, relationType ) { }
		#endregion ---------- construction ----------

		#region ---------- IList< TItem > ---------

		/// <summary>
		/// From IEnumerable&lt; TItem >, used for 'foreach'
		/// </summary>
		public new IEnumerator< TItem > GetEnumerator()
		{
			// Each stored item is cast to TItem as it is yielded, so an item of another type in
			// List throws InvalidCastException only when the enumeration reaches it.
			foreach( IDataItem item in List )
				yield return (TItem)item;
		}

		/// <summary>
		/// Adds a DataItem to the list.
		/// </summary>
		public void Add( TItem item )
		{
			base.Add( item );
		}

		/// <summary>
		/// Indicates whether the list contains this item.
		/// </summary>
		public bool Contains( TItem item )
		{
			return base.Contains( item );
		}

		public void CopyTo( TItem[] array, int arrayIndex )
		{
			// Copies Count items starting at arrayIndex; the array must have room for arrayIndex +
			// Count elements, otherwise this throws partway through after some slots are written.
			for( int i = 0; i < Count; i++ )
				array[i + arrayIndex] = ( this[i] );
		}

		/// <summary>
		/// Holds the typed ItemDeleted args from the last Remove until OnListChanged consumes them;
		/// it is null at all other times.
		/// </summary>
		private ItemListItemDeletedArgs<TItem>	m_DeletedEventArgs	= null;

		/// <summary>
		/// Removes one item from the list.
		/// Prepares the typed ItemDeleted args for this DataItem before removing it from the list.
		/// </summary>
		public bool Remove( TItem item )
		{
			// The index must be read before base.Remove, because the item no longer has a position
			// once it is removed.
			int index = IndexOf( item );
			// An item that is not in the list gets no prepared args, so the untyped ItemDeleted
			// args pass through unchanged.
			if( index >= 0 )
				m_DeletedEventArgs = new ItemListItemDeletedArgs<TItem>( item, index );
			return base.Remove( item );
		}

		/// <summary>
		/// Implements the indexer for IList&lt;TItem>
		/// </summary>
		public new TItem this[int index]
		{
			get { return (TItem)GetItem( index ); }
			set { SetItem( index, value ); }
		}

		/// <summary>
		/// From IList&lt;TItem>
		/// </summary>
		public int IndexOf( TItem item )
		{
			return base.IndexOf( item );
		}

		/// <summary>
		/// From IList&lt;TItem>
		/// </summary>
		public void Insert( int index, TItem item )
		{
			base.Insert( index, item );
		}

		#endregion ---------- IList< TItem > ---------

		#region ---------- IDictionary<string, TItem > ---------

		/// <summary>
		/// From IEnumerable&lt; KeyValuePair &lt; string, TItem > >
		/// </summary>
		IEnumerator< KeyValuePair< string, TItem > > IEnumerable< KeyValuePair< string, TItem > >.GetEnumerator()
		{
			// create enumerable list of matching key-value pairs
			foreach( KeyValuePair< string, IDataItem > pair in (IEnumerable< KeyValuePair< string, IDataItem > >)this )
				yield return new KeyValuePair< string, TItem >( pair.Key, (TItem)pair.Value );
		}

		/// <summary>
		/// From ICollection&lt; KeyValuePair&lt; string, TItem >
		/// </summary>
		void ICollection< KeyValuePair< string, TItem > >.Add( KeyValuePair< string, TItem > pair )
		{
			( (IDictionary< string, TItem >)this ).Add( pair.Key, pair.Value );
		}

		/// <summary>
		/// From ICollection&lt; KeyValuePair&lt; string, TItem > >
		/// </summary>
		bool ICollection< KeyValuePair< string, TItem > >.Contains( KeyValuePair< string, TItem > pair )
		{
			// Only the value is matched; the key in the pair is ignored, so a pair with a wrong
			// key still counts as contained.
			return Contains( pair.Value );
		}

		void ICollection< KeyValuePair< string, TItem > >.CopyTo( KeyValuePair< string, TItem >[] array, int arrayIndex )
		{
			foreach( TItem item in this )
				array[arrayIndex++] = new KeyValuePair< string, TItem >( ( (object)item as DataItem ).DictionaryKey, item );
		}

		bool ICollection< KeyValuePair< string, TItem > >.Remove( KeyValuePair< string, TItem > pair )
		{
			// Same preparation as Remove(TItem); Remove repeats it, so the args are simply
			// overwritten with equal values.
			int index = IndexOf( pair.Value );
			if( index >= 0 )
				m_DeletedEventArgs = new ItemListItemDeletedArgs<TItem>( pair.Value, index );
			return Remove( pair.Value );
		}

		/// <summary>
		/// Implements the indexer for IDictionary&lt; string, TItem >
		/// </summary>
		public new TItem this[string name]
		{
			get { return (TItem)base[name]; }
			set { base[name] = value; }
		}

		/// <summary>
		/// Implements IDictionary&lt; string, TItem >.Values
		/// </summary>
		public new ICollection<TItem> Values
		{
			get
			{
				// Returns a snapshot array; later changes to the list do not show in it, and
				// adding to it throws because arrays are fixed size.
				TItem[] values = new TItem[Count];

				int i = 0;
				foreach( TItem item in this )
				{
					values[i] = item;
					++i;
				}

				return values;
			}
		}

		void IDictionary< string, TItem >.Add( string key, TItem item )
		{
			( (IDictionary< string, IDataItem >)this ).Add( key, item );
		}

		/// <summary>
		/// From IDictionary&lt; string, TItem>
		/// </summary>
		/// <returns>false if no item has this key</returns>
		public new bool TryGetValue( string key, out TItem item )
		{
			IDataItem tempItem;
			bool result = base.TryGetValue( key, out tempItem );
			// When the lookup fails, tempItem is cast as returned, and the result is the only
			// reliable signal of a missing key.
			item = (TItem)tempItem;
			return result;
		}

		#endregion ---------- IDictionary<string, TItem > ---------

		#region ---------- others ---------

		public override System.Type Type
		{
			get { return typeof( TItem ); }
		}

		/// <summary>
		/// From ITypedList
		/// </summary>
		public override string GetListName( System.ComponentModel.PropertyDescriptor[] listAccessors )
		{ 
			// For example, an item type named Peak gives "Peak List".
			return typeof( TItem ).Name + " List"; 
		}

		/// <summary>
		/// Calls the untyped AddInternal
		/// </summary>
		internal void AddInternal( TItem item )
		{
			base.AddInternal( item );
		}

		/// <summary>
		/// Creates a new item of the list's item type. 
		/// </summary>
		internal override IDataItem CreateNewItem()
		{
			return ItemCache.CreateItem( typeof( TItem ) );
		}

		/// <summary>
		/// Overrides default to pass on the typed ItemDeleted args prepared by Remove.
		/// </summary>
		internal override void OnListChanged( ListChangedEventArgs args )
		{
			// Replace the args of an ItemDeleted event with the typed ones set in Remove(TItem).
			if( args.ListChangedType == ListChangedType.ItemDeleted && m_DeletedEventArgs != null )
				args = m_DeletedEventArgs;

			// Listeners run before the prepared args are cleared, so a nested Remove inside a
			// handler replaces them first and they are then cleared.
			base.OnListChanged( args );

			// Clearing after every event keeps stale args from being attached to a later deletion.
			m_DeletedEventArgs = null;
		}

		#endregion ---------- others ---------
	}
	#endregion -------------------- ItemList<TItem> --------------------
}
