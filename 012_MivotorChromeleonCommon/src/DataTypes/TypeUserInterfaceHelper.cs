using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    /// <summary>
    /// How an editor shows the values of a type: a numeric type without a range and a text type that
    /// name their values are edited from the list of those names; other types are typed in.
    /// </summary>
    public class TypeUserInterfaceHelper
    {
        private readonly IType m_Type;

        public TypeUserInterfaceHelper(IType type)
        {
            m_Type = type;
        }

        /// <summary>The values are chosen from a list of names.</summary>
        public bool UseChoiceList
        {
            get
            {
                var numeric = m_Type as ITypeNumeric;
                if (numeric != null)
                    return numeric.Range == null && numeric.DiscreteValues.Count > 0;
                var text = m_Type as ITypeString;
                return text != null && text.DiscreteValues.Count > 0;
            }
        }

        /// <summary>The values are typed in (the type does not restrict them to a list of names).</summary>
        public bool UseTypeInEditor
        {
            get { return !UseChoiceList; }
        }

        /// <summary>The names of the values, as the type writes them with the format info.</summary>
        public IList<string> GetChoiceList(IFormatProvider formatInfo)
        {
            var numeric = m_Type as TypeNumeric;
            if (numeric != null)
                return numeric.DiscreteValues.Select(value => numeric.Format(value.Value, formatInfo)).ToList();
            var text = m_Type as ITypeString;
            if (text != null)
                return text.DiscreteValues.Select(value => text.DiscreteValues.GetDisplayName(value)).ToList();
            return new List<string>();
        }
    }

    public static class TypeUserInterfaceExtensions
    {
        extension(IType type)
        {
            /// <summary>How an editor shows the values of the type.</summary>
            public TypeUserInterfaceHelper UserInterfaceHelper => type is ITypeNumeric numeric ? new TypeNumericUserInterfaceHelper(numeric) : new TypeUserInterfaceHelper(type);
        }
    }
}
