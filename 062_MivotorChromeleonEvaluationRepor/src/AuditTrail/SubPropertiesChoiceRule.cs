/*
 * Recognizes a group of audit trail candidates that together hold exactly a given set of
 * sub-properties, and then picks the one candidate that stands for the whole group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail
{
    internal class SubPropertiesChoiceRule
    {
        readonly string[] m_SubProperties;
        readonly string m_DefaultProperty;

        public string DefaultProperty
        {
            get
            { return m_DefaultProperty; }
        }

        public SubPropertiesChoiceRule(string[] subProperties, string defaultProperty)
        {
            m_SubProperties = subProperties;
            m_DefaultProperty = defaultProperty;
        }

        /// <summary>
        /// Returns null unless the list has exactly as many candidates as there are sub-properties
        /// and every sub-property matches the end of some candidate's path. For example,
        /// sub-properties ["A","B"] with default "A" and candidates "Pump.A" and "Pump.B" return
        /// "Pump.A". A null list throws.
        /// </summary>
        public AuditTrailMessageCandidate FirstOrDefaultMatchingCandidate(List<AuditTrailMessageCandidate> auditTrailMessageCandidates)
        {
            if(auditTrailMessageCandidates == null)
            {
                throw new ArgumentNullException("auditTrailMessageCandidates");
            }
            if(m_SubProperties.Length != auditTrailMessageCandidates.Count)
            {
                return null;
            }
            foreach(var subProperty in m_SubProperties)
            {
                if(auditTrailMessageCandidates.FirstOrDefault(v => v.FullPath.EndsWithSubName(subProperty)) == null)
                {
                    return null;
                }
            }
            // Returns null even after a full match if no candidate ends with the default property.
            return auditTrailMessageCandidates.FirstOrDefault(v => v.FullPath.EndsWithSubName(DefaultProperty));
        }
    }
}
