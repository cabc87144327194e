/*
 * Response wrapping one SchedulerSettings object, serialized through the private field as
 * "Settings" and null until assigned.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    using Mivotor.Common.Serialization;

    [CmDataContract]
    public class SchedulerSettingsResponse
    {
        [CmDataMember(MemberName = "Settings")]
        private SchedulerSettings m_Settings;

        public SchedulerSettings Settings
        {
            get { return m_Settings; }
            set { m_Settings = value; }
        }
    }
}
