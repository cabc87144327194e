using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Implementation is specific to data access layer
	/// </summary>
	internal interface ISupportPropertyQuery
	{
		/// <summary>
		/// Obtain a list of distinct values
		/// </summary>
		/// <param name="shortName"> Short name of the custom field </param>
		/// <param name="dataType"> Data type (must match with DB data type) </param>
		/// <returns> list of  ICustomFieldValueInfo</returns>
		IEnumerable<ICustomFieldValueInfo> GetCustomFieldValueInfos(string shortName, ValueTypeId dataType);

		/// <summary>
		/// Obtain all custom fields´ info of this data vault
		/// </summary>
		IEnumerable<ICustomFieldInfo> GetCustomFieldInfos();

		/// <summary>
		/// Obtain all custom fields and there data types of this data vault
		/// </summary>
		IEnumerable<KeyValuePair<string, ValueTypeId>> GetCustomFields();

		/// <summary>
		/// Obtain the values of one property
		/// </summary>
		/// <param name="property"> The data vault property </param>
		/// <param name="distinct"> Whether only distinct values are returned </param>
		/// <returns> A collection of values </returns>
		IEnumerable<object> GetPropertyValues(ISqlQueryProperty property, bool distinct);

	}
}
