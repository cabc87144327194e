using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Custom fields holding concentration levels.
	/// </summary>
	public interface IConcentrationLevelCollection : ICustomFieldCollection
	{
		/// <summary>
		/// Adds a level; without names, names are given automatically.
		/// </summary>
		ICustomField Add();
		ICustomField Add(string shortName, string longName);
		/// <summary>
		/// Levels in sorted order, not in the order they were added.
		/// </summary>
		IEnumerable<IField> GetSortedLevels();
	}
}
