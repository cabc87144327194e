using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// The model of the run bar (SequenceControlBar): the sequence, the instrument it is assigned to and
    /// its item in that instrument's queue, with the states the bar shows, and the run commands on that
    /// queue. It raises PropertyChanged with the names of <see cref="ControllerPropertyNames"/> when the
    /// sequence, the instrument or the queue item changes. Written from the callers in 038.
    /// </summary>
    internal class Controller : INotifyPropertyChanged, IDisposable
    {
        private ISequence m_Sequence;
        private IInstrument m_Instrument;
        private ISequenceQueueUiItem m_QueueItem;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The sequence the bar shows; setting it finds its instrument and queue item.</summary>
        public ISequence Sequence
        {
            get { return m_Sequence; }
            set
            {
                if (ReferenceEquals(m_Sequence, value))
                    return;
                if (m_Sequence != null)
                    m_Sequence.PropertyChanged -= OnSequencePropertyChanged;
                m_Sequence = value;
                if (m_Sequence != null)
                    m_Sequence.PropertyChanged += OnSequencePropertyChanged;
                Instrument = SequenceEditorHelper.GetInstrument(m_Sequence);
                UpdateQueueItem();
                OnPropertyChanged(ControllerPropertyNames.SequenceName);
                OnPropertyChanged(ControllerPropertyNames.SequenceStatus);
            }
        }

        /// <summary>The instrument the sequence is assigned to (null when this client reaches none).</summary>
        public IInstrument Instrument
        {
            get { return m_Instrument; }
            private set
            {
                if (ReferenceEquals(m_Instrument, value))
                    return;
                if (m_Instrument != null)
                {
                    m_Instrument.PropertyChanged -= OnInstrumentPropertyChanged;
                    m_Instrument.QueueItems.ListChanged -= OnQueueItemsChanged;
                }
                m_Instrument = value;
                if (m_Instrument != null)
                {
                    m_Instrument.PropertyChanged += OnInstrumentPropertyChanged;
                    m_Instrument.QueueItems.ListChanged += OnQueueItemsChanged;
                }
                OnPropertyChanged(ControllerPropertyNames.InstrumentName);
                OnPropertyChanged(ControllerPropertyNames.InstrumentStatus);
            }
        }

        /// <summary>The name of the sequence's instrument (the one it names when that is not reached).</summary>
        public string InstrumentName
        {
            get
            {
                if (m_Instrument != null)
                    return m_Instrument.Name;
                return m_Sequence != null ? m_Sequence.Instrument : null;
            }
        }

        public string SequenceName
        {
            get { return m_Sequence != null ? m_Sequence.Name : string.Empty; }
        }

        /// <summary>The sequence's item in the instrument's queue, or null when it is not queued.</summary>
        public ISequenceQueueUiItem QueueItem
        {
            get { return m_QueueItem; }
        }

        /// <summary>Whether the sequence's queue item is the next to run (no item before it waits or runs).</summary>
        public bool QueueItemIsNext
        {
            get
            {
                if (m_QueueItem == null || m_Instrument == null)
                    return false;
                ISequenceQueueUiItem next = m_Instrument.QueueItems.FirstOrDefault(item => !IsDone(item.RunState));
                return ReferenceEquals(next, m_QueueItem);
            }
        }

        /// <summary>The run state of the queue item (Ready while the sequence is not queued).</summary>
        public SequenceQueueItemState SequenceQueueItemState
        {
            get { return m_QueueItem != null ? m_QueueItem.RunState : SequenceQueueItemState.Ready; }
        }

        /// <summary>How far (percent) the queue item's scheduled processing has come.</summary>
        public int SchedulerProgress
        {
            get
            {
                TaskStatus status = m_QueueItem != null ? m_QueueItem.SchedulerTaskStatus : null;
                return status == null || status.ItemCount <= 0 ? 0 : Math.Min(100, status.CompletedItems * 100 / status.ItemCount);
            }
        }

        /// <summary>The state the bar shows: from the queue item while queued, else from the injections.</summary>
        public SequenceStatus SequenceStatus
        {
            get
            {
                if (m_Sequence == null)
                    return SequenceStatus.UnknownEnumValue;
                if (m_QueueItem != null)
                {
                    switch (m_QueueItem.RunState)
                    {
                        case SequenceQueueItemState.Running:
                        case SequenceQueueItemState.Preparing:
                        case SequenceQueueItemState.StartingUp:
                        case SequenceQueueItemState.Equilibrating:
                            return SequenceStatus.Running;
                        case SequenceQueueItemState.Paused:
                            return SequenceStatus.Paused;
                        case SequenceQueueItemState.Uploading:
                            return SequenceStatus.Synchronizing;
                        case SequenceQueueItemState.Ready:
                        case SequenceQueueItemState.Waiting:
                        case SequenceQueueItemState.Downloading:
                        case SequenceQueueItemState.DownloadFailed:
                            return SequenceStatus.Queued;
                    }
                }
                if (m_Sequence.DisplayingImportedResults)
                    return SequenceStatus.Imported;
                IInjection[] injections = m_Sequence.Injections.Cast<IInjection>().ToArray();
                int idle = injections.Count(injection => injection.IsIdle());
                if (idle == injections.Length)
                    return SequenceStatus.New;
                if (idle == 0)
                    return injections.Any(injection => injection.IsInterrupted()) ? SequenceStatus.Stopped : SequenceStatus.Completed;
                return injections.Any(injection => injection.IsInterrupted()) ? SequenceStatus.Stopped : SequenceStatus.Incomplete;
            }
        }

        /// <summary>Queues the sequence (where it is not queued yet) and starts the queue with it; with a smart startup first.</summary>
        public void StartSequence(bool smartStartup)
        {
            if (m_Instrument == null || m_Sequence == null)
                return;
            if (smartStartup)
                ExecuteSmartStartup();
            if (m_QueueItem == null)
                m_Instrument.AddQueueItem(m_Sequence.Url);
            m_Instrument.QueueControl.ForceSequenceQueueStart(m_Sequence.Url);
        }

        /// <summary>Runs the instrument's smart startup with the sequence as its base.</summary>
        public void ExecuteSmartStartup()
        {
            if (m_Instrument == null || m_Sequence == null)
                return;
            m_Instrument.ExecuteSmartStartup(new StartSmartXParameters(SmartXOperation.StartupEquilibration, m_Sequence.Url, false), false);
        }

        /// <summary>Puts the sequence at the end of the instrument's queue.</summary>
        public void AddQueueItem()
        {
            if (m_Instrument != null && m_Sequence != null && m_QueueItem == null)
                m_Instrument.AddQueueItem(m_Sequence.Url);
        }

        /// <summary>Takes the sequence out of the instrument's queue.</summary>
        public void RemoveQueueItem()
        {
            int index = QueueItemIndex;
            if (index >= 0)
                m_Instrument.RemoveQueueItem(index);
        }

        /// <summary>Stops the upload of the sequence's data.</summary>
        public void CancelUpload()
        {
            int index = QueueItemIndex;
            if (index >= 0)
                m_Instrument.CancelQueueItemUpload(index);
        }

        /// <summary>Downloads the queued sequence again (its failed download is reset).</summary>
        public void RetryDownload(Uri sequenceUri)
        {
            if (m_Instrument != null)
                m_Instrument.ResetQueueItemState(sequenceUri ?? (m_Sequence != null ? m_Sequence.Url : null));
        }

        public void ResumePausedQueue()
        {
            if (m_Instrument != null)
                m_Instrument.ResumeSequenceQueue();
        }

        /// <summary>Stops the queue after the sequence that runs.</summary>
        public void StopQueue()
        {
            if (m_Instrument != null)
                m_Instrument.StopQueue(StopOption.None);
        }

        /// <summary>Shows the instrument in the console's instrument view.</summary>
        public void ShowInstrumentView()
        {
            ShowInstrumentView(null);
        }

        /// <summary>Shows the instrument in the console's instrument view, on the tab named (where one is).</summary>
        public void ShowInstrumentView(string tabName)
        {
            if (m_Sequence == null || m_Sequence.InstrumentUri == null)
                return;
            Form console = Application.OpenForms.Cast<Form>()
                .FirstOrDefault(form => form is IConsoleEnvironmentProvider && ((IConsoleEnvironmentProvider)form).ConsoleEnvironment != null);
            if (console == null)
                return;
            IConsoleEnvironment consoleEnvironment = ((IConsoleEnvironmentProvider)console).ConsoleEnvironment;
            // The console's window comes to the front on the instrument.
            console.Activate();
            consoleEnvironment.NavigateToItem(m_Sequence.InstrumentUri);
            if (!string.IsNullOrEmpty(tabName))
                consoleEnvironment.InvokeObjectFeature(ConsoleObjectId.InstrumentView, ConsoleFeatures.SelectItem, tabName);
        }

        public void Dispose()
        {
            Sequence = null;
            Instrument = null;
        }

        private int QueueItemIndex
        {
            get { return m_Instrument != null && m_QueueItem != null ? m_Instrument.QueueItems.IndexOf(m_QueueItem) : -1; }
        }

        private static bool IsDone(SequenceQueueItemState state)
        {
            return state == SequenceQueueItemState.Finished || state == SequenceQueueItemState.Succeeded
                || state == SequenceQueueItemState.Failed || state == SequenceQueueItemState.Canceled
                || state == SequenceQueueItemState.Stopped;
        }

        private void UpdateQueueItem()
        {
            ISequenceQueueUiItem queueItem = m_Instrument != null && m_Sequence != null
                ? m_Instrument.QueueItems.FirstOrDefault(item => item.SequenceUri == m_Sequence.Url)
                : null;
            if (ReferenceEquals(queueItem, m_QueueItem))
                return;
            if (m_QueueItem != null)
                m_QueueItem.PropertyChanged -= OnQueueItemPropertyChanged;
            m_QueueItem = queueItem;
            if (m_QueueItem != null)
                m_QueueItem.PropertyChanged += OnQueueItemPropertyChanged;
            OnPropertyChanged(ControllerPropertyNames.SequenceQueueItemState);
            OnPropertyChanged(ControllerPropertyNames.SequenceStatus);
        }

        private void OnQueueItemsChanged(object sender, ListChangedEventArgs e)
        {
            UpdateQueueItem();
        }

        private void OnQueueItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == SequenceQueueUiItemPropertyNames.SchedulerTaskStatus)
            {
                OnPropertyChanged(ControllerPropertyNames.SchedulerProgress);
                return;
            }
            OnPropertyChanged(ControllerPropertyNames.SequenceQueueItemState);
            OnPropertyChanged(ControllerPropertyNames.SequenceStatus);
        }

        private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(ControllerPropertyNames.InstrumentStatus);
        }

        private void OnSequencePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DisplayingImportedResults")
            {
                OnPropertyChanged(ControllerPropertyNames.SequenceImportedResults);
                OnPropertyChanged(ControllerPropertyNames.SequenceStatus);
            }
            else if (e.PropertyName == "Name")
            {
                OnPropertyChanged(ControllerPropertyNames.SequenceName);
            }
            else if (e.PropertyName == "InstrumentUri" || e.PropertyName == "Instrument")
            {
                Instrument = SequenceEditorHelper.GetInstrument(m_Sequence);
                UpdateQueueItem();
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
