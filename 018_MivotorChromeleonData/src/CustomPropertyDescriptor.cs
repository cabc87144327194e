/*
 * Wraps a property descriptor so a bound list can show it under another name, optionally as
 * another type, and can show the properties of its value as further columns. GetChildProperties
 * builds one descriptor per property of PropertyType and gives each this descriptor as its parent.
 * Every read, write, reset and serialize check then finds the owning object through GetOwner,
 * which calls the parent's GetValue, so a grandchild reaches its value in two hops. A null owner
 * anywhere along that chain makes reads return null and writes do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A property of a bound list column under a flattened name ("Amount_Unit"): it reads and writes
    /// through the wrapped property and, for a child property, through its parent first. With an
    /// implementation type the property binds against that class instead of the declared type.
    /// </summary>
    public class CustomPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// The descriptor that really reads and writes the value; for a child it is applied to the
        /// parent's value, not to the row.
        /// </summary>
        private readonly PropertyDescriptor m_Inner;
        /// <summary>
        /// When set, it replaces the declared type in PropertyType, and so also decides which child
        /// properties GetChildProperties finds.
        /// </summary>
        private readonly Type m_ImplementationType;
        /// <summary>
        /// Null for a top-level column; for a child, the descriptor whose value owns this property.
        /// </summary>
        private readonly PropertyDescriptor m_Parent;

        public CustomPropertyDescriptor(PropertyDescriptor inner, string name)
            : this(inner, name, null, null)
        {
        }

        public CustomPropertyDescriptor(PropertyDescriptor inner, string name, Type implementationType)
            : this(inner, name, implementationType, null)
        {
        }

        /// <summary>
        /// Only GetChildProperties passes a parent, so descriptors made through the public
        /// constructors are always top-level.
        /// </summary>
        private CustomPropertyDescriptor(PropertyDescriptor inner, string name, Type implementationType, PropertyDescriptor parent)
            : base(name, GetAttributes(inner))
        {
            m_Inner = inner;
            m_ImplementationType = implementationType;
            m_Parent = parent;
        }

        /// <summary>
        /// Runs before the base constructor stores the attributes, so a null inner fails here with
        /// ArgumentNullException; the copy gives the renamed descriptor the inner's attributes.
        /// </summary>
        private static Attribute[] GetAttributes(PropertyDescriptor inner)
        {
            if (inner == null)
            {
                throw new ArgumentNullException("inner");
            }
            var attributes = new Attribute[inner.Attributes.Count];
            inner.Attributes.CopyTo(attributes, 0);
            return attributes;
        }

        public override Type ComponentType
        {
            // A child asks its parent, which asks its own parent, so every level reports the row
            // type of the top-level column.
            get { return m_Parent != null ? m_Parent.ComponentType : m_Inner.ComponentType; }
        }

        public override Type PropertyType
        {
            get { return m_ImplementationType ?? m_Inner.PropertyType; }
        }

        public override bool IsReadOnly
        {
            get { return m_Inner.IsReadOnly; }
        }

        public override string DisplayName
        {
            get { return m_Inner.DisplayName; }
        }

        /// <summary>
        /// The properties of the value's type (the implementation type when given), each reading
        /// through this property.
        /// </summary>
        public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
        {
            // Without a filter all properties of the type are listed; with one, only those that
            // carry the given attributes. The instance is ignored, so the children depend on the
            // type alone.
            PropertyDescriptorCollection properties = filter == null
                ? TypeDescriptor.GetProperties(PropertyType)
                : TypeDescriptor.GetProperties(PropertyType, filter);
            var children = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor property in properties)
            {
                // Children never get an implementation type, so their own children use the
                // declared property types.
                children.Add(new CustomPropertyDescriptor(property, property.Name, null, this));
            }
            return new PropertyDescriptorCollection(children.ToArray());
        }

        public override object GetValue(object component)
        {
            object owner = GetOwner(component);
            return owner == null ? null : m_Inner.GetValue(owner);
        }

        public override void SetValue(object component, object value)
        {
            object owner = GetOwner(component);
            if (owner != null)
            {
                m_Inner.SetValue(owner, value);
                // The event is raised with the row component rather than the owner, so listeners
                // on the row also learn of a nested change.
                OnValueChanged(component, EventArgs.Empty);
            }
        }

        public override bool CanResetValue(object component)
        {
            object owner = GetOwner(component);
            return owner != null && m_Inner.CanResetValue(owner);
        }

        public override void ResetValue(object component)
        {
            object owner = GetOwner(component);
            if (owner != null)
            {
                m_Inner.ResetValue(owner);
            }
        }

        public override bool ShouldSerializeValue(object component)
        {
            object owner = GetOwner(component);
            return owner != null && m_Inner.ShouldSerializeValue(owner);
        }

        private object GetOwner(object component)
        {
            // Example: for a column Amount_Unit the component is the row, m_Parent.GetValue(row)
            // returns the Amount object, and m_Inner then reads Unit from that object.
            return m_Parent == null || component == null ? component : m_Parent.GetValue(component);
        }
    }
}
