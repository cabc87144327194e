// Namespaces of this assembly that files import but use no type of yet; a using directive needs
// the namespace to hold a type.
namespace Mivotor.Common.Serialization.ObjectReferencing
{
	internal static class NamespaceMarker
	{
	}
}

namespace Mivotor.Common.Serialization.Utilities
{
	internal static class NamespaceMarker
	{
	}
}
