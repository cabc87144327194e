using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Common;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// an item list that contains linked items.
    /// </summary>
    public interface ILinkedItemList<T> where T : IPeakIdentification
    {
        /// <summary>
        /// add the linked item, with given discrete properties copied from the root item.
        /// </summary>
        T AddLinkedItem( T rootItem, string channel, string[] discreteProperties );
        /// <summary>
        /// This overload links an already existing item to rootItem and returns nothing. The
        /// overload above instead builds the linked item from a channel and a set of copied
        /// discrete properties.
        /// </summary>
        void AddLinkedItem( T rootItem, T linkedItem );
        /// <summary>
        /// get the linked items of given root item from this list.
        /// </summary>
        List<T> GetLinkedItems( T rootItem );
        /// <summary>
        /// synchronize root property to all its linked items.
        /// </summary>
        void UpdateLinkedItems( PropertyDescriptor propDescription, T rootItem );
    }
}
