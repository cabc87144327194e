using System;

namespace Mivotor.BackupRestore.Engine
{
	/// <summary>
	/// Carries the location of the failed item and the error choice, which a handler may change by
	/// setting the members of ErrorOption.
	/// </summary>
	public class ItemImportErrorEventArgs : EventArgs
	{
		public ItemImportErrorEventArgs(string itemLocation, ErrorOptions errorOption)
		{
			ItemLocation = itemLocation;
			ErrorOption = errorOption;
		}

		/// <summary>
		/// Full path to the item on import error occurs.
		/// </summary>
		public string ItemLocation { get; private set; }

		/// <summary>
		/// Resolution for import error
		/// </summary>
		public ErrorOptions ErrorOption { get; private set; }
	}
}
