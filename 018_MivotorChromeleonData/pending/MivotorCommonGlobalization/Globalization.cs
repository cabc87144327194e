// Namespace Mivotor.Common.Globalization is continued by no part in the build: attributes that give
// properties and types display names and descriptions from resources, read back by name.
// 040 holds a copy of the two attributes in its own pending folder; both belong in one lower part.
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace Mivotor.Common.Globalization
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event)]
    public class GlobalizedPropertyAttribute : Attribute
    {
        public string DisplayNameId { get; set; }

        public string DescriptionId { get; set; }

        public string ShortNameId { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
    public class GlobalizedTypeAttribute : Attribute
    {
        public string BaseName { get; set; }
    }

    public enum GlobalizedPropertyAttributeType
    {
        /// <summary>The resource id of the display name.</summary>
        DisplayNameId,

        /// <summary>The display name, looked up in the resources the type names.</summary>
        DisplayName,

        /// <summary>The description, looked up in the resources the type names.</summary>
        Description
    }

    /// <summary>
    /// Reads the GlobalizedProperty attributes of one type's properties.
    /// </summary>
    public class GlobalizedPropertyAttributeInfo
    {
        private readonly Type m_Type;

        public GlobalizedPropertyAttributeInfo(Type type)
        {
            m_Type = type;
        }

        /// <summary>
        /// Returns the id or the localized text the attribute gives the named property; the id itself
        /// where the resources hold no text, null where the property carries no attribute.
        /// </summary>
        public string GetPropertyAttributeValue(string propertyName, GlobalizedPropertyAttributeType attributeType)
        {
            PropertyInfo property = m_Type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            GlobalizedPropertyAttribute attribute = property == null ? null : (GlobalizedPropertyAttribute)Attribute.GetCustomAttribute(property, typeof(GlobalizedPropertyAttribute), true);
            if (attribute == null)
            {
                return null;
            }

            string id = attributeType == GlobalizedPropertyAttributeType.Description ? attribute.DescriptionId : attribute.DisplayNameId;
            if (attributeType == GlobalizedPropertyAttributeType.DisplayNameId || id == null)
            {
                return id;
            }

            GlobalizedTypeAttribute typeAttribute = (GlobalizedTypeAttribute)Attribute.GetCustomAttribute(property.DeclaringType, typeof(GlobalizedTypeAttribute), true)
                                                    ?? (GlobalizedTypeAttribute)Attribute.GetCustomAttribute(m_Type, typeof(GlobalizedTypeAttribute), true);
            if (typeAttribute == null || typeAttribute.BaseName == null)
            {
                return id;
            }

            try
            {
                return new ResourceManager(typeAttribute.BaseName, property.DeclaringType.Assembly).GetString(id) ?? id;
            }
            catch (MissingManifestResourceException)
            {
                return id;
            }
        }
    }

    /// <summary>
    /// Type converter that shows an object's properties in a property grid, expandable.
    /// </summary>
    public class PropertiesDeluxeTypeConverter : ExpandableObjectConverter
    {
    }
}
