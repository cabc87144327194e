// The rest of QueuePanel that no file of the first commit holds, written from its callers (the start menu, the
// ready check button, the ready check bar's answer): the queue is started or checked through its queue control,
// whose ready check results come back as a property change (OnQueuePropertyChanged).
using System;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public partial class QueuePanel
    {
        private void StartQueue()
        {
            m_StartingQueue = true;
            DoReadyCheckOperation(controller =>
            {
                Instrument.QueueControl.StartSequenceQueue();
                return Instrument.QueueControl.ReadyCheckResults;
            });
        }

        /// <summary>The user chose to start the queue despite its ready check.</summary>
        internal void DoForceStart()
        {
            InstrumentRequestWrapper.Invoke(() => Instrument.QueueControl.ForceSequenceQueueStart(null));
        }

        private void OnReadyCheck(object sender, EventArgs e)
        {
            DoReadyCheckOperation(controller =>
            {
                Instrument.QueueControl.ReadyCheck();
                return Instrument.QueueControl.ReadyCheckResults;
            });
        }
    }
}
