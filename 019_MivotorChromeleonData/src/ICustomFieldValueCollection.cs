/*
 * An enumerable set of custom field values looked up by mapping name or short name. It offers a
 * Try lookup, a count, sorted levels and a value-changed event.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	public interface ICustomFieldValueCollection: IEnumerable<ICustomFieldValue>
	{
		event PropertyChangedEventHandler CustomFieldValueChanged;
		ICustomFieldValue GetByMappingName(string mappingName);
		ICustomFieldValue GetByShortName(string shortName);
		bool TryGetByShortName(string shortName, out ICustomFieldValue value);
		int Count { get; }
		bool ContainsMappingName(string mappingName);
		bool ContainsShortName(string shortName);
		IEnumerable<ICustomFieldValue> GetSortedLevels();
	}
}
