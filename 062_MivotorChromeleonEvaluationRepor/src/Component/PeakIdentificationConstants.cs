namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Component
{
    /// <summary>
    /// Variable ids matched case-sensitively by the switch in TryComputePeakIdentificationVariable;
    /// changing a value breaks formulas that use the old id.
    /// </summary>
    public class PeakIdentificationConstants
    {
        /// <summary>
        /// Identifier of the component's calibration amount.
        /// </summary>
        /// <seealso cref="PeakIdentification.ConcentrationValues"/>
        public const string AmountId = "amount";

        /// <summary>
        /// Identifier of the component's calibration type, e.g. linear.
        /// </summary>
        /// <seealso cref="PeakIdentification.CalibrationType"/>
        public const string CalibrationTypeId = "calibration_type";

        /// <summary>
        /// Identifier of the component's custom variables.
        /// </summary>
        /// <seealso cref="PeakIdentification.CustomFieldValues"/>
        public const string CustomVarId = "customVar";

        /// <summary>
        /// Identifier of the component's C2 value for polynomial curve fit.
        /// </summary>
        /// <seealso cref="PeakIdentification.CalibrationType"/>
        public const string C2ValueId = "C2";

        /// <summary>
        /// Identifier of the component's C3 value for polynomial curve fit.
        /// </summary>
        /// <seealso cref="PeakIdentification.CalibrationType"/>
        public const string C3ValueId = "C3";

        /// <summary>
        /// Identifier of the component's C1 value.
        /// </summary>
        /// <remarks>
        /// This is the slope value if the calibration type is linear.
        /// </remarks>
        /// <seealso cref="PeakIdentification.CalibrationType"/>
        public const string C1ValueId = "C1";

        /// <summary>
        /// Identifier of the component's C0 value.
        /// </summary>
        /// <remarks>
        /// This is the intercept value, the y-intercept value. If the calibration type
        /// is lower order something else than the minimum, it is substracted from the data point
        /// before curve fitting.
        /// </remarks>
        /// <seealso cref="PeakIdentification.CalibrationType"/>
        public const string C0ValueId = "C0";

        /// <summary>
        /// Identifier of the channel.
        /// </summary>
        /// <seealso cref="PeakIdentification.Channel"/>
        public const string ChannelId = "channel";

        /// <summary>
        /// Identifier of the comment.
        /// </summary>
        /// <seealso cref="PeakIdentification.Comment"/>
        public const string CommentId = "comment";

        /// <summary>
        /// Identifier of the renamed evaluation type used in CM6.
        /// </summary>
        /// <seealso cref="PeakIdentification.Integration"/>
        public const string Cm6EvaluationTypeId = "integration_type";

        /// <summary>
        /// Identifier of the evaluation type.
        /// </summary>
        public const string EvaluationTypeId = "evaluation_type";

        /// <summary>
        /// Identifier of the referenced peak groups.
        /// </summary>
        /// <seealso cref="PeakIdentification.ReferencedPeakGroups"/>
        public const string GroupId = "group";

        /// <summary>
        /// Identifier of the name of the peak identification.
        /// </summary>
        /// <seealso cref="PeakIdentification.Name"/>
        public const string NameId = "name";

        /// <summary>
        /// Identifier of the response factor.
        /// </summary>
        /// <seealso cref="PeakIdentification.Factor"/>
        public const string ResponseFactorId = "response_factor";

        /// <summary>
        /// Identifier of the standard method.
        /// </summary>
        /// <seealso cref="PeakIdentification.StandardMethod"/>
        public const string StandardMethodId = "standard_method";

        /// <summary>
        /// Identifier of the window.
        /// </summary>
        public const string WindowId = "window";
    }
}
