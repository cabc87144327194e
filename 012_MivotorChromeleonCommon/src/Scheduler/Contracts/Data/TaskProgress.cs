/*
 * Progress counter with Max and Current both starting at -1; Current never reads back above Max.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    using Mivotor.Common.Serialization;

    [CmDataContract]
    public class TaskProgress
    {
        private int m_Current;

        public TaskProgress()
        {
            Max = -1;
            Current = -1;
        }

        [CmDataMember]
        public int Max { get; set; }

        [CmDataMember]
        public int Current
        {
            // For example, with Max 10 a stored 15 reads as 10 and a stored 4 reads as 4; after
            // the constructor both read -1.
            get { return m_Current >= Max ? Max : m_Current; }
            set { m_Current = value; }
        }
    }
}
