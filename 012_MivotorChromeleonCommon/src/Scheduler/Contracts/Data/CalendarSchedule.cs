/*
 * Two empty abstract bases forming a schedule hierarchy; only derived types can construct them.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    public abstract class RepetitionSchedule
    {
        protected RepetitionSchedule() { }
    }

    public abstract class CalendarSchedule : RepetitionSchedule
    {
        protected CalendarSchedule() { }
    }
}
