/*
 * Choices for filtering data vaults: all, local ones, or favorites.
 */
using System.ComponentModel;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
	public enum DataVaultFilterOption : int
	{
		/// <summary>
		/// Value 0 marks an unset option, hidden from property grids.
		/// </summary>
		[Browsable(false)]
		UnknownEnumValue = default(int),
		All,
		Locals,
		Favorites
	}
}
