using System;
using System.Collections.Generic;
using System.Resources;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The enumerator mapper class is similar to enumeration items except the text is localized using the ResourceManager.
    /// </summary>
    /// <typeparam name="T">The type.</typeparam>
    public class EnumMapper<T>
    {
        private readonly string m_Name;
        private readonly T m_Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumMapper{T}" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public EnumMapper(string name, T value)
        {
            m_Name  = name;
            m_Value = value;
        }

        /// <summary>
        /// Gets the name of the enum value.
        /// </summary>
        /// <value>The name of the enum value.</value>
        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public T Value
        {
            get
            {
                return m_Value;
            }
        }

        /// <summary>
        /// Converts to string using the ToString implementation of the backing enum.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // ToString shows the raw enum value; the localized text is available from Name.
            return m_Value.ToString();
        }
    }

    /// <summary>
    /// Storage type class for enum mapper items.
    /// </summary>
    /// <typeparam name="T">The enum type.</typeparam>
    public class EnumMapperCollection<T> : List<EnumMapper<T>>
    {
        private readonly ResourceManager m_ResourceManager;

        public EnumMapperCollection()
        {
            // The internal class Enums accomodates all translatable _and_ localized results.
            m_ResourceManager = new ResourceManager("Mivotor.Chromeleon.Data.Interfaces.Resources.Enums", typeof(IDataItem).Assembly);

            // The default constructor lists every member of T in the order Enum.GetValues returns
            // them; T must be an enum or this throws.
            foreach (var item in Enum.GetValues(typeof(T)))
            {
                var mapper = new EnumMapper<T>(GetText(item), (T)item);
                Add(mapper);
            }
        }

        public EnumMapperCollection(IList<T> enumList)
        {
            // The internal class Enums accomodates all translatable _and_ localized results.
            m_ResourceManager = new ResourceManager("Mivotor.Chromeleon.Data.Interfaces.Resources.Enums", typeof(IDataItem).Assembly);
            // Only the given values are listed, in the order given, and duplicates stay.
            foreach (var item in enumList)
            {
                var mapper = new EnumMapper<T>(GetText(item), item);
                Add(mapper);
            }
        }

        private string GetText(object item)
        {
            // An item that is not a defined member gets a null name, which GetString rejects with
            // an exception.
            string name       = Enum.GetName(typeof(T), item);
            string localized  = m_ResourceManager.GetString(name);

            // Without a translation the enum member name itself is shown.
            if (localized == null)
            {
                return name;
            }

            return localized;
        }
    }
}
