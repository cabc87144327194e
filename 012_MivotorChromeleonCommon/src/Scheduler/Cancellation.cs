/*
 * A one-way flag: after Cancel is called, IsCancelled stays true for the life of the object, and
 * no member resets it.
 */
namespace Mivotor.Chromeleon.Common.Scheduler
{
    public class Cancellation
    {
        private bool m_Cancelled;

        public Cancellation()
        {
            m_Cancelled = false;
        }

        public void Cancel()
        {
            m_Cancelled = true;
        }

        public bool IsCancelled
        {
            get
            {
                return m_Cancelled;
            }
        }
    }
}
