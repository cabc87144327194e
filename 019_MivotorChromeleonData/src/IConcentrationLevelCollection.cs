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
		/// Adds a level with the names; the type is ignored (levels take the collection's value type).
		/// </summary>
		new ICustomField Add(string shortName, string longName, Mivotor.Chromeleon.Common.DataTypes.IType valueTypeNumeric);
		/// <summary>
		/// Adds a level with the mapping name and the names.
		/// </summary>
		ICustomField Add(string mappingName, string shortName, string longName);
		/// <summary>
		/// The type of the levels' tolerances.
		/// </summary>
		Mivotor.Chromeleon.Common.DataTypes.ITypeNumeric ToleranceType { get; }
		/// <summary>
		/// The type of the levels' values.
		/// </summary>
		Mivotor.Chromeleon.Common.DataTypes.ITypeNumeric ValueType { get; }
		/// <summary>
		/// Levels in sorted order, not in the order they were added.
		/// </summary>
		IEnumerable<IField> GetSortedLevels();
	}
}
