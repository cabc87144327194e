using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Access to an imported calibration point that has been directly imported onto a CalibrationEntry
    /// </summary>
    public interface IImportedCalibrationPoint
    {
        /// <summary>
        /// Gets or sets the point. Height will be used to constract the Y-axis while Quantity or Time will be used to construct the X-Axis.
        /// </summary>
        /// <value>
        /// The point.
        /// </value>
        DataPoint Point { get; set; }

        /// <summary>
        /// Gets or sets the weighting.
        /// </summary>
        /// <value>
        /// The weighting.
        /// </value>
        double Weighting { get; set; }
    }
}
