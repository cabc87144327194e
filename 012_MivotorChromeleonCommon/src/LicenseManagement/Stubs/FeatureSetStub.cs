/*
 * Implements IFeatureSet over a plain list of license ids, with shared Full and Empty instances.
 */
using System;
using System.Collections.Generic;


namespace Mivotor.Chromeleon.Common.LicenseManagement.Stubs
{
    public class FeatureSetStub : IFeatureSet
    {
        /// <summary>
        /// Full holds every known client feature id.
        /// </summary>
        public static FeatureSetStub Full = new FeatureSetStub(LicenseFeatures.GetKnownFeatureIds(FeatureCategory.ClientFeature));
        public static FeatureSetStub Empty = new FeatureSetStub();
        private List<string> m_LicenseIds = new List<string>();
        public FeatureSetStub(IEnumerable<string> licenseIds)
        {
            m_LicenseIds = new List<string>(licenseIds);
        }

        private FeatureSetStub()
        {
            m_LicenseIds = new List<string>();
        }

        #region IFeatureSet Members

        public bool Equals(LicenseFlagAssignments assignments)
        {
            // Reports false for every argument.
            return false;
        }

        public IEnumerable<string> LicenseIds
        {
            get { return m_LicenseIds; }
        }

        public int this[string licenseId]
        {
            // Gives the id's position in the list, or -1 when absent; for ids "a" and "b", "b"
            // gives 1.
            get { return m_LicenseIds.IndexOf(licenseId); }
        }
        #endregion
    }
}
