using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	/// <summary>
	/// Filter to remove empty subfolders of the network cache.
	/// </summary>
	internal class EmptyFolder : CacheLimitBase
	{
		/// <summary>
		/// Contains the filtered result of a cached folder.
		/// </summary>
		/// <param name="cache">Item to cache</param>
		/// <returns><see cref="IDataItem"/></returns>
		internal override IList<IDataItem> GetItemsToRemove(IDataItem cache)
		{
			// The cache is assumed to be a parent item. Only direct child subfolders with no
			// children are selected. Nested empty folders are not searched.
			var cacheParent = cache as IParentItem;
			IList<IDataItem> subFolder = new List<IDataItem>();

			foreach (var item in cacheParent.Children)
			{
				var subFolderItem = item as ISubFolder;
				if (null != subFolderItem && 0 == subFolderItem.Children.Count)
				{
					subFolder.Add(subFolderItem);
				}
			}

			return subFolder;
		}

		/// <summary>
		/// Name of the cache filter which is represented.
		/// </summary>
		internal override string Name
		{
			get
			{
				return string.Format(CultureInfo.CurrentCulture, "Cleanup empty folders (if exists).");
			}
		}

		/// <summary>
		/// Contains a message which is displayed in a GUI while returning the filtered result through 
		/// </summary>
		/// <param name="cacheUri">The uri of the cache.</param>
		/// <returns>Message</returns>
		internal override string GetCreatingItemListMessage(Uri cacheUri)
		{
			// The URI becomes part of the format string, so braces in it would make string.Format
			// throw.
			return string.Format("Preparing cleanup of empty folders out of '" + cacheUri + "'");
		}
	}
}
