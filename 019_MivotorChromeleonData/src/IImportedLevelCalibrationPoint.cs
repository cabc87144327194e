using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Access to an imported calibration level.
    /// </summary>
    public interface IImportedLevelCalibrationPoint
    {
        /// <summary>
        /// Adds the point.
        /// </summary>
        /// <param name="pt">The point to add.</param>
        /// <param name="weighting">The weight assigned to the calibration point.</param>
        void AddPoint(DataPoint pt, double weighting);

        /// <summary>
        /// Read access to the point collection.
        /// </summary>
        IEnumerable<IImportedCalibrationPoint> Points { get; }
    }
}
