using System;
using System.Data;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// A queryable property and its database column, which can differ per schema version.
	/// </summary>
	public interface ISqlQueryProperty
	{
		/// <summary>
		/// Stable key used by ISupportDataBaseQuery.GetProperty to look up the property.
		/// </summary>
		string Identifier { get; }

		/// <summary>
		/// Name shown to users; unlike Identifier, not for lookups.
		/// </summary>
		string DisplayName { get; }

		/// <summary>
		/// Null, if value type unknown.
		/// </summary>
		Type PropertyType { get; }

		/// <summary>
		/// Returns the column matching the given schema version.
		/// Throws exception if no column found with the given version.
		/// </summary>
		/// <param name="schemaVersion">
		/// Desired schema version, e.g. Chromeleon.InstrumentControl.Version
		/// </param>
		DataColumn GetColumn(Version schemaVersion);

		/// <summary>
		/// Returns whether a column matching the given schema version was found.
		/// </summary>
		/// <param name="schemaVersion">
		/// Desired schema version, e.g. Chromeleon.InstrumentControl.Version
		/// </param>
		/// <param name="column">The column or null if not found.</param>
		bool TryGetColumn(Version schemaVersion, out DataColumn column);

		/// <summary>
		/// Returns an property accessor which operates on this property.
		/// </summary>
		IPropertyAccessor PropertyAccessor { get; }
	}
}
