using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The value types that custom fields and custom values are stored with: each type definition
    /// class and the id its values are stored under.
    /// </summary>
    internal sealed class ValueTypeCollection
    {
        /// <summary>
        /// The value types the data vault stores.
        /// </summary>
        internal static readonly ValueTypeCollection KnownTypes = new ValueTypeCollection(
            new ValueTypeInfo(ValueTypeId.TypeNumeric, typeof(TypeNumeric)),
            new ValueTypeInfo(ValueTypeId.TypeString, typeof(TypeString)),
            new ValueTypeInfo(ValueTypeId.TypeDateTime, typeof(TypeDateTime)),
            new ValueTypeInfo(ValueTypeId.TypeNumericRange, typeof(TypeNumericRange)),
            new ValueTypeInfo(ValueTypeId.TypeDateTimeOffset, typeof(TypeDateTimeOffset)));

        private readonly IList<ValueTypeInfo> m_Types;

        private ValueTypeCollection(params ValueTypeInfo[] types)
        {
            m_Types = types;
        }

        /// <summary>
        /// The value type stored under <paramref name="id"/>.
        /// </summary>
        /// <exception cref="KeyNotFoundException">No value type has the id.</exception>
        internal ValueTypeInfo this[ValueTypeId id]
        {
            get
            {
                ValueTypeInfo info = m_Types.FirstOrDefault(type => type.ValueTypeId == id);
                if (info == null)
                {
                    throw new KeyNotFoundException(id.ToString());
                }
                return info;
            }
        }

        /// <summary>
        /// The value type of a type definition class (or of a class derived from one).
        /// </summary>
        /// <exception cref="KeyNotFoundException">The class is no known value type.</exception>
        internal ValueTypeInfo this[Type classType]
        {
            get
            {
                ValueTypeInfo info = m_Types.FirstOrDefault(type => type.ClassType == classType)
                    ?? m_Types.FirstOrDefault(type => type.ClassType.IsAssignableFrom(classType));
                if (info == null)
                {
                    throw new KeyNotFoundException(classType == null ? "null" : classType.FullName);
                }
                return info;
            }
        }
    }

    /// <summary>
    /// A value type: its id in the data vault and its type definition class.
    /// </summary>
    internal sealed class ValueTypeInfo
    {
        internal ValueTypeInfo(ValueTypeId valueTypeId, Type classType)
        {
            ValueTypeId = valueTypeId;
            ClassType = classType;
        }

        internal ValueTypeId ValueTypeId { get; private set; }

        internal Type ClassType { get; private set; }
    }
}
