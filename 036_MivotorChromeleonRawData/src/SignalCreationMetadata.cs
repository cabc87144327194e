// Written for the build: what a recorder knows when it creates a signal (units, names, flags),
// from which SignalMetadata and the signal writers build the signal's metadata.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>The values a new signal is created with.</summary>
    public class SignalCreationMetadata
    {
        public string TimeUnit { get; set; }

        public string SignalUnit { get; set; }

        public string SignalQuantity { get; set; }

        public double LegacyDetectorRangeMax { get; set; }

        public double LegacyFactor { get; set; }

        public string ChannelName { get; set; }

        public string ChromatogramLabel { get; set; }

        public bool SignalIsEvaluated { get; set; }

        public bool SignalIsContinuous { get; set; }

        public string DetectorDevice { get; set; }

        public string DriverId { get; set; }

        public string User { get; set; }

        public IEnumerable<ISignalEvent> SignalEvents { get; set; }
    }
}
