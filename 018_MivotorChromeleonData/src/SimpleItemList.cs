using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Binding list of ISimpleItem entries whose ItemChanged notifications carry the inner property
	/// change that caused them, and whose contents feed an integrity hash in any order.
	/// </summary>
	public class SimpleItemList<TItem> : BindingList<TItem>, ISimpleItemList<TItem> where TItem : ISimpleItem
	{
		#region Members

		private PropertyChangedEventArgs m_EventArgs;

		#endregion Members

		#region Constructors
		public SimpleItemList()
		{
		}

		public SimpleItemList( IList<TItem> collection )
		   : base( collection )
		{
		}

		#endregion

		#region Private and protected methods
		/// <summary>
		/// Recursively flattens bindable and IValue properties into propList, naming children
		/// parent_child. With name "" a top-level "Amount" stays "Amount", and its child "Unit"
		/// becomes "Amount_Unit". Any null argument throws ArgumentException.
		/// </summary>
		protected static void FillPropertyList( List<PropertyDescriptor> propList, PropertyDescriptorCollection coll, String name )
		{
			if( propList == null || coll == null || name == null )
			{
				throw new ArgumentException();
			}

			CustomPropertyDescriptor desc = null;
			foreach( PropertyDescriptor temp in coll )
			{
				if( temp.IsBrowsable )
				{
					// Ignore non-bindable properties unless it is an IValue property
					BindableAttribute bindable = temp.Attributes[typeof( BindableAttribute )] as BindableAttribute;
					if( ( bindable != null && bindable.Bindable ) ||
						 temp.PropertyType.GetInterface( typeof( IValue ).Name ) != null )
					{
						String flatPropName;
						// An empty prefix marks the top level, so no leading underscore is added.
						if( "" == name )
						{
							flatPropName = temp.Name;
						}
						else
						{
							flatPropName = name + "_" + temp.Name;
						}

						// If the property has an equivalent binding implementation type,
						// we need to construct the CustomPropertyDescriptor
						// with both the getter and setter
						BindingImplementationTypeAttribute bindingAttribute = temp.Attributes[typeof( BindingImplementationTypeAttribute )] as BindingImplementationTypeAttribute;
						if( bindingAttribute != null )
						{
							desc = new CustomPropertyDescriptor( temp, flatPropName, bindingAttribute.ImplementationType );
						}
						else
						{
							desc = new CustomPropertyDescriptor( temp, flatPropName );
						}

						propList.Add( desc );

						// Recursion runs as deep as child descriptors go and stops when a
						// descriptor reports no children.
						PropertyDescriptorCollection childProperties = desc.GetChildProperties();
						if( childProperties != null && childProperties.Count > 0 )
						{
							SimpleItemList<TItem>.FillPropertyList( propList, childProperties, flatPropName );
						}
					}
				}
			}
		}
		void CustomHookPropertyChanged( TItem item )
		{
			// This direct cast throws for an item that does not implement INotifyPropertyChanged,
			// so the null check below never catches that case.
			INotifyPropertyChanged inotify = item;
			if( inotify != null )
			{
				inotify.PropertyChanged += new PropertyChangedEventHandler( CustomPropertyChanged );
			}
		}

		void CustomUnHookPropertyChanged( TItem item )
		{
			INotifyPropertyChanged inotify = item as INotifyPropertyChanged;
			if( inotify != null )
			{
				inotify.PropertyChanged -= new PropertyChangedEventHandler( CustomPropertyChanged );
			}
		}

		/// <summary>
		/// Keeps only the most recent inner event. OnListChanged attaches it to the next
		/// ItemChanged, so the two must stay paired in raise order.
		/// </summary>
		void CustomPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			m_EventArgs = e;
		}

		/// <summary>
		/// Recurses through nested args to build "A_B_C". It stops at the first inner arg that is a
		/// plain PropertyChangedEventArgs.
		/// </summary>
		protected static string BuildNestedPropertyName( NestedPropertyChangedEventArgs args )
		{
			var propBuilder = new System.Text.StringBuilder();
			propBuilder.Append( args.PropertyName );
			var innerArgs = args.InnerArgs as PropertyChangedEventArgs;

			// Build cascading PropertyName_PropertyName_PropertyName ...
			if( innerArgs != null )
			{
				propBuilder.Append( "_" );

				// We need to be careful then we cast back to a nested property changed event
				// as this cast can fail and cause the item to not contain the correct 
				// property name, thus the details will not be displayed on the details run
				// page.  So we have to cast back into the nested arg if possible or default
				// the string to the property name.
				var nestedArgs = args.InnerArgs as NestedPropertyChangedEventArgs;
				if( nestedArgs != null )
				{
					propBuilder.Append( BuildNestedPropertyName( nestedArgs ) );
				}
				else
				{
					propBuilder.Append( innerArgs.PropertyName );
				}
			}

			return propBuilder.ToString();
		}

		#endregion

		#region GetItemProperties

		/// <summary>
		/// Override GetItemProperties to only return browsable properties
		/// </summary>
		public virtual PropertyDescriptorCollection GetItemProperties( PropertyDescriptor[] listAccessors )
		{
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( typeof( TItem ) );
			List<PropertyDescriptor> propList = new List<PropertyDescriptor>();
			foreach( PropertyDescriptor p in properties )
			{
				if( p.IsBrowsable )
				{
					propList.Add( p );
				}
			}

			return new PropertyDescriptorCollection( propList.ToArray() );
		}

		/// <summary>
		/// Default the collection name since it's not guaranteed to be the class name
		/// </summary>
		public virtual String GetListName( PropertyDescriptor[] listAccessors )
		{
			return typeof( TItem ).Name + " List";
		}
		#endregion

		#region Protected methods


		protected override void InsertItem( int index, TItem item )
		{
			// AdjustRelativeId and AdjustCopiedId run before the item joins the list, so they see
			// only the existing items. A TItem that is not a SimpleItem leaves si null and fails
			// here.
			SimpleItem si = item as SimpleItem;
			si.AdjustRelativeId( this );
			si.AdjustCopiedId( this );
			CustomHookPropertyChanged( item );
			base.InsertItem( index, item );
		}

		protected override void RemoveItem( int index )
		{
			// An out-of-range index skips unhooking and still reaches base.RemoveItem, which
			// raises the usual range exception.
			if( this.Count > index )
			{
				TItem item = this[index];

				CustomUnHookPropertyChanged( item );
			}
			base.RemoveItem( index );
		}

		protected override void OnListChanged( ListChangedEventArgs e )
		{
			if( e.ListChangedType == ListChangedType.ItemChanged )
			{
				// Wraps the event so listeners receive the nested property change stored by
				// CustomPropertyChanged.
				base.OnListChanged( new NestedPropertyListChangedEventArgs( e.ListChangedType, e.NewIndex, e.PropertyDescriptor, m_EventArgs ) );
			}
			else
			{
				base.OnListChanged( e );
			}
		}

		#endregion

		#region IHashable methods

		public virtual void AddToHash( IHashWriter writer )
		{
			// Items are written unsorted, so the hash follows list order.
			writer.WriteUnsorted( Items );
		}

		#endregion
	}
}
