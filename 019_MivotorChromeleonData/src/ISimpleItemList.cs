using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// simple item list interface.
	/// </summary>
	/// <typeparam name="TItem">type of items in the list</typeparam>
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Naming is correct as the type implements IList")]
	public interface ISimpleItemList<TItem> : IBindingList, IList<TItem>, ITypedList where TItem : ISimpleItem
	{
		/// <summary>
		/// Hides the untyped IList indexer so callers get TItem without casting.
		/// </summary>
		new TItem this[int index]
		{
			get;
			// Setting replaces the item at that position.
			set;
		}

		/// <summary>
		/// Gets the current item count. No need for IndexOf because providing an index for a call is obsolete due to IDs.
		/// </summary>
		new int Count
		{
			// Redeclared to resolve the ambiguity between the Count of IList and IList<TItem>.
			get;
		}

		/// <summary>
		/// Clears all items of the list
		/// </summary>
		new void Clear();
	}
}
