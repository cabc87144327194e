/*
 * Declares a list of data items that is also a string-keyed dictionary and a bindable, typed list
 * for data binding.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// a list of data items that can also be accessed by key.
    /// </summary>
    [SuppressMessage ("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Naming is correct as the type implements IList")]
    public interface IItemList<TItem> : IList<TItem>, IDictionary<string, TItem>, IBindingList, IList, ITypedList, ITypeKeyed where TItem : IDataItem
    {
        /// <summary>
        /// IList&lt;TItem&gt;, IDictionary and IList each bring their own enumerator, count,
        /// read-only flag and Clear, so these are redeclared to keep calls through IItemList
        /// unambiguous.
        /// </summary>
        new IEnumerator<TItem> GetEnumerator();
        new int Count { get; }
        new bool IsReadOnly { get; }
        new void Clear();
        new void RemoveAt( int index );
        /// <summary>
        /// Hides the object-typed IList indexer with typed access by position.
        /// </summary>
        new TItem this[ int index ] { get; set; }
    }
}
