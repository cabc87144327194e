using System;
using System.Collections.Generic;

namespace Mivotor.BackupRestore.Engine
{
	/// <summary>
	/// Restore finished event arguments.
	/// </summary>
	public class RestoreFinishedEventArgs : EventArgs
	{
		private readonly List<Uri> m_ParentFolders;
		private readonly List<Uri> m_RestoredItems;

		/// <summary>
		/// Starts with empty lists, so readers of either collection never see null.
		/// </summary>
		public RestoreFinishedEventArgs()
		{
		    m_ParentFolders = new List<Uri>();
		    m_RestoredItems = new List<Uri>();
		}

		public RestoreFinishedEventArgs(IEnumerable<Uri> folders, IEnumerable<Uri> restoredItems)
		{
			// Copies both sequences into new lists, so later changes to the caller's collections
			// do not show here; a null argument throws.
			m_ParentFolders = new List<Uri>(folders);
			m_RestoredItems = new List<Uri>(restoredItems);
		}

		/// <summary>
		/// A collection of the parent folders of the restored items
		/// </summary>
		public IEnumerable<Uri> ParentFolders => m_ParentFolders;

		///<summary> 
		/// A collection of all of the restored items 
		///</summary> 
		public IEnumerable<Uri> RestoredItems => m_RestoredItems;
	}
}
