// Namespace Mivotor.Chromeleon.Instruments.Client: what the client sees of an instrument's queue and its
// running acquisition (the Studio reloads the running injection and sequence from it).
using System;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Instruments.Client
{
    public partial interface IInstrument
    {
        /// <summary>Whether the instrument's queue is running (acquiring).</summary>
        bool Running { get; }

        /// <summary>The injection being acquired, null while none is.</summary>
        Uri CurrentInjectionUri { get; }

        /// <summary>The instrument's queue.</summary>
        IQueueControl QueueControl { get; }

        /// <summary>Whether <see cref="QueueItems"/> has been received from the instrument.</summary>
        bool QueueItemsReady { get; }

        /// <summary>The sequences of the instrument's queue.</summary>
        SafeBindingList<ISequenceQueueUiItem> QueueItems { get; }

        bool SupportsFeature(InstrumentFeature feature);

        /// <summary>Writes the raw data acquired so far, so that clients can read it.</summary>
        void FlushRawData();

        /// <summary>The injections the queue prepares next have changed.</summary>
        event EventHandler<InjectionsChangedEventArgs> PreparingInjectionsChanged;

        event EventHandler<InjectionChangedEventArgs> InjectionStarted;

        event EventHandler<InjectionChangedEventArgs> InjectionEnded;
    }

    /// <summary>The queue of an instrument.</summary>
    public interface IQueueControl : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>The injection being acquired, null while none is.</summary>
        Uri CurrentInjectionUri { get; }

        /// <summary>Whether the queue runs.</summary>
        Mivotor.InstrumentServerInterfaces.QueueState QueueState { get; }

        /// <summary>The sequences of the queue (the report manager watches its changes).</summary>
        SafeBindingList<ISequenceQueueUiItem> QueueItems { get; }

        /// <summary>What the last ready check of the queue found; null before one ran.</summary>
        Mivotor.InstrumentServerInterfaces.ReadyCheckResults ReadyCheckResults { get; }

        /// <summary>Appends the sequence to the queue.</summary>
        void AddQueueItem(Uri sequenceUri);

        /// <summary>Starts the queue although its ready check found problems (at the sequence given, null for the first that can run).</summary>
        void ForceSequenceQueueStart(Uri sequenceUri);

        /// <summary>Checks the queue and starts it when the check finds no error; the results follow as ReadyCheckResults.</summary>
        void StartSequenceQueue();

        /// <summary>Checks whether the queue could start; the results follow as ReadyCheckResults.</summary>
        void ReadyCheck();

        /// <summary>Which client prints and exports the reports of the queue's runs.</summary>
        Mivotor.InstrumentServerInterfaces.PrintingOwner PrintingOwner { get; }

        /// <summary>Claims (Client) or gives up (Unclaimed) the printing of the queue's reports.</summary>
        void SetPrintingOwner(Mivotor.InstrumentServerInterfaces.PrintingOwner printingOwner);

        /// <summary>The status of each injection of the running sequence, by the injection's relative id; null while none runs.</summary>
        System.Collections.Generic.IReadOnlyDictionary<int, int> CurrentInjectionListStatus { get; }

        /// <summary>What the queue holds of the sequence; null when the sequence is not in the queue.</summary>
        QueueSequenceData GetSequenceData(Uri sequenceUri);
    }

    /// <summary>What an instrument's queue holds of a sequence (written from the callers in 038).</summary>
    public class QueueSequenceData
    {
        public QueueSequenceData(Uri sequenceUri, System.Collections.Generic.IReadOnlyDictionary<int, int> injectionListStatus)
        {
            SequenceUri = sequenceUri;
            InjectionListStatus = injectionListStatus;
        }

        public Uri SequenceUri { get; private set; }

        /// <summary>The status of each injection (an InjectionStatus value), by the injection's relative id.</summary>
        public System.Collections.Generic.IReadOnlyDictionary<int, int> InjectionListStatus { get; private set; }
    }

    /// <summary>Names of the IQueueControl properties in PropertyChanged.</summary>
    public static class QueueControlPropertyNames
    {
        public const string QueueState = "QueueState";
        public const string ReadyCheckResults = "ReadyCheckResults";
        public const string CompletionOperation = "CompletionOperation";
        public const string EmergencyMethod = "EmergencyMethod";
    }

    /// <summary>What an instrument can do beyond the basics.</summary>
    public enum InstrumentFeature
    {
        /// <summary>Clients may reload the running injection while it is acquired.</summary>
        InjectionReloading,

        /// <summary>The instrument runs smart startup (equilibration before its queue).</summary>
        SmartStartup,

        /// <summary>The instrument records mass spectra (its scans are shown beside the signals).</summary>
        MasterScans,

        /// <summary>The instrument's panels may show virtual (computed) channels.</summary>
        VirtualPanelsFeature,

        /// <summary>The user may comment a sequence while its data are uploaded.</summary>
        EnableUploadUserComment,
    }
}
