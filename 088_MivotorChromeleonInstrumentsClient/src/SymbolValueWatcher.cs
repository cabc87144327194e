// Namespace Mivotor.Chromeleon.Instruments.Client: what screens (038, 044, 063) register on an instrument to read its
// symbol values, the instrument's emergency method, and how a run stops. Written from their callers.
using System;

namespace Mivotor.Chromeleon.Instruments.Client
{
    /// <summary>Reads symbol values of an instrument each time they change (registered in IInstrument.SymbolValueWatchers).</summary>
    public interface ISymbolValueWatcher
    {
        /// <summary>The values changed; the retriever gives a symbol's value by its path ("System.Injection.URL").</summary>
        void UpdateValues(Func<string, string> valueRetriever);
    }

    /// <summary>The instrument method an instrument runs when its queue meets an error.</summary>
    public class EmergencyMethod
    {
        public EmergencyMethod(Uri originalUrl)
        {
            OriginalUrl = originalUrl;
        }

        /// <summary>The method in its data vault.</summary>
        public Uri OriginalUrl { get; private set; }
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
