/*
 * Hour-based repetition schedule whose one required member, HoursInterval, accepts only the
 * divisors of 24 up to 12.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    [CmDataContract]
    public class ScheduleByHour : RepetitionSchedule
    {
        int m_HoursInterval;

        public ScheduleByHour() { }

        [CmDataMember(IsRequired = true)]
        public int HoursInterval 
        { 
            get { return m_HoursInterval; }
            set
            {
                // && binds before ||, so this reads as 1 to 4, or 6, 8 or 12; values such as 5 and
                // 24 throw.
                if (value >= 1 && value <= 4 || value == 6 || value == 8 || value == 12)
                {
            	    m_HoursInterval = value;
                }
                else
                {
                    throw new InvalidHoursIntervalException("value must be 1, 2, 3, 4, 6, 8 or 12 ");
                }
            }
        }
    }
}
