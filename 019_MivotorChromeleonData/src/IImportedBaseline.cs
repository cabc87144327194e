using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Access to an imported baseline.
    /// </summary>
    public interface IImportedBaseline
    {
        /// <summary>
        /// Gets the imported data points.
        /// </summary>
        List<DataPoint> ImportedDataPoints { get; }

        /// <summary>
        /// Gets the last point in the imported baseline.
        /// </summary> 
        DataPoint GetLastDataPoint();

        /// <summary>
        /// Gets the first point in the imported baseline.
        /// </summary>
        DataPoint GetFirstDataPoint();

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        bool IsValid();
    }
}
