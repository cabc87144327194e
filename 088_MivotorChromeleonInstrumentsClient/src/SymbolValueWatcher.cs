// Namespace Mivotor.Chromeleon.Instruments.Client: what screens (038, 044, 063) register on an instrument to read its
// symbol values, and how a run stops (the emergency method is 082's EmergencyMethod, as queued). Written from their callers.
using System;

namespace Mivotor.Chromeleon.Instruments.Client
{
    /// <summary>Reads symbol values of an instrument each time they change (registered in IInstrument.SymbolValueWatchers).</summary>
    public interface ISymbolValueWatcher
    {
        /// <summary>The values changed; the retriever gives a symbol's value by its path ("System.Injection.URL").</summary>
        void UpdateValues(Func<string, string> valueRetriever);
    }

    /// <summary>How a run or queue stops.</summary>
    public enum StopOption
    {
        /// <summary>The queue stops after the sequence that runs.</summary>
        None,

        /// <summary>The queue pauses after the injection that runs.</summary>
        PauseQueue,

        /// <summary>The run stops at once.</summary>
        StopNow,
    }
}
