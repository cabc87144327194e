/*
 * Adds sorting to the typed item list. ApplySort stores the property and direction, sorts the
 * underlying list in place with an ItemComparer, and raises a Reset change so bound controls
 * redraw. The sort properties report that stored state.
 */
using System;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	#region -------------------- SortableItemList<TItem> --------------------
	public abstract class SortableItemList< TItem > : ItemList< TItem > where TItem : IDataItem
	{
		private	ListSortDirection m_SortDirection;
		private	PropertyDescriptor m_SortProperty;
		private	bool				m_IsSorted;

		internal SortableItemList( ChildCollection masterCollection, int minCount, int maxCount, ParentChildRelationType relationType )
			: base( masterCollection, minCount, maxCount, relationType )
		{
		}

		public override void ApplySort( PropertyDescriptor property, ListSortDirection direction )
		{
			m_SortProperty = property;
			m_SortDirection = direction;

			var list = List;
			// With no underlying list, the property and direction are still stored, but IsSorted
			// reports false; the Reset notification is raised either way.
			if( list != null )
			{
				var comparer = new ItemComparer<IDataItem>( property, direction );
				list.Sort( comparer );
				m_IsSorted = true;
			}
			else
				m_IsSorted = false;

			// Notify bound controls that the order has changed
			OnListChanged( new ListChangedEventArgs( ListChangedType.Reset, -1 ) );
		}

		public override bool IsSorted
		{
			get { return m_IsSorted; }
		}

		/// <summary>
		/// Items keep their current order and SortDirection keeps its last value; only the reported
		/// sort state is cleared, without raising a list-change event.
		/// </summary>
		public override void RemoveSort()
		{
			m_SortProperty = null;
			m_IsSorted = false;
		}

		public override ListSortDirection SortDirection
		{
			get { return m_SortDirection; }
		}

		public override PropertyDescriptor SortProperty
		{
			get { return m_SortProperty; }
		}

		public override bool SupportsSorting
		{
			get { return true; }
		}
	}
	#endregion -------------------- SortableItemList<TItem> --------------------
}
