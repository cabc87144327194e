using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Base class for an limit which removes older items of a given cache folder.
	/// </summary>
	internal abstract class CacheLimitBase
	{
		/// <summary>
		/// Contains the filtered result of a cached folder.
		/// </summary>
		/// <param name="cache">Item to cache</param>
		/// <returns><see cref="IDataItem"/></returns>
		internal abstract IList<IDataItem> GetItemsToRemove(IDataItem cache);

		/// <summary>
		/// Name of the cache filter which is represented.
		/// </summary>
		internal abstract string Name { get; }

		/// <summary>
		/// Contains a message which is displayed in a GUI while returning the filtered result through <see cref="CacheLimitBase.GetItemsToRemove"/>.
		/// </summary>
		/// <param name="cacheUri">Cache uri.</param>
		/// <returns></returns>
		internal abstract string GetCreatingItemListMessage(Uri cacheUri);
	}
}
