using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>The class of the values of a stored value type (see <see cref="ValueTypeId"/>).</summary>
    public class ValueTypeInfo
    {
        public ValueTypeInfo(ValueTypeId valueTypeId, Type classType)
        {
            ValueTypeId = valueTypeId;
            ClassType = classType;
        }

        public ValueTypeId ValueTypeId { get; private set; }

        /// <summary>The type class (e.g. <see cref="TypeNumeric"/>); object for mixed types, null for none.</summary>
        public Type ClassType { get; private set; }
    }

    /// <summary>
    /// The value types a data vault stores, found by their id or by their type class; a mix of classes is
    /// stored as <see cref="ValueTypeId.Object"/>.
    /// </summary>
    public class ValueTypeCollection
    {
        private static readonly ValueTypeCollection s_KnownTypes = new ValueTypeCollection(
            new ValueTypeInfo(ValueTypeId.None, null),
            new ValueTypeInfo(ValueTypeId.Object, typeof(object)),
            new ValueTypeInfo(ValueTypeId.TypeNumeric, typeof(TypeNumeric)),
            new ValueTypeInfo(ValueTypeId.TypeString, typeof(TypeString)),
            new ValueTypeInfo(ValueTypeId.TypeDateTime, typeof(TypeDateTime)),
            new ValueTypeInfo(ValueTypeId.TypeNumericRange, typeof(TypeNumericRange)),
            new ValueTypeInfo(ValueTypeId.TypeDateTimeOffset, typeof(TypeDateTimeOffset)));

        private readonly List<ValueTypeInfo> m_Types;

        private ValueTypeCollection(params ValueTypeInfo[] types)
        {
            m_Types = types.ToList();
        }

        public static ValueTypeCollection KnownTypes => s_KnownTypes;

        /// <summary>The value type of the id; throws KeyNotFoundException for an unknown id.</summary>
        public ValueTypeInfo this[ValueTypeId valueTypeId]
        {
            get
            {
                var info = m_Types.FirstOrDefault(type => type.ValueTypeId == valueTypeId);
                if (info == null)
                    throw new KeyNotFoundException(valueTypeId.ToString());
                return info;
            }
        }

        /// <summary>The value type of the type class (null: no type); throws KeyNotFoundException for an unknown class.</summary>
        public ValueTypeInfo this[Type classType]
        {
            get
            {
                var info = m_Types.FirstOrDefault(type => type.ClassType == classType);
                if (info == null)
                    throw new KeyNotFoundException(classType.FullName);
                return info;
            }
        }
    }
}
