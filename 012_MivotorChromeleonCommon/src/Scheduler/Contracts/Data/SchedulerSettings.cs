/*
 * Scheduler settings holding an audit trail expiry. A new instance starts from
 * Scheduler.Default.AuditTrailExpiryMonthsDefault, and the value is serialized through the private
 * field as "AuditTrailExpiry".
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    using System;
    using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
    using Mivotor.Common.Serialization;

    [CmDataContract]
    public class SchedulerSettings : ICloneable
    {
        public SchedulerSettings()
        {
            m_Expiry = new AuditTrailExpiry(Scheduler.Default.AuditTrailExpiryMonthsDefault);
        }
        
        [CmDataMember(MemberName = "AuditTrailExpiry")]
        private AuditTrailExpiry m_Expiry;

        public AuditTrailExpiry AuditTrailExpiry
        {
            get { return m_Expiry; }
            set { m_Expiry = value; }
        }

        public object Clone()
        {
            // MemberwiseClone is shallow, so the clone refers to the same AuditTrailExpiry object
            // as the original; only assigning a new one through the property separates them.
            return this.MemberwiseClone();
        }
    }
}
