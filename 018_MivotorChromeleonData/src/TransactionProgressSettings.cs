namespace Mivotor.Chromeleon.Data
{
    using System;

    /// <summary>
    /// Progress of a transaction commit: each phase sets its share Min..Max of the whole and the
    /// commit state, then reports its own fraction 0..1, which is passed on scaled into that share.
    /// </summary>
    public class TransactionProgressSettings
    {
        private readonly Action<TransactionCommitState, double> m_Callback;

        public TransactionProgressSettings(Action<TransactionCommitState, double> callback)
        {
            m_Callback = callback;
            Min = 0.0;
            Max = 1.0;
        }

        public double Min { get; set; }

        public double Max { get; set; }

        public TransactionCommitState State { get; set; }

        /// <summary>
        /// Reports the fraction done of the current phase.
        /// </summary>
        public void Invoke(double fraction)
        {
            if (m_Callback != null)
            {
                m_Callback(State, Min + (Max - Min) * fraction);
            }
        }
    }
}
