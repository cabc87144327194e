using System.Collections.Generic;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Extended interface for import framework.
	/// </summary>
	public interface ISupportAdditionalValues
	{
		/// <summary>
		/// Adds the additional value.
		/// </summary>
		/// <param name="category">The category.</param>
		/// <param name="formulaId">ID of the custom field.</param>
		/// <param name="value">The value.</param>
		void AddAdditionalValue(ImportCategory category, string formulaId, object value);

		/// <summary>
		/// Gets the additional value.
		/// </summary>
		/// <param name="category">The category.</param>
		/// <param name="formulaId">ID of the custom field.</param>
		/// <returns></returns>
		object GetAdditionalValue(ImportCategory category, string formulaId);

		/// <summary>
		/// Gets the additional values contained for the specified category.
		/// </summary>
		/// <param name="category">The category.</param>
		/// <returns></returns>
		IEnumerable<IAdditionalValue> GetAdditionalValues(ImportCategory category);
	}
}
