using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Provides support for simple access to well known privileged action settings stored in the policies set passed through constructor.
    /// The instance of this class does not cache in and simply reads and write values directly to the policies 
    /// set passed through the constructor.
    /// </summary>
    public class PrivilegedActionsSettings
    {
        /// <summary>
        /// Creates a new instance of <see cref="PrivilegedActionsSettings"/> class which uses a new set of policies.
        /// </summary>
        public PrivilegedActionsSettings() 
        {
            // This instance owns a fresh set that nothing else shares.
            m_PoliciesSet = new PoliciesSet();
        }

        /// <summary>
        /// Creates a new instance of <see cref="PrivilegedActionsSettings"/> class with a specified policies set.
        /// </summary>
        /// <param name="policiesSet"> A set of policies with which this instance will work. </param>
        public PrivilegedActionsSettings(PoliciesSet policiesSet)
        {
            if (policiesSet == null)
            {
                throw new ArgumentNullException("policiesSet");
            }
            // The caller's set is shared, not copied, so changes through this instance show in
            // that set directly.
            m_PoliciesSet = policiesSet;
        }

        /// <summary>
        /// Creates a new instance of <see cref="PrivilegedActionsSettings"/> class which uses a new set of policies.
        /// </summary>
        public PrivilegedActionsSettings(PrivilegedActionsSettings other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }
            // This copies the set, so the new instance is independent of the other one.
            m_PoliciesSet = new PoliciesSet(other.PoliciesSet);
        }

        /// <summary>
        /// Returns a reference to the policies set that this instance uses.
        /// </summary>
        public PoliciesSet PoliciesSet
        {
            get
            {
                return m_PoliciesSet;
            }
        }

        /// <summary>
        /// Gets or sets when organizational units' privileges are overridden.
        /// </summary>
        public bool OrgUnitOverride
        {
            get 
            { 
                return this.PoliciesSet.GetBoolValue(FIELD_ORGUNIT_OVERRIDE, false); 
            }
            set 
            {
                this.PoliciesSet.AddBoolValue(FIELD_ORGUNIT_OVERRIDE, value);
            }
        }

        /// <summary>
        /// Gets or sets the collection of privileged actions comment. Returns <c>null</c> if the policy is not found. 
        /// Setting value to <c>null</c> removes the setting from the set.
        /// </summary>
        public IEnumerable<string> StandardComments
        {
            get
            {
                List<string> result = new List<string>();
                foreach (PoliciesRecord record in m_PoliciesSet.Records)
                {
                    // StartsWith without a comparer is culture-sensitive and case-sensitive;
                    // results follow dictionary order, not the numeric suffix order.
                    if (record.Name.StartsWith(FIELD_PREFIX_STANDARD_COMMENT))
                    {
                        result.Add(record.Value);
                    }
                }
                return result;
            }
            set
            {
                List<String> records = new List<string>();
                // Names are gathered first and removed afterwards, because removing during
                // enumeration of Records would invalidate the enumerator.
                foreach (PoliciesRecord record in m_PoliciesSet.Records)
                {
                    if (record.Name.StartsWith(FIELD_PREFIX_STANDARD_COMMENT))
                    {
                        records.Add(record.Name);
                    }
                }
                foreach (String record in records)
                {
                    m_PoliciesSet.RemoveRecord(record);
                }
                // Existing comments are always cleared first, so null leaves no comments and an
                // empty getter result rather than null.
                if (value == null)
                {
                    return;
                }
                int index = 1;
                foreach (string comment in value)
                {
                    // Comments are numbered from 1, e.g. three comments become "Standard
                    // Comment/1" to "Standard Comment/3".
                    m_PoliciesSet.AddStringValue(
                        string.Format(
                            System.Globalization.CultureInfo.InvariantCulture, 
                            "{0}{1}", 
                            FIELD_PREFIX_STANDARD_COMMENT,
                            index++),
                        comment);
                }
            }
        }

        /// <summary>
        /// Gets hash code of this instance.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = OrgUnitOverride ? 1 : 0;
            foreach (String comment in this.StandardComments)
            {
                // XOR makes the hash independent of order, matching Equals, which sorts before
                // comparing; two equal comments cancel each other.
                hash = hash ^ comment.GetHashCode();
            }
            return hash;
        }

        /// <summary>
        /// Determines if this instance is equal to the specified object.
        /// </summary>
        /// <param name="obj">
        /// An object to compare.
        /// </param>
        /// <returns>
        /// <c>true</c> if this object is equal to the given object; <c>false</c> otherwise.
        /// </returns>
        public override bool Equals(object obj)
        {
            PrivilegedActionsSettings other = obj as PrivilegedActionsSettings;
            if (other == null)
            {
                return false;
            }
            if (this.OrgUnitOverride != other.OrgUnitOverride)
            {
                return false;
            }
            List<String> comments1 = new List<string>(this.StandardComments);
            List<String> comments2 = new List<string>(other.StandardComments);
            int count = comments1.Count;
            if (count != comments2.Count)
            {
                return false;
            }

            // Both lists are sorted so the comparison ignores the order records come back in.
            comments1.Sort(StringComparer.InvariantCulture); 
            comments2.Sort(StringComparer.InvariantCulture);
            for (int i = 0; i < count; i++)
            {
                if (comments1[i] != comments2[i])
                {
                    return false;
                }
            }
            return true;
        }

        private PoliciesSet m_PoliciesSet;

        private const string FIELD_ORGUNIT_OVERRIDE = "OrgUnit Override";

        private const string FIELD_PREFIX_STANDARD_COMMENT = "Standard Comment/";
    }
}
