/*
 * Thin view over an ISequencePreflight that reads the running sample and its successor, and moves
 * the sequence's LastPreparingIndex forward.
 */
using System;
using Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.Symbols;

namespace Agilent.ICF.Driver
{
    class CurrentSequence
    {
        ISequencePreflight m_spf;

        public CurrentSequence(ISequencePreflight spf)
        {
            m_spf = spf;
        }

        public ISamplePreflightList Samples
        {
            get { return m_spf.Samples; }
        }

        public ISamplePreflight CurrentSample
        {
            get { return m_spf.RunningSample; }
        }

        public int RunningIndex
        {
            get { return m_spf.RunningIndex; }
        }
        
        /// <summary>
        /// Returns the same value as CurrentSample.
        /// </summary>
        public ISamplePreflight ThisSample
        {
            get { return m_spf.RunningSample; }
        }

        public ISamplePreflight NextSample
        {
            get
            {
                // With three samples and RunningIndex 2, 3 >= 3 holds, so there is no next sample
                // and null is returned.
                if (m_spf.RunningIndex + 1 >= m_spf.Samples.Count)
                {
                    return null;
                }
                else
                {
                    return m_spf.Samples[m_spf.RunningIndex + 1];
                }
            }
        }
        
        public void SetAllSamplesPreparing()
        {
            // Marks every sample through the last one as preparing; with an empty list this writes
            // -1.
            m_spf.LastPreparingIndex = m_spf.Samples.Count - 1;
        }

        public void SetNextSamplePreparing()
        {
            m_spf.LastPreparingIndex = m_spf.RunningIndex + 1;
        }
    }
}
