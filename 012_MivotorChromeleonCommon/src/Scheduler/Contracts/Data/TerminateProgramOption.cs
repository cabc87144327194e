/*
 * Options for ending a program: WaitUntilTerminate defaults to true and WaitUpTo defaults to
 * TimeSpan.Zero. WaitUpTo lives in a TimeSpanSerializationAdapter that is serialized as the
 * required member "WaitUpTo".
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    using System;
    using Mivotor.Common.Serialization;

    [CmDataContract]
    public class TerminateProgramOption : ICloneable
    {
        public TerminateProgramOption()
        {
            WaitUntilTerminate = true;
            m_TimeSpanSerializationAdapterWaitUpTo = new TimeSpanSerializationAdapter(TimeSpan.Zero);
        }

        [CmDataMember]
        public bool WaitUntilTerminate { get; set; }

        /// <summary>
        /// The adapter is readonly and created in the constructor; WaitUpTo only changes its
        /// TimeSpan, never the adapter itself.
        /// </summary>
        [CmDataMember(MemberName = "WaitUpTo", IsRequired = true)]
        private readonly TimeSpanSerializationAdapter m_TimeSpanSerializationAdapterWaitUpTo;

        public TimeSpan WaitUpTo
        {
            get
            {
                return m_TimeSpanSerializationAdapterWaitUpTo.TimeSpan;
            }

            set
            {
                m_TimeSpanSerializationAdapterWaitUpTo.TimeSpan = value;
            }
        }


        public object Clone()
        {
            // The default constructor gives the clone its own adapter before both values are
            // copied, so the two instances do not share the wait time.
            return new TerminateProgramOption
            {
                WaitUntilTerminate = WaitUntilTerminate,
                WaitUpTo = WaitUpTo
            };
        }
    }
}
