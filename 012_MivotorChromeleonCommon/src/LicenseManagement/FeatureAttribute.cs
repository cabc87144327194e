/*
 * Attribute for fields and properties that tags a member with a feature category and a feature
 * type, both fixed at construction and exposed read-only.
 */
using System;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    internal class FeatureAttribute : Attribute
    {
        private readonly FeatureCategory m_FeatureCategory;
        /// <summary>
        /// The constructor always overwrites the Count initializer, and it is the only constructor
        /// the class has.
        /// </summary>
        private readonly FeatureType m_FeatureType = FeatureType.Count;

        public FeatureAttribute(FeatureCategory category, FeatureType type)
        {
            m_FeatureCategory = category;
            m_FeatureType = type;
        }

        public FeatureCategory Category
        {
            get { return m_FeatureCategory; }
        }

        public FeatureType Type
        {
            get { return m_FeatureType; }
        }
    }
}
