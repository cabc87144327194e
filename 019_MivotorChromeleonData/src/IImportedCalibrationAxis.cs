namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Access to an imported calibration axes.
    /// </summary>
    public interface IImportedCalibrationAxis
    {
        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        string Label { get; set; }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        /// <value>
        /// The unit, which should correspond with <see cref="Quantity"/>.
        /// </value>
        string Unit { get; set; }

        /// <summary>
        /// Gets or sets the quantity.
        /// </summary>
        /// <value>
        /// The quantity, which should correspond with <see cref="Unit"/> in itsconcentration.
        /// </value>
        string Quantity { get; set; }

        /// <summary>
        /// Gets or sets the min.
        /// </summary>
        /// <value>
        /// The min.
        /// </value>
        double Min { get; set; }

        /// <summary>
        /// Gets or sets the max.
        /// </summary>
        /// <value>
        /// The max.
        /// </value>
        double Max { get; set; }
    }
}
