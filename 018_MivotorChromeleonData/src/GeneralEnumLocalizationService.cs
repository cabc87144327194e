using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The <see cref="GeneralEnumLocalizationService" /> class is an <see cref="ILocalizationService"/>
    /// for localizations on basis of general enums. It indicates that there is no localization 
    /// service necessary and the enums values will be applied in their "normal" way.
    /// </summary>
    internal class GeneralEnumLocalizationService : ILocalizationService
    {
        private Type m_EnumType;
        private TypeConverter m_Converter;


        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralEnumLocalizationService" /> class.
        /// </summary>
        /// <param name="enumType">Type of the enum.</param>
        public GeneralEnumLocalizationService(Type enumType)
        {
            if (enumType == null)
            {
                throw new ArgumentNullException("enumType");
            }

            m_EnumType = enumType;
        }


        /// <summary>
        /// The converter is created on first use and then cached for the life of this instance.
        /// </summary>
        private TypeConverter Converter
        {
            get
            {
                if (m_Converter == null)
                {
                    m_Converter = TypeDescriptor.GetConverter(m_EnumType);
                }
                return m_Converter;
            }
        }


        #region ILocalizationService Members

        /// <summary>
        /// Gets the relevant keys for the given localized value.
        /// </summary>
        /// <param name="localizedValue">The localized value.</param>
        public IList<string> GetKeys(string localizedValue)
        {
            var keys = new List<string>();

            try
            {
                // A string that cannot be converted throws; the catch turns any failure into an
                // empty key list rather than an exception.
                object result = Converter.ConvertFromString(localizedValue);
                if (result != null)
                {
                    // The key returned is the enum member name; a numeric string may convert to a
                    // value with no name, which gives a null entry here.
                    keys.Add(System.Enum.GetName(m_EnumType, result));
                }
            }
            catch
            {
                keys.Clear();
            }

            return keys;
        }

        /// <summary>
        /// Gets the localized string for the given key.
        /// </summary>
        /// <param name="key">The key.</param>
        public string GetLocalizedString(string key)
        {
            object result;
            // Keys that do not parse give an empty string instead of throwing, so callers cannot
            // tell an unknown key from an empty display string.
            if (!EnumHelper.TryParse(key, m_EnumType, out result))
            {
                return string.Empty;
            }

            return Converter.ConvertToString(result);
        }

        /// <summary>
        /// Gets the unique Identifier.
        /// </summary>
        /// <value>The unique identifier.</value>
        public string Identifier
        {
            get
            {
                // This fixed identifier is the same for every enum type, so instances for
                // different enums cannot be told apart by Identifier.
                return "GeneralEnumLocalizationService";
            }
        }

        #endregion
    }
}
