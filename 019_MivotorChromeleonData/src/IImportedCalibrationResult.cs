using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Access to an imported calibration results.
    /// </summary>
    public interface IImportedCalibrationResult
    {
        /// <summary>
        /// Gets the additional value collection.
        /// </summary>
        IAdditionalValueCollection AdditionalData { get; }

        /// <summary>
        /// Gets or sets the type of the fit.
        /// </summary>
        /// <value>
        /// The type of the fit.
        /// </value>
        CurveFitType FitType { get; set; }

        /// <summary>
        /// Gets or sets the standard error.
        /// </summary>
        /// <value>
        /// The standard error.
        /// </value>
        double StandardError { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [force zero].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [force zero]; otherwise, <c>false</c>.
        /// </value>
        bool ForceZero { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [log linear].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [log linear]; otherwise, <c>false</c>.
        /// </value>
        bool LogLinear { get; set; }

        /// <summary>
        /// Gets or sets the coeff0.
        /// </summary>
        /// <value>
        /// The coeff0.
        /// </value>
        double Coeff0 { get; set; }

        /// <summary>
        /// Gets or sets the coeff1.
        /// </summary>
        /// <value>
        /// The coeff1.
        /// </value>
        double Coeff1 { get; set; }

        /// <summary>
        /// Gets or sets the coeff2.
        /// </summary>
        /// <value>
        /// The coeff2.
        /// </value>
        double Coeff2 { get; set; }

        /// <summary>
        /// Gets or sets the coeff3.
        /// </summary>
        /// <value>
        /// The coeff3.
        /// </value>
        double Coeff3 { get; set; }

        /// <summary>
        /// Gets or sets the coeff4.
        /// </summary>
        /// <value>
        /// The coeff4.
        /// </value>
        double Coeff4 { get; set; }

        /// <summary>
        /// Gets or sets the coeff5.
        /// </summary>
        /// <value>
        /// The coeff5.
        /// </value>
        double Coeff5 { get; set; }

        /// <summary>
        /// Gets or sets the coeff6.
        /// </summary>
        /// <value>
        /// The coeff6.
        /// </value>
        double Coeff6 { get; set; }

        /// <summary>
        /// Gets or sets the order.
        /// </summary>
        /// <value>
        /// The order.
        /// </value>
        int Order { get; set; }

        /// <summary>
        /// Gets the reference tag. This is the tag that is used to uniquely identify the calibration combination. 
        /// The combination is the external standard, component, path (channel/method/wavelength), and calibration type.
        /// So for example, a given tag (combination) will be used at most once when collecting for a given chromatographic peak.
        /// </summary>
        string ReferenceTag { get; }

        /// <summary>
        /// Gets or sets the name of the peak/component. Use the interface to look up the PeakID value from the data vault. 
        /// If the component is not found in the data vault, a success code of SuccessIgnored should be returned when locating
        /// the injection and saved to the transaction log as an error.
        /// </summary>
        /// <value>
        /// The name of the peak.
        /// </value>
        string PeakName { get; set; }

        /// <summary>
        /// Gets the X axis.
        /// </summary>
        IImportedCalibrationAxis XAxis { get; }

        /// <summary>
        /// Gets the Y axis.
        /// </summary>
        IImportedCalibrationAxis YAxis { get; }

        /// <summary>
        /// Gets the direct points, where the X axis is defined by either quantity (concentration or amount) or time.
        /// </summary>
        IEnumerable<IImportedCalibrationPoint> DirectPoints { get; }

        /// <summary>
        /// Gets the group calibration point collections.
        /// </summary>
        IEnumerable<IImportedGroupCalibrationPoint> GroupPoints { get; }
        
        /// <summary>
        /// Gets the level calibration point collections.
        /// </summary>
        IEnumerable<IImportedLevelCalibrationPoint> LevelPoints { get; }

        /// <summary>
        /// Add a direct calibration point, where the X axis is defined by either quantity (concentration or amount) or time.
        /// </summary>
        /// <param name="pt">The point to add.</param>
        /// <param name="weighting">The weight of the point within the fit.</param>
        void AddDirectCalibrationPoint(RawData.DataPoint pt, double weighting);

        /// <summary>
        /// Add a group calibration point collection.
        /// </summary>
        /// <returns>A grouping of points which relate back to a range above with time boundaries provided.</returns>
        IImportedGroupCalibrationPoint AddGroupCalibrationPoint();

        /// <summary>
        /// Adds a level calibration point collection.
        /// </summary>
        /// <returns>A grouping of points relating back to an individual point with the same quantity.</returns>
        IImportedLevelCalibrationPoint AddLevelCalibrationPoint();

        /// <summary>
        /// Gets or sets the point set used.
        /// </summary>
        /// <value>
        /// The point set used.
        /// </value>
        CalibrationPointsUsed PointSetUsed { get; set; }
    }
}
