namespace Mivotor.Chromeleon.Data.Interfaces
{
    using System;

    ///<summary>
    /// Interface for use by the data interface to access specific implementations of mass spec file headers.
    ///</summary>
    public interface IMSFileHeader
    {
        ///<summary>
        /// Indicates if MS data exists for this run (true) or not.
        ///</summary>
        bool HasMSDetector
        {
            // False means the rest of this header may carry no meaningful MS data.
            get;
        }

        ///<summary>
        /// Instrument level autofilters present for this run
        ///</summary>
        System.Collections.Generic.List<string> AutoFilters
        {
            // A list is returned, so callers can modify it unless the implementation hands out a
            // copy.
            get;
        }

        ///<summary>
        /// Retention times of peaks that are batched for this run
        ///</summary>
        System.Collections.Generic.List<double> RetentionTimes
        {
            // Times share the units of StartTime and EndTime.
            get;
        }

        ///<summary>
        /// Indicates if the MS data is mass chromatogram only (true) or not.
        ///</summary>
        bool IsMCA
        {
            // True means only mass chromatogram data is present, not full spectra.
            get;
        }

        ///<summary>
        /// The index of the first data entry in this run.
        ///</summary>
        int FirstSpectrum
        {
            // Together with LastSpectrum, this bounds the valid data entry indices for the run.
            get;
        }

        ///<summary>
        /// The index of the last data entry in this run.
        ///</summary>
        int LastSpectrum
        {
            // Inclusive upper index, so an implementation should keep it no less than
            // FirstSpectrum when data exists.
            get;
        }

        ///<summary>
        /// The retention time of the begin of the data collection.
        ///</summary>
        double StartTime
        {
            // Same time units as EndTime and the status log retention times.
            get;
        }

        ///<summary>
        /// The retention time of the end of the data collection.
        ///</summary>
        double EndTime
        {
            get;
        }

        ///<summary>
        /// The mass where data collection starts.
        ///</summary>
        double LowMass
        {
            // LowMass and HighMass bound the collected mass range.
            get;
        }

        ///<summary>
        /// The mass where data collection ends.
        ///</summary>
        double HighMass
        {
            get;
        }

        ///<summary>
        /// The resolution value.
        ///</summary>
        double MassResolution
        {
            get;
        }

        ///<summary>
        /// The expected the run time for the experiment.
        ///</summary>
        double ExpectedRuntime
        {
            get;
        }

        ///<summary>
        /// The highest integrated intensity, i.e. maximum area.
        ///</summary>
        double MaxIntegratedIntensity
        {
            // A double, unlike MaxIntensity, since integrated areas can exceed the integer range.
            get;
        }

        ///<summary>
        /// The highest detected intensity across all channels.
        ///</summary>
        int MaxIntensity
        {
            // An int, so intensities beyond int.MaxValue cannot be represented here.
            get;
        }

        ///<summary>
        /// The unit used for the tolerances (mmu, amu, ppm).
        ///</summary>
        MSToleranceUnits ToleranceUnit
        {
            // Tolerance values elsewhere are read in this unit, so changing it rescales them.
            get;
        }

        ///<summary>
        /// Name.
        ///</summary>
        string Name
        {
            get;
        }

        ///<summary>
        /// Model name.
        ///</summary>
        string Model
        {
            get;
        }

        ///<summary>
        /// Serial number.
        ///</summary>
        string SerialNumber
        {
            get;
        }

        ///<summary>
        /// Software version.
        ///</summary>
        string SoftwareVersion
        {
            get;
        }

        ///<summary>
        /// Hardware version.
        ///</summary>
        string HardwareVersion
        {
            get;
        }

        ///<summary>
        /// The array of channel labels.
        ///</summary>
        String[] ChannelLabels
        {
            // Expected to match the channels behind MaxIntensity, one label each.
            get;
        }

        ///<summary>
        /// Status log header information (compound name, tolerance, etc).
        ///</summary>
        System.Collections.Generic.IList<string> UserText
        {
            // Held as free text lines, so readers parse compound name or tolerance themselves.
            get;
        }
    }

    ///<summary>
    /// Encapsulates the generic capabilities of a status log file header item.
    ///</summary>
    public interface IMSLogHeaderItem
    {
        ///<summary>
        /// The name of the log file header item.
        ///</summary>
        string Label
        {
            get;
        }
    }

    ///<summary>
    /// Interface for use by the data interface to access specific implementations of status log file entry items.
    ///</summary>
    public interface IStatusLog
    {
        ///<summary>
        /// Status log file header items as array.
        ///</summary>
        IMSLogHeaderItem[] HeaderItems
        {
            // Each header item labels the value at the same index in every entry's Values.
            get;
        }

        ///<summary>
        /// Status log entries as array.
        ///</summary>
        IStatusLogEntry[] Entries
        {
            // Entries carry their own retention times, so AtTime can pick one.
            get;
        }

        ///<summary>
        /// Retrieves a status log entry for the provided retention time.
        ///</summary>
        ///<param name="retentionTime">The retention time.</param>
        ///<returns>The status log entry.</returns>
        IStatusLogEntry AtTime(double retentionTime);
    }

    ///<summary>
    /// Encapsulates the generic capabilities of a status log file entry item.
    ///</summary>
    public interface IStatusLogEntry
    {
        ///<summary>
        /// The retention time of the status log entry.
        ///</summary>
        double RetentionTime
        {
            // Same time units as the retention time passed to AtTime.
            get;
        }

        ///<summary>
        /// Status log entries as array.
        ///</summary>
        string[] Values
        {
            // Positions line up with HeaderItems of the owning log.
            get;
        }
    }

    ///<summary>
    /// Interface for use by the data interface to access specific implementations of tune log files.
    ///</summary>
    public interface
        ITuneData
    {
        ///<summary>
        /// Tune log file header items as array.
        ///</summary>
        IMSLogHeaderItem[] HeaderItems
        {
            // Settable, unlike the status log, so a tune set can be filled after construction.
            get;
            set;
        }

        ///<summary>
        /// Tune log entries as array.
        ///</summary>
        ITuneLogEntry[] Entries
        {
            // Each entry's Values lines up by index with HeaderItems.
            get;
            set;
        }
    }

    ///<summary>
    /// Encapsulates the generic capabilities of a tune log file entry item.
    ///</summary>
    public interface ITuneLogEntry
    {
        ///<summary>
        /// Tune log entries as array.
        ///</summary>
        string[] Values
        {
            // Strings, so numeric tune values must be parsed by the reader.
            get;
        }
    }

    ///<summary>
    /// Types of units to use for MS tolerances.
    ///</summary>
    public enum MSToleranceUnits
    {
            ///<summary>
            /// Use milli-AMU as unit for tolerance.
            ///</summary>
            mmu,

            ///<summary>
            /// Use parts per million as unit for tolerance.
            ///</summary>
            ppm,

            ///<summary>
            /// Use AMU as unit for tolerance.
            ///</summary>
            amu,

            MMU = mmu,
            PPM = ppm,
            AMU = amu
        }
}
