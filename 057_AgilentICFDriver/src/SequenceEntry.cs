/*
 * Holds the sample entries and the two flags that SequenceEngine reads when a sequence is queued.
 * DisableOverlap stops adjacent entries from being linked, and DiscardRunDataAfterCompletion makes
 * each run dispose its sample once it is complete. Entries keep the order of the Add calls.
 */
using System.Collections.Generic;

namespace Agilent.ICF.Driver
{
    class SequenceEntry
    {
        private bool m_disableOverlap = false;
        private bool m_discardRunDataAfterCompletion = false;
        private List<SampleEntry> m_sampleEntries = new List<SampleEntry>();

        public SequenceEntry()
        { }

        public void Init()
        { }

        public bool DisableOverlap
        {
            get { return m_disableOverlap; }
            set { m_disableOverlap = value; }
        }

        public IEnumerable<SampleEntry> SampleEntries
        {
            get { return m_sampleEntries; }
        }

        public bool DiscardRunDataAfterCompletion
        {
            get { return m_discardRunDataAfterCompletion; }
            set { m_discardRunDataAfterCompletion = value; }
        }

        internal void Add(SampleEntry sample)
        {
            m_sampleEntries.Add(sample);
        }
    }
}
