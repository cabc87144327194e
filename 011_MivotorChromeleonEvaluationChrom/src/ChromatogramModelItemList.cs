/*
 * Keeps this list and each item's ChromatogramModel back-reference in step: every insert or
 * replace attaches the item to the owner, and every remove, replace or clear detaches it to null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
	/// <summary>
	/// List of chromatogram model items that are owned by a single chromatogram model.
	/// </summary>
	[CmDataContract]
	internal abstract class ChromatogramModelItemList<T> : Collection<T>
	{
		private readonly ChromatogramModel m_Owner;

		public ChromatogramModel Owner
		{
			get { return m_Owner; }
		}

		public ChromatogramModelItemList( ChromatogramModel owner )
		{
			m_Owner = owner;
		}

		protected override void InsertItem( int index, T item )
		{
			ChromatogramModelItem chromItem = item as ChromatogramModelItem;
			// The owner is assigned only after the base insert succeeds, so an out-of-range index
			// leaves the item unchanged.
			base.InsertItem( index, item );
			chromItem.ChromatogramModel = m_Owner;
		}

		protected override void RemoveItem( int index )
		{
			ChromatogramModelItem chromItem = this[index] as ChromatogramModelItem;
			base.RemoveItem( index );
			chromItem.ChromatogramModel = null;
		}

		protected override void SetItem( int index, T item )
		{
			ChromatogramModelItem newItem = item as ChromatogramModelItem;
			ChromatogramModelItem oldItem = this[index] as ChromatogramModelItem;
			base.SetItem( index, item );
			// Detaching the old item before attaching the new one means replacing an item with
			// itself leaves it attached.
			oldItem.ChromatogramModel = null;
			newItem.ChromatogramModel = m_Owner;
		}

		protected override void ClearItems()
		{
			if( Count > 0 )
			{
				// Owners are detached while the items are still present, because base.ClearItems
				// empties the list.
				for( int i = 0; i < Count; i++ )
				{
					ChromatogramModelItem chromItem = this[i] as ChromatogramModelItem;
					chromItem.ChromatogramModel = null;
				}
				base.ClearItems();
			}
		}

		public void ReplaceItems( IEnumerable<T> newElements )
		{
			Clear();
			CollectionExtensions.AddMany( this, newElements );
		}
	}
}
