using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.BackupRestore.Engine
{
	/// <summary>
	/// Item being processed event arguments.
	/// </summary>
	public class ItemProcessingEventArgs : EventArgs
	{
		/// <summary>
		/// Carries the item that is about to be processed, so a handler can show it before any work
		/// on it starts.
		/// </summary>
		public ItemProcessingEventArgs(IDataItem dataItem)
		{
			DataItem = dataItem;
		}

		/// <summary>
		/// Chromeleon DataItem.
		/// </summary>
		public IDataItem DataItem { get; private set; }
	}
}
