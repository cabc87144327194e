using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Chromeleon data model base class for item lists.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Naming is correct as the type implements IList")]
    public interface IItemList : IList<IDataItem>, IDictionary<string, IDataItem>, IBindingList, ITypedList, ITypeKeyed
    {
        /// <summary>
        /// Returns the number of elements in the list.
        /// </summary>
        new int Count { get; }
        
        #region IList<IDataItem> properties

        /// <summary>
        /// Returns, whether the collection is readonly. Always false.
        /// </summary>
        new bool IsReadOnly { get; }

        #endregion

        /// <summary>
        /// Clears all items form the list, but does not (!) affect the data contained in the database.
        /// This operation has no meaning at all (since it does not delete the items in the database) and
        /// always throws an exception.
        /// </summary>
        new void Clear();

        /// <summary>
        /// Removes an element at the given position.
        /// </summary>
        /// <param name="index">Index of the element to remove.</param>
        new void RemoveAt(int index);

        /// <summary>
        /// Returns an enumerator propagating through the collection.
        /// </summary>
        new IEnumerator<IDataItem> GetEnumerator();

        #region IList properties

        /// <summary>
        /// Returns the element at a given index.
        /// </summary>
        /// <param name="index">Index of the element to access.</param>
        new IDataItem this[int index] { get; set; }
        #endregion

    }
}
