/*
 * Wraps a table of license flag assignments that maps each license id to a count, and exposes it
 * read-only through IFeatureSet as a list of ids and an indexer. Constructors build the table by
 * adopting a given table, by summing a fixed and a floating set for each known feature id, by
 * combining two assignment tables, by starting from the empty layout, or by copying another set id
 * by id. Equality compares id by id, either against another IFeatureSet or against a raw
 * assignment table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class FeatureSet : IFeatureSet, ICmExtensibleDataObject
    {
        [CmDataMember]
        private readonly LicenseFlagAssignments m_Assignments;

        private static List<Type> s_KnownTypeList;

        public FeatureSet(LicenseFlagAssignments assignments)
        {
            // The table is adopted by reference, so the caller's table and this set share one
            // object.
            m_Assignments = assignments;
        }

        public FeatureSet(IFeatureSet floatingLicense, IFeatureSet fixedLicense)
        {
            m_Assignments = new LicenseFlagAssignments();
            foreach (var id in LicenseFeatures.GetKnownFeatureIds())
            {
                // Walks every known feature id, not only those present in either input, and adds
                // the counts: 2 fixed plus 3 floating gives 5.
                m_Assignments[id] = fixedLicense[id] + floatingLicense[id];
            }
        }

        public FeatureSet(LicenseFlagAssignments floatingLicense, LicenseFlagAssignments fixedLicense)
        {
            m_Assignments = new LicenseFlagAssignments(floatingLicense, fixedLicense);
        }

        public FeatureSet()
        {
            m_Assignments = LicenseFeatures.CreateEmptyLicenseFlagAssignments();
        }

        internal FeatureSet(IFeatureSet other)
        {
            m_Assignments = new LicenseFlagAssignments();
            // Copies only the ids the source reports, so the copy has the same ids and counts as
            // the source.
            foreach (var id in other.LicenseIds)
            {
                m_Assignments[id] = other[id];
            }
        }

        public IEnumerable<string> LicenseIds
        {
            get { return m_Assignments.LicenseIds; }
        }

        public int this[string licenseId]
        {
            get { return m_Assignments[licenseId]; }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            IFeatureSet other = obj as IFeatureSet;
            if (other == null)
            {
                return false;
            }

            // Check for the same reference.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Compare number of assignments.
            if (other.LicenseIds.Count() != LicenseIds.Count())
            {
                return false;
            }

            // Compare each license assignment.
            foreach (var id in other.LicenseIds)
            {
                if (other[id] != this[id])
                {
                    return false;
                }
            }

            return true;
        }

        public bool Equals(LicenseFlagAssignments assignments)
        {
            return (assignments != null)
                && LicenseIds.Count() == assignments.LicenseIds.Count()
                && assignments.LicenseIds.All(id => this[id] == assignments[id]);
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof(LicenseFlagAssignments)
                };
            }

            return s_KnownTypeList;
        }

        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion
    }
}
