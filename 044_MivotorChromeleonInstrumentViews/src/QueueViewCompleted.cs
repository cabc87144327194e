// Written from its caller (QueueViewExtended's "completed" tab): the sequences of the instrument's queue that have
// ended, with the state they ended in; the list follows the queue's changes.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public class QueueViewCompleted : UserControl
    {
        private readonly ListView m_ListCompleted = new ListView
        {
            Name = "m_ListCompleted",
            Dock = DockStyle.Fill,
            View = View.Details,
            FullRowSelect = true,
        };

        private IInstrument m_Instrument;

        public QueueViewCompleted()
        {
            m_ListCompleted.Columns.Add("Sequence", 360);
            m_ListCompleted.Columns.Add("State", 120);
            Controls.Add(m_ListCompleted);
        }

        /// <summary>
        /// Setting a new instrument moves the ListChanged handler from the old queue to the new one
        /// and rebuilds the list. Setting the same instance returns early, so the handler is never
        /// added twice; setting null empties the list.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IInstrument Instrument
        {
            get { return m_Instrument; }
            set
            {
                if (m_Instrument == value)
                    return;
                if (m_Instrument != null)
                    m_Instrument.QueueItems.ListChanged -= OnQueueItemsChanged;
                m_Instrument = value;
                if (m_Instrument != null)
                    m_Instrument.QueueItems.ListChanged += OnQueueItemsChanged;
                UpdateList();
            }
        }

        /// <summary>
        /// Five states count as ended; every other state keeps the sequence off the list.
        /// </summary>
        private static bool HasEnded(SequenceQueueItemState state)
        {
            return state == SequenceQueueItemState.Finished || state == SequenceQueueItemState.Succeeded
                || state == SequenceQueueItemState.Failed || state == SequenceQueueItemState.Canceled
                || state == SequenceQueueItemState.UploadFailed;
        }

        private void OnQueueItemsChanged(object sender, ListChangedEventArgs e)
        {
            // Once the control is disposed, the change is ignored instead of being marshalled to
            // it.
            if (IsDisposed)
                return;
            // ListChanged may be raised off the UI thread; BeginInvoke queues the rebuild on the
            // control's thread without blocking the thread that raised it.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(UpdateList));
                return;
            }
            UpdateList();
        }

        private void UpdateList()
        {
            // The list is rebuilt whole on each change, with repainting held off until EndUpdate.
            m_ListCompleted.BeginUpdate();
            m_ListCompleted.Items.Clear();
            if (m_Instrument != null)
            {
                // ToList makes a copy, so the loop runs over that copy rather than the live queue.
                foreach (ISequenceQueueUiItem item in m_Instrument.QueueItems.ToList().Where(queueItem => HasEnded(queueItem.RunState)))
                {
                    // The last path segment, unescaped, is shown: "/data/Seq%201/" gives "Seq 1";
                    // with no URI the name is empty.
                    string name = item.SequenceUri != null ? Uri.UnescapeDataString(item.SequenceUri.AbsolutePath.TrimEnd('/').Split('/').Last()) : string.Empty;
                    m_ListCompleted.Items.Add(new ListViewItem(new[] { name, item.RunState.ToString() }) { Tag = item });
                }
            }
            m_ListCompleted.EndUpdate();
        }

        protected override void Dispose(bool disposing)
        {
            // Clearing the instrument removes the handler from the queue's list.
            if (disposing)
                Instrument = null;
            base.Dispose(disposing);
        }
    }
}
