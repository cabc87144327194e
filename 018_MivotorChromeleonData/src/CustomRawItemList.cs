using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Data
{
	#region -------------------- CustomRawItemList --------------------
	/// <summary>
	/// Sortable list of custom raw items
	/// </summary>
	// ReSharper disable once InconsistentNaming
	internal class CustomRawItemList : SortableItemList< ICustomRawItem >, ICustomRawItemList
	{
		// by design the constructor is marked as internal to prevent from such objects being created outside the data library
		internal CustomRawItemList( ChildCollection masterCollection, int minCount, int maxCount, ParentChildRelationType relationType )
			: base( masterCollection, minCount, maxCount, relationType ) { }
	}
	#endregion -------------------- CustomRawItemList --------------------
}
