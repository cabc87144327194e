// Written from the callers in 038, 044 and 063.
using System;

namespace Mivotor.Chromeleon.Instruments.Client
{
    /// <summary>
    /// Watches symbol values of an instrument: registered in the instrument's SymbolValueWatchers, it
    /// is given a function that reads a symbol's current value by name whenever the values change.
    /// </summary>
    public interface ISymbolValueWatcher
    {
        void UpdateValues(Func<string, string> valueRetriever);
    }
}
