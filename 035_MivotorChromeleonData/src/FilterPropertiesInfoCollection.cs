/*
 * A list of filter property entries that can write itself in formatted form, one entry after
 * another under the same name, and can feed itself to a hash. Both walk the list in order, so the
 * same entries in another order give different output and a different hash. An empty list writes
 * nothing.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    public class FilterPropertiesInfoCollection : List<FilterPropertiesInfoEntry>, ICmFormattedSerializable, IHashable
    {
        #region Constants
        private const string PropertyFilterPropertiesInfoEntry = "FilterPropertiesInfoEntry";
        #endregion

        #region IICSerializability
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            foreach (FilterPropertiesInfoEntry fpie in this)
            {
                target.WriteObject(PropertyFilterPropertiesInfoEntry, fpie);
            }
        }
        #endregion

        #region IHashable

        /// <summary>
        /// Provides an identifier for the type. It is intended for use in hashing.
        /// </summary>
        /// <param name="writer"></param>
        public void AddToHash(IHashWriter writer)
        {
            foreach (FilterPropertiesInfoEntry fpie in this)
            {
                writer.WriteObject(fpie);
            }
        }

        #endregion
    }
}
