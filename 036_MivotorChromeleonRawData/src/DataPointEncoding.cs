namespace Mivotor.Chromeleon.RawData
{
    /// <summary>Enumerates all encoding methods that can be used for storing lists of data points.</summary>
    /// <remarks><para>A lot of applications for this interface (especially broadband sensors) require
    /// the efficient and fast storing and reading of large numbers of ordered data points. Both value
    /// sequences (scan axis and signal axis) are saved in one block, as opposed to the previous
    /// <see cref="RawChromatogramFile"/>. The reason is that it is assumed that spectrum-like data sets
    /// are always read and written completely (memory permitting), i.e. there is no random access. It
    /// also has be possible to optionally encode both, scan axis and signal axis, efficiently.</para>
    /// <para>For modularity reasons each data point list will have a header block telling the used encoding.</para>
    /// </remarks>
    public enum DataPointEncoding
    {
        /// <summary>Invalid encoding id.</summary>
        /// <remarks><para>Only used to support unit testing.</para></remarks>
        Invalid = -3,
        /// <summary>Only used to support unit testing. Format subject to change.</summary>
        UnitTestFutureEncoding2 = -2,
        /// <summary>Only used to support unit testing, where no "real" encoding shall be used. Format subject to change.</summary>
        UnitTestFutureEncoding1 = -1,
        /// <summary>No encoding method selected (!).</summary>
        Unknown = 0,

        /// <summary>Writes a series of points with X and Y as plain double values, no compression.</summary>
        BothValuesAsPlainDouble = 1,
        /// <summary>Scan axis values shall be encoded as 64 bit integers that contain offsets calculated
        /// by the difference of ten exponential multiples of the scan axis values.</summary>
        /// <remarks><para>The signal values are encoded as doubles.</para></remarks>
        SignalValueAsInt64Difference,
        /// <summary>Encodes the difference of ten exponential multiples of the second axis values.</summary>
        /// <remarks><para>The calculated values are stored as integers rather than doubles.</para></remarks>
        BothValuesAsInt64SecondDifference,
        /// <summary>Scan axis values are equidistant and described by start and step;
        /// the signal values are stored as plain doubles.</summary>
        SignalValueAsPlainDouble,
        /// <summary>Scan axis values shall be encoded using three equidistant axis values.</summary>
        BothValuesAsCompressedDouble,

        /// <summary>Diode array data, comes from Chromeleon 6.8.</summary>
        Chromeleon6 = 6,

        // The names the signal items use for the encodings they store data of a reader with.
        /// <summary>Equidistant scan axis, signal values as plain doubles.</summary>
        EquidistantInt32 = SignalValueAsPlainDouble,
        /// <summary>Both values of every point stored explicitly.</summary>
        Int32 = BothValuesAsPlainDouble,
        /// <summary>Compressed blocks.</summary>
        Compressed = BothValuesAsCompressedDouble
    }
}
