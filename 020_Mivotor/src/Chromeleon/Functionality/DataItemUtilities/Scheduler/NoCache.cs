using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Filter if the cache algorithm is modified to get all the item out of the cache folder.
	/// </summary>
	internal class NoCache : CacheLimitBase
	{
		/// <summary>
		/// Contains the filtered result of a cached folder.
		/// </summary>
		/// <param name="cache">Item to cache</param>
		/// <returns><see cref="IDataItem"/></returns>
		internal override IList<IDataItem> GetItemsToRemove(IDataItem cache)
		{
			// Removing the whole cache folder itself, not its children.
			return new List<IDataItem> { cache };
		}

		/// <summary>
		/// Name of the cache filter which is represented.
		/// </summary>
		internal override string Name
		{
			get { return "Disable cache mode"; }
		}

		/// <summary>
		/// Contains a message which is displayed in a GUI while returning the filtered result through
		/// </summary>
		/// <param name="cacheUri">The uri of the cache.</param>
		/// <returns>Message</returns>
		internal override string GetCreatingItemListMessage(Uri cacheUri)
		{
			// The URI is concatenated into the format string, so braces in it would make
			// string.Format throw.
			return string.Format("Preparing cleanup of cache folder '" + cacheUri + "'");
		}
	}
}
