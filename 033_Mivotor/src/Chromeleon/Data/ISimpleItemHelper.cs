using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Internal, so only types in this assembly can implement it.
	/// </summary>
	internal interface ISimpleItemHelper
	{	
		/// <summary>
		/// Called when column is first loaded for all items after checking IsSelected.
		/// </summary>	
		void ItemLoaded();
	};
}
