/*
 * Concrete trigger that reports TriggerType.UnknownEnumValue; it adds no state and clones through
 * the TaskTrigger copy constructor, keeping all base settings.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Trigger
{
    public class UnknownTrigger : TaskTrigger
    {
        public UnknownTrigger()
        { }

        UnknownTrigger(TaskTrigger other)
            : base(other)
        { }

        #region TaskTrigger overrides

        public override TriggerType TriggerType
        {
            get { return TriggerType.UnknownEnumValue; }
        }

        public override object Clone()
        {
            return new UnknownTrigger(this);
        }
        #endregion
    }
}
