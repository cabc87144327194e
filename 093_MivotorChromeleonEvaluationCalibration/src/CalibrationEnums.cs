namespace Mivotor.Chromeleon.Evaluation.Calibration
{
    /// <summary>
    /// How the amounts and responses of the calibration points lie on the axes of the calibration
    /// curve (the curve fitting of the processing method's global calibration settings).
    /// </summary>
    public enum CoordinateMapping
    {
        /// <summary>
        /// The amount is on the X axis and the response on the Y axis: response = f(amount).
        /// </summary>
        Normal = 0,

        /// <summary>
        /// The response is on the X axis and the amount on the Y axis: amount = f(response).
        /// </summary>
        SwapXY = 1,

        // The names the report variables use for the two mappings.
        AreaTransform = Normal,
        XToConc = SwapXY
    }

    /// <summary>
    /// The kind of interval around the calibration curve.
    /// </summary>
    public enum IntervalType
    {
        /// <summary>
        /// The interval of the curve itself (where the true curve lies).
        /// </summary>
        Confidence,

        /// <summary>
        /// The interval of a single new measurement.
        /// </summary>
        Prediction
    }

    /// <summary>
    /// The side of an interval.
    /// </summary>
    public enum IntervalLimit
    {
        Lower,
        Upper,

        // The names the report variables use for the two sides.
        LowerLimit = Lower,
        UpperLimit = Upper
    }

    /// <summary>
    /// Whether a calibration point takes part in the fit.
    /// </summary>
    public enum CalibrationPointState
    {
        /// <summary>
        /// The point takes part in the fit.
        /// </summary>
        Enabled,

        /// <summary>
        /// The point is left out of the fit by a calibration condition of its standard.
        /// </summary>
        Disabled,

        /// <summary>
        /// The point takes part in every fit whatever the conditions say (the origin of a curve
        /// computed with the origin).
        /// </summary>
        UseAlways
    }

    /// <summary>
    /// The set of calibration points a curve is fitted through.
    /// </summary>
    public enum CalibrationPointSet
    {
        /// <summary>
        /// One point per peak of a standard.
        /// </summary>
        Direct,

        /// <summary>
        /// One point per standard injection (the sum of its peaks).
        /// </summary>
        Groups,

        /// <summary>
        /// One point per concentration level (the mean of its standards).
        /// </summary>
        Levels,

        // The name the report variables use for the point set of the levels.
        Level = Levels
    }
}
