// Namespace Mivotor.Common.Globalization is continued by no part below its users: attributes that give
// properties and types display names, descriptions and categories from resources.
using System;

namespace Mivotor.Common.Globalization
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event)]
    public class GlobalizedPropertyAttribute : Attribute
    {
        public string DisplayNameId { get; set; }

        public string DescriptionId { get; set; }

        public string CategoryId { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
    public class GlobalizedTypeAttribute : Attribute
    {
        public string ResourceAssemblyName { get; set; }

        public string BaseName { get; set; }

        public string DisplayNameId { get; set; }
    }

    /// <summary>
    /// Names a public static method of the type, taking a PropertyAttributes, that sets how the
    /// property is shown (browsable or not) in the property grid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class PropertyAttributesProviderAttribute : Attribute
    {
        public PropertyAttributesProviderAttribute(string methodName)
        {
            MethodName = methodName;
        }

        public string MethodName { get; private set; }
    }

    public class PropertyAttributes
    {
        public bool IsBrowsable { get; set; }
    }
}
