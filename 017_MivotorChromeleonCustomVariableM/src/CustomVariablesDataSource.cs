/*
 * Bundles five independently settable values for one custom field; nothing validates or links
 * them.
 */
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.CustomVariableManager
{
	class CustomVariablesDataSource
	{
		public string ShortName
		{
			get; set;
		}
		public string LongName
		{
			get; set;
		}
		public string ValueType
		{
			get; set;
		}
		public CustomFieldContext Context
		{
			get; set;
		}
		/// <summary>
		/// Assigning this does not update the name, type or context properties.
		/// </summary>
		public ICustomField Field
		{
			get; set;
		}
	}
}
