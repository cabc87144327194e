/*
 * Names a custom field three ways and identifies its value type.
 */
namespace Mivotor.Chromeleon.Data
{
	public interface ICustomFieldInfo
	{
		string MappingName { get; }
		string ShortName { get; }
		string LongName { get; }
		string TypeCollectionId { get; }
		ValueTypeId TypeId { get; }
	}
}
