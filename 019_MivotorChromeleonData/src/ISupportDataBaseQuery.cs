using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Adapter to access the query functionality on custom field values.
	/// </summary>
	public interface ISupportDataBaseQuery
	{
		/// <summary>
		/// Get custom field value information objects which actual contain desired value.
		/// </summary>
		/// <param name="type">The target item type of a query.</param>
		/// <param name="shortName">The short name of the custom fields to be included.
		/// Specify "*" to include any name. If not specified, no name filter is applied. Specify empty value to search for field with empty name.</param>
		/// <param name="dataType">Custom field value data type</param>
		/// <returns>DataBaseQueryCustomFieldValueInfos</returns>
		IEnumerable<ICustomFieldValueInfo> GetCustomFieldValueInfos(QueryableType type, string shortName, ValueTypeId dataType);

		/// <summary>
		/// Get infos of all query-able custom fields which are accessible by custom field(values).
		/// </summary>
		/// <param name="type">The target item type of a query.</param>
		/// <returns>IEnumerable of DataBaseQueryCustomFieldInfo</returns>
		IEnumerable<ICustomFieldInfo> GetCustomFieldInfos(QueryableType type);

		/// <summary>
		/// Get all available custom fields of type for given query
		/// </summary>
		/// <param name="type">itemType</param>
		/// <returns>list of short name/datatype-pairs</returns>
		IEnumerable<KeyValuePair<string, ValueTypeId>> GetCustomFields(QueryableType type);

		/// <summary>
		/// Obtains custom field for update operator
		/// </summary>
		/// <param name="info">custom field info</param>
		/// <returns>Matching CustomField</returns>
		/// <returns>To update queried items, the matching custom field id is needed</returns>		
		ICustomField GetCustomField(ICustomFieldInfo info);

		/// <summary>
		/// Obtains custom field for update operator
		/// </summary>
		/// <param name="itemType">item type</param>
		/// <param name="shortName">short name</param>
		/// <param name="dataType">data type</param>
		/// <returns>Matching CustomField</returns>
		/// <exception cref="InvalidOperationException">
		/// when more than one field matches the search pattern
		/// </exception>
		/// <remarks>
		/// To update queried items, the matching custom field id is needed
		/// </remarks>
		ICustomField GetCustomField(QueryableType itemType, String shortName, ValueTypeId dataType);

		/// <summary>
		/// Get property values
		/// </summary>
		/// <param name="property">Item Property</param>
		/// <param name="type">item type</param>
		/// <param name="distinct">only distinct values</param>
		/// <returns>Property values</returns>
		IEnumerable<Object> GetPropertyValues(ISqlQueryProperty property, QueryableType type, bool distinct);

		/// <summary>
		/// Gets the property per an id.
		/// </summary>
		/// <param name="propertyId">The property ID.</param>
		/// <param name="type">The item type.</param>
		/// <returns>The property.</returns>
		ISqlQueryProperty GetProperty(String propertyId, QueryableType type);

		/// <summary>
		/// Executes a query for a given data item.
		/// </summary>
		/// <param name="dataItem">DataItem.</param>
		/// <returns>Items</returns>
		IEnumerable<IDataItem> ExecuteQuery(IInjectionQueryDataItem dataItem);

		/// <summary>
		/// Get wrappers for all supported properties per a query item type.
		/// </summary>
		/// <param name="type">The target item type of a query.</param>
		/// <returns>Property infos.</returns>
		IEnumerable<ISqlQueryProperty> GetProperties(QueryableType type);

		/// <summary>
		/// Gets the type of the given item property.
		/// </summary>
		/// <param name="propertyId">Identifier of the property</param>
		/// <returns>Property type</returns>
		IType GetPropertyType(String propertyId);
	}
}
