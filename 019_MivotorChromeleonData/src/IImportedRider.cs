using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Access to imported rider information for a given peak.
    /// </summary>
    public interface IImportedRider
    {
        /// <summary>
        /// Gets or sets the type of rider assignment.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        RiderBaselineType Type { get; set; }

        /// <summary>
        /// Gets or sets the start rider point.
        /// </summary>
        /// <value>
        /// The start point.
        /// </value>
        DataPoint StartPt { get; set; }

        /// <summary>
        /// Gets or sets the end rider point.
        /// </summary>
        /// <value>
        /// The end point.
        /// </value>
        DataPoint EndPt { get; set; }

        /// <summary>
        /// Gets or sets the start slope.
        /// </summary>
        /// <value>
        /// The start slope.
        /// </value>
        double StartSlope { get; set; }

        /// <summary>
        /// Gets or sets the end slope.
        /// </summary>
        /// <value>
        /// The end slope.
        /// </value>
        double EndSlope { get; set; }
    }
}
