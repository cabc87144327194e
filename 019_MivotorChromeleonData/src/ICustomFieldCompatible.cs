/*
 * Marks types that carry a collection of custom field values.
 */
namespace Mivotor.Chromeleon.Data
{
	public interface ICustomFieldCompatible
	{
		ICustomFieldValueCollection CustomFieldValues { get; }
	}
}
