using System;

namespace Mivotor.BackupRestore.Engine
{
	/// <summary>
	/// Item restored event arguments.
	/// </summary>
	public class ItemRestoredEventArgs : EventArgs
	{
        /// <summary>
        /// Used when the target URL is known; the other constructor leaves ItemLocation null.
        /// </summary>
        public ItemRestoredEventArgs(string itemName, string destination, string itemType, Uri itemUrl)
        {
            ItemName = itemName;
            Destination = destination;
            ItemType = itemType;
            ItemLocation = itemUrl;
        }

        /// <summary>
        /// ItemLocation stays null, so handlers must not assume every restored item has a URL.
        /// </summary>
        public ItemRestoredEventArgs(string itemName, string destination, string itemType)
        {
            ItemName = itemName;
            Destination = destination;
            ItemType = itemType;
            ItemLocation = null;
        }
        
        /// <summary>
        /// The name of the restored item
        /// </summary>
        public string ItemName { get; private set; }

        /// <summary>
        /// The destination that the item has been restored to
        /// </summary>
        public string Destination { get; private set; }

        /// <summary>
        /// Indicate the data category of the restored item
        /// </summary>
        public string ItemType { get; private set; }

	    /// <summary>
	    /// The target URL of the restored item
	    /// </summary>
	    public Uri ItemLocation { get; private set; }
	}
}
