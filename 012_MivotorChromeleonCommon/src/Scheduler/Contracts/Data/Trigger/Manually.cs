using Mivotor.Common.Serialization;

// ReSharper disable CheckNamespace
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Trigger
// ReSharper restore CheckNamespace
{
#if !DP3332
    /// <summary>
    /// Defines the necessary information the task scheduler/interpreter requires for a manually triggered task.
    /// </summary>
#endif
    [CmDataContractAttribute]
    public class Manually : TaskTrigger
    {
        /// <summary>
        /// Constructs a new instance of the <see cref="Manually"/> class.
        /// </summary>
        public Manually()
        {
        }

        private Manually(TaskTrigger other) : base(other)
        {
        }

        public override TriggerType TriggerType
        {
            get
            {
                return Contracts.Data.TriggerType.Manually;
            }
        }

        #region ICloneable Members
        public override object Clone()
        {
            return new Manually(this);
        }
        #endregion ICloneable Members
    }
}
