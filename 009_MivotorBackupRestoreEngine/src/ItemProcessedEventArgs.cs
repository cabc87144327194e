using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.BackupRestore.Engine
{
	/// <summary>
	/// Item processed event arguments.
	/// </summary>
	public class ItemProcessedEventArgs : EventArgs
	{
		/// <summary>
		/// The name, type and URL properties all read DataItem at call time, so a null item throws
		/// only when one of them is read.
		/// </summary>
		public ItemProcessedEventArgs(IDataItem dataItem)
		{
			DataItem = dataItem;
		}

		/// <summary>
		/// Name of the DataItem that has been backedup.
		/// </summary>
		public string ItemName => DataItem.Name;

		/// <summary>
		/// Data type of the DataItem.
		/// </summary>
		public string ItemType => DataItem.GetType().Name;

		/// <summary>
		/// Url of the DataItem.
		/// </summary>
		public Uri ItemUrl => DataItem.Url;

		/// <summary>
		/// Chromeleon DataItem.
		/// </summary>
		public IDataItem DataItem { get; private set; }
	}
}
