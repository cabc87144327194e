using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Access to an imported group calibration points.
    /// </summary>
    public interface IImportedGroupCalibrationPoint
    {
        /// <summary>
        /// Adds a direct calibration points.
        /// </summary>
        /// <param name="pt">The calibration point.</param>
        /// <param name="weighting">The weight of the point.</param>
        void AddPoint(DataPoint pt, double weighting);

        /// <summary>
        /// Access to the imported points in the collection.
        /// </summary>
        /// <returns>The collection of points in this collection.</returns>
        IEnumerable<IImportedCalibrationPoint> Points { get; }
    }
}
