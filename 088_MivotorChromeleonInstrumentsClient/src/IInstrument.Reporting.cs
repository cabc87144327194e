// Namespace Mivotor.Chromeleon.Instruments.Client: what the report manager (063) reads of an instrument: the
// reporting settings the instrument enforces on the sequences it runs, and what its connection has provided.
// Written from the callers in 063 (SequenceMonitor, BatchReporter).
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Instruments.Client
{
    public partial interface IInstrument : IConnectionDemandsFulfiller
    {
        /// <summary>Whether the instrument's reporting option replaces that of each sequence.</summary>
        bool EnforceReportingOption { get; }

        /// <summary>The reporting option the instrument enforces (read when EnforceReportingOption is set).</summary>
        ReportingOption EnforcedReportingOption { get; }

        /// <summary>Reports are printed after each sequence's injections, whatever the sequence says.</summary>
        bool EnforcePrintReport { get; }

        /// <summary>Electronic reports are saved, whatever the sequence says.</summary>
        bool EnforceSaveElectronicReport { get; }

        /// <summary>Reports are exported, whatever the sequence says.</summary>
        bool EnforceExportReport { get; }
    }

    /// <summary>Provides what the owners of a connection demand (raised as DemandsFulfilled in PropertyChanged).</summary>
    public interface IConnectionDemandsFulfiller : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>The demands the connection has met so far.</summary>
        ConnectionDemands DemandsFulfilled { get; }
    }

    /// <summary>The property names an <see cref="IConnectionDemandsFulfiller"/> raises.</summary>
    public static class ConnectionDemandsFulfillerPropertyNames
    {
        public const string DemandsFulfilled = "DemandsFulfilled";
    }
}
