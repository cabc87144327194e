// Namespace Mivotor.Common.Globalization: attributes that give properties and types display names,
// descriptions and categories from resources, read back by name.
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

        public string CategoryId { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
    public class GlobalizedTypeAttribute : Attribute
    {
        public string ResourceAssemblyName { get; set; }

        public string BaseName { get; set; }

        public string DisplayNameId { get; set; }
    }

    public enum GlobalizedPropertyAttributeType
    {
        /// <summary>The resource id of the display name.</summary>
        DisplayNameId,

        /// <summary>The display name, looked up in the resources the type names.</summary>
        DisplayName,

        /// <summary>The description, looked up in the resources the type names.</summary>
        Description,

        /// <summary>The short name (a column header), looked up in the resources the type names.</summary>
        ShortName,

        /// <summary>The text a field of the property shows by default: its short name.</summary>
        DefaultValue,

        /// <summary>The long name of the property: its display name.</summary>
        LongName,

        /// <summary>The label of the property: its display name.</summary>
        Label,

        /// <summary>The readable name of the property: its display name.</summary>
        ReadableName,

        /// <summary>The localized name of the property: its display name.</summary>
        LocalizedName,

        /// <summary>The name a report gives the value of the property (its type): its display name.</summary>
        TypeNameAlias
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

        /// <summary>Reads the attributes of the properties of the object's type.</summary>
        public GlobalizedPropertyAttributeInfo(object instance)
            : this(instance == null ? throw new ArgumentNullException(nameof(instance)) : instance.GetType())
        {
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

            string id = attributeType == GlobalizedPropertyAttributeType.Description ? attribute.DescriptionId
                : attributeType == GlobalizedPropertyAttributeType.ShortName || attributeType == GlobalizedPropertyAttributeType.DefaultValue ? attribute.ShortNameId ?? attribute.DisplayNameId
                : attribute.DisplayNameId;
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
    /// <summary>
    /// Lists the properties of an object, or of a type handed in as the value, with the display
    /// names their <see cref="GlobalizedPropertyAttribute"/> gives and in the order of their
    /// <see cref="PropertyOrderAttribute"/> (properties without one follow, in declaration order).
    /// </summary>
    public class PropertiesDeluxeTypeConverter : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            Type type = value as Type ?? value?.GetType();
            if (type == null)
            {
                return PropertyDescriptorCollection.Empty;
            }

            PropertyDescriptorCollection properties = value is Type
                ? TypeDescriptor.GetProperties(type, attributes)
                : TypeDescriptor.GetProperties(value, attributes, false);
            var info = new GlobalizedPropertyAttributeInfo(type);
            var result = new System.Collections.Generic.List<PropertyDescriptor>();
            foreach (PropertyDescriptor property in properties)
            {
                string displayName = info.GetPropertyAttributeValue(property.Name, GlobalizedPropertyAttributeType.DisplayName);
                result.Add(displayName == null ? property : new GlobalizedPropertyDescriptor(property, displayName));
            }

            var ordered = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OrderBy(result, property =>
            {
                var order = (PropertyOrderAttribute)property.Attributes[typeof(PropertyOrderAttribute)];
                return order == null ? int.MaxValue : order.Order;
            }));
            return new PropertyDescriptorCollection(ordered, true);
        }

        /// <summary>A property shown under the display name its resources give.</summary>
        private sealed class GlobalizedPropertyDescriptor : PropertyDescriptor
        {
            private readonly PropertyDescriptor m_Inner;
            private readonly string m_DisplayName;

            public GlobalizedPropertyDescriptor(PropertyDescriptor inner, string displayName)
                : base(inner)
            {
                m_Inner = inner;
                m_DisplayName = displayName;
            }

            public override string DisplayName => m_DisplayName;
            public override Type ComponentType => m_Inner.ComponentType;
            public override bool IsReadOnly => m_Inner.IsReadOnly;
            public override Type PropertyType => m_Inner.PropertyType;
            public override bool CanResetValue(object component) => m_Inner.CanResetValue(component);
            public override object GetValue(object component) => m_Inner.GetValue(component);
            public override void ResetValue(object component) => m_Inner.ResetValue(component);
            public override void SetValue(object component, object value) => m_Inner.SetValue(component, value);
            public override bool ShouldSerializeValue(object component) => m_Inner.ShouldSerializeValue(component);
        }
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
