/*
 * Carries the header values of a mass spectrometry raw file as settable properties behind
 * IMSFileHeader: spectrum range, time and mass range, device details, channel labels and user
 * text. HasMSDetector is derived from the internal device identification rather than stored. Clone
 * makes a detached copy, which the MSRawMetadataWrapper copy constructor uses when it duplicates
 * its header.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Interfaces;

namespace Mivotor.Chromeleon.Data
{
    internal class MSFileHeader : IMSFileHeader
    {
        public MSFileHeader()
        {
        }

        /// <summary>
        /// True exactly when MSDeviceIdentification is non-null, so there is no separate flag to
        /// keep in sync.
        /// </summary>
        public bool HasMSDetector
        {
            get
            {
                return MSDeviceIdentification != null;
            }
        }

        public List<string> AutoFilters { get; set; }

        public List<double> RetentionTimes { get; set; }

        public bool IsMCA { get; set; }

        public int FirstSpectrum { get; set; }

        public int LastSpectrum { get; set; }

        public double StartTime { get; set; }

        public double EndTime { get; set; }

        public double LowMass { get; set; }

        public double HighMass { get; set; }

        public double MassResolution { get; set; }

        public double ExpectedRuntime { get; set; }

        public double MaxIntegratedIntensity { get; set; }

        public int MaxIntensity { get; set; }

        public MSToleranceUnits ToleranceUnit { get; set; }

        public string Name { get; set; }

        public string Model { get; set; }

        public string SerialNumber { get; set; }

        public string SoftwareVersion { get; set; }

        public string HardwareVersion { get; set; }

        /// <summary>
        /// Clone copies this array shallowly. Because strings are immutable, replacing an element
        /// in the original never changes the copy.
        /// </summary>
        public string[] ChannelLabels { get; set; }

        public IList<string> UserText { get; set; }
        
        /// <summary>
        /// Internal, so only this assembly can set it, and it alone decides HasMSDetector.
        /// </summary>
        internal Common.RawFileService.DeviceIdentification MSDeviceIdentification { get; set; }

        [NotNull]
        public MSFileHeader Clone()
        {
            // Clone copies AutoFilters, RetentionTimes and ChannelLabels and clones the device
            // identification. UserText is assigned, so both headers share the same list. It throws
            // NullReferenceException if any of the three copied members is null; an unset device
            // identification stays null.
            return new MSFileHeader
            {
                AutoFilters = new List<string>(AutoFilters),
                RetentionTimes = new List<double>(RetentionTimes),
                IsMCA = IsMCA,
                FirstSpectrum = FirstSpectrum,
                LastSpectrum = LastSpectrum,
                StartTime = StartTime,
                EndTime = EndTime,
                LowMass = LowMass,
                HighMass = HighMass,
                MassResolution = MassResolution,
                ExpectedRuntime = ExpectedRuntime,
                MaxIntegratedIntensity = MaxIntegratedIntensity,
                MaxIntensity = MaxIntensity,
                ToleranceUnit = ToleranceUnit,
                Name = Name,
                Model = Model,
                SerialNumber = SerialNumber,
                SoftwareVersion = SoftwareVersion,
                HardwareVersion = HardwareVersion,
                ChannelLabels = (string[])ChannelLabels.Clone(),
                UserText = UserText,
                MSDeviceIdentification = MSDeviceIdentification == null ? null : MSDeviceIdentification.Clone()
            };
        }
    }
}
