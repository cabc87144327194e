// Written from the callers in 034 (InstrumentStatusCollection) and 063 (SequenceMonitor): what an
// instrument's user needs of its connection, and the name of the property that tells when that changes.
using System.ComponentModel;

namespace Mivotor.Chromeleon.Instruments.Client
{
    /// <summary>Says what its owner needs of an instrument's connection; a change is raised as PropertyChanged.</summary>
    public interface IConnectionDemandsProvider : INotifyPropertyChanged
    {
        ConnectionDemands ConnectionDemands { get; }
    }

    /// <summary>The property names an <see cref="IConnectionDemandsProvider"/> raises.</summary>
    public static class ConnectionDemandsProviderPropertyNames
    {
        public const string ConnectionDemands = "ConnectionDemands";
    }
}
