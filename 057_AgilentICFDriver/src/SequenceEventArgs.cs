using System;

namespace Agilent.ICF.Driver
{
    // Some extended events have a sequence as parameter.
    // The sequence corresponds to the sequence table.
    internal class SequenceEventArgs : EventArgs
    {
        private readonly ISequence m_sequence;
        public SequenceEventArgs(ISequence sequence)
        {
            m_sequence = sequence;
        }

        public ISequence Sequence
        {
            get { return m_sequence; }
        }
    }
}
