using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.BackupRestore.Engine
{
	public class ItemOverwritingEventArgs : EventArgs
	{
		/// <summary>
		/// OverwriteOptions is a mutable object, so a handler answers the conflict by setting its
		/// members rather than by replacing it.
		/// </summary>
		public ItemOverwritingEventArgs(IDataItem dataItem, OverwriteOptions overwriteOptions)
		{
			DataItem = dataItem;
			OverwriteOptions = overwriteOptions;
		}

		/// <summary>
		/// Data item that has been over written
		/// </summary>
		public IDataItem DataItem { get; private set; }

		/// <summary>
		/// The overwrite options for resolving the confliting items
		/// </summary>
		public OverwriteOptions OverwriteOptions { get;private set; }
	}
}
