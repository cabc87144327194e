/*
 * Request carrying a new audit trail expiry, serialized through the private field as
 * "AuditTrailExpiry"; it has no default, so it stays null until set.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
    using Mivotor.Common.Serialization;

    [CmDataContract]
    public class SetSchedulerSettingsRequest
    {
        [CmDataMember(MemberName = "AuditTrailExpiry")]
        private AuditTrailExpiry m_AuditTrailExpiry;

        public AuditTrailExpiry AuditTrailExpiry
        {
            get { return m_AuditTrailExpiry; }
            set { m_AuditTrailExpiry = value; }
        }
    }
}
