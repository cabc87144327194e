using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// List used by Chromeleon items to represent collections of object properties (rows and columns)
    /// </summary>
    /// <seealso cref="System.ComponentModel.IBindingList" />
    /// <seealso cref="System.Collections.Generic.IList{T}" />
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification="Naming is correct as the type implements IList")]
    public interface IExtendedBindingList<T> : IBindingList, IList<T>
    {
        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        int Count { get; }

        /// <summary>
        /// Gets or sets the <typeparamref name="T"/> at the specified index.
        /// </summary>
        /// <value>
        /// Bindable index
        /// </value>
        /// <param name="index">The index.</param>
        new T this[int index] { get; set; }

        /// <summary>
        /// Removes item at index
        /// </summary>
        /// <param name="index">The index.</param>
        new void RemoveAt(int index);
    }
}
