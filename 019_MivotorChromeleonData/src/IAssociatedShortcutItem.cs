namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Common members of items linked into another item, either as a copy or as a shortcut.
	/// </summary>
	public interface IAssociatedShortcutItem
	{
		/// <summary>
		/// Gets the file name of a shortcut item.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// True when the item is only referenced as a shortcut rather than held as a copy.
		/// </summary>
		bool Shortcut { get; }

		/// <summary>
		/// False when the linked item cannot be found, for example a shortcut whose target is gone.
		/// </summary>
		bool Exists { get; }

		/// <summary>
		/// Gets the type of the a shortcut item.
		/// </summary>
		ShortcutType Type { get; }
	}
}
