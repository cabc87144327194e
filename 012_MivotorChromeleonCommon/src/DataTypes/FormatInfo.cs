using System;
using System.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    /// <summary>
    /// How values are written and read: in the current culture or culture independent (values stored
    /// as text, formulas kept in their invariant form), and whether named values are written by their
    /// names or by their numbers. The kinds of values add their own settings (numbers their units).
    /// </summary>
    [CmDataContract]
    public class FormatInfo : IFormatProvider, ICloneable
    {
        /// <summary>Culture-independent text, shared: clone it before changing it.</summary>
        public static readonly FormatInfo InvariantCultureFormat = new FormatInfo(CultureInfo.InvariantCulture);

        [CmDataMember(MemberName = "CultureInvariant")]
        private bool m_CultureInvariant;

        [CmDataMember(MemberName = "UseNames")]
        private bool m_UseNames = true;

        [CmDataMember(MemberName = "UseUnits")]
        private bool m_UseUnits;

        /// <summary>The culture given; null for the current culture at the time of use.</summary>
        private CultureInfo m_Culture;

        /// <summary>The current culture (at the time of use), named values by their names.</summary>
        public FormatInfo()
        {
        }

        /// <summary>The current culture (at the time of use), numbers with or without the unit of their type.</summary>
        public FormatInfo(bool useUnits)
        {
            m_UseUnits = useUnits;
        }

        /// <summary>A format with the settings of <paramref name="format"/>.</summary>
        public FormatInfo(FormatInfo format)
        {
            m_CultureInvariant = format.m_CultureInvariant;
            m_UseNames = format.m_UseNames;
            m_UseUnits = format.m_UseUnits;
            m_Culture = format.m_Culture;
        }

        public FormatInfo(CultureInfo culture)
        {
            m_Culture = culture;
            m_CultureInvariant = culture != null && culture.Equals(CultureInfo.InvariantCulture);
        }

        /// <summary>A format of the current culture (a new one each time).</summary>
        public static FormatInfo DefaultFormat => new FormatInfo();

        /// <summary>The format a provider stands for: itself where it is a format, else one of its culture (or the current one).</summary>
        public static FormatInfo From(IFormatProvider provider)
        {
            return provider as FormatInfo ?? (provider is CultureInfo ? new FormatInfo((CultureInfo)provider) : DefaultFormat);
        }

        public bool CultureInvariant
        {
            get { return m_CultureInvariant; }
            set { m_CultureInvariant = value; }
        }

        /// <summary>Named values (discrete values of a type) are written by their names, otherwise by their values.</summary>
        public bool UseNames
        {
            get { return m_UseNames; }
            set { m_UseNames = value; }
        }

        /// <summary>Numbers are written with the unit of their type.</summary>
        public bool UseUnits
        {
            get { return m_UseUnits; }
            set { m_UseUnits = value; }
        }

        public CultureInfo Culture
        {
            get { return m_CultureInvariant ? CultureInfo.InvariantCulture : m_Culture ?? CultureInfo.CurrentCulture; }
        }

        public object GetFormat(Type formatType)
        {
            return Culture.GetFormat(formatType);
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }
}
