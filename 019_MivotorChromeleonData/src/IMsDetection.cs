/*
 * Selects the MS peak detection algorithm and exposes a separate settings object for each
 * selectable algorithm.
 */
using System.ComponentModel;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    public interface IMsDetection : INotifyPropertyChanged
    {
        DetectionAlgorithmMode Algorithm { get; set; }

        ISmartDetection Cobra { get; }

        IDetectionSettingList ChromeleonClassic { get; }

        IGenesisDetection Genesis { get; }

        IIcisDetection Icis { get; }
    }
}
