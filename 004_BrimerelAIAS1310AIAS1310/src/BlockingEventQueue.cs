/*
 * Holds pending driver events behind the lock and wait/pulse signalling inherited from ListQueue,
 * with a caller-chosen capacity, and can drop queued firmware-status events in one locked pass.
 */
using System.Threading;

namespace Brimerel.AIAS1310.AIAS1310
{
    class BlockingEventQueue : ListQueue<object>
    {

        public BlockingEventQueue(int size)
        {
            m_Size = size;
        }

        public void RemoveAllFwStatus()
        {
            lock (m_Key)
            {
                if (Count == 0)
                {
                    return;
                }

                // Walking from the end means each RemoveAt shifts only items already checked, so
                // no index is skipped.
                int end = Count - 1;
                for (int i = end; i >= 0; i--)
                {
                    object request = this[i];
                    Event evt = (Event)request;

                    // Remove the firmware status updated event.
                    if (evt.enumEvent == EnumEvent.ErrorFirmware || evt.enumEvent == EnumEvent.FirmwareStandby || evt.enumEvent == EnumEvent.FirmwareSignalsInjected)
                    {
                        RemoveAt(i);
                    }
                }

                //signal waiting thread that object is changed in the list
                Monitor.PulseAll(m_Key);
            }
        }
    }
}
