using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.RawData;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Describes all the common properties for a peak.
    /// </summary>
    public interface IImportedPeakDescription
    {
        /// <summary>
        /// Gets or sets the point associated with the peak's apex.
        /// </summary>
        /// <value>
        /// The point of the peak apex.
        /// </value>
        DataPoint ApexPoint { get; set; }

        /// <summary>
        /// Gets or sets the total height of the peak, from the origin to the apex.
        /// </summary>
        /// <value>
        /// The total height of the peak.
        /// </value>
        double? TotalHeight { get; set; }

        /// <summary>
        /// Gets or sets the total area of the peak, from the left integration border to the right integration border.
        /// </summary>
        /// <value>
        /// The total area of the peak.
        /// </value>
        double? TotalArea { get; set; }

        /// <summary>
        /// Gets or sets the left five percent point from apex.
        /// </summary>
        /// <value>
        /// The left congestion unit point.
        /// </value>
        DataPoint? Left5PercentPoint { get; set; }

        /// <summary>
        /// Gets or sets the right five percent point from apex.
        /// </summary>
        /// <value>
        /// The right congestion unit point.
        /// </value>
        DataPoint? Right5PercentPoint { get; set; }

        /// <summary>
        /// Gets or sets the left ten percent point from apex.
        /// </summary>
        /// <value>
        /// The left symmetry unit 10% point.
        /// </value>
        DataPoint? Left10PercentPoint { get; set; }

        /// <summary>
        /// Gets or sets the right ten percent point from apex.
        /// </summary>
        /// <value>
        /// The right symmetry unit 10% point.
        /// </value>
        DataPoint? Right10PercentPoint { get; set; }

        /// <summary>
        /// Gets or sets the left fifty percent point from apex.
        /// </summary>
        /// <value>
        /// The left symmetry unit 50% point.
        /// </value>
        DataPoint? Left50PercentPoint { get; set; }

        /// <summary>
        /// Gets or sets the right fifty percent point from apex.
        /// </summary>
        /// <value>
        /// The right symmetry unit 50% point.
        /// </value>
        DataPoint? Right50PercentPoint { get; set; }

        /// <summary>
        /// Gets or sets the left tangent slope, used to calculate the left half-height.
        /// </summary>
        /// <value>
        /// The left tangent slope.
        /// </value>
        double? LeftTangentSlope { get; set; }

        /// <summary>
        /// Gets or sets the right tangent slope, used to calculate the right half-height.
        /// </summary>
        /// <value>
        /// The right tangent slope.
        /// </value>
        double? RightTangentSlope { get; set; }

        /// <summary>
        /// Gets or sets the left tangent point
        /// </summary>
        /// <value>
        /// The left tangent point.
        /// </value>
        DataPoint? LeftTangent { get; set; }

        /// <summary>
        /// Gets or sets the right tangent point.
        /// </summary>
        /// <value>
        /// The right tangent point.
        /// </value>
        DataPoint? RightTangent { get; set; }

        /// <summary>
        /// Gets or sets the start integration point
        /// </summary>
        /// <value>
        /// The start point
        /// </value>
        DataPoint? StartIntegration { get; set; }

        /// <summary>
        /// Gets or sets the end integration point.
        /// </summary>
        /// <value>
        /// the end point
        /// </value>
        DataPoint? EndIntegration { get; set; }

        /// <summary>
        /// Gets or sets the type of the peak.
        /// </summary>
        /// <value>
        /// The type of the peak.
        /// </value>
        PeakTypes Type { get; set; }

        /// <summary>
        /// Gets or sets the rider only rider reference if the peak is a rider.
        /// </summary>
        /// <value>
        /// The rider baseline.
        /// </value>
        IRiderBaseline RiderBaseline { get; set; }

        /// <summary>
        /// Gets the start point of the peak
        /// </summary>
        /// <value>
        /// The start point.
        /// </value>
        DataPoint StartPoint { get; }

        /// <summary>
        /// Gets the end point of the peak.
        /// </summary>
        /// <value>
        /// The end point.
        /// </value>
        DataPoint EndPoint { get; }

        /// <summary>
        /// Gets or sets the name of the peak.
        /// </summary>
        /// <value>
        /// The name of the peak.
        /// </value>
        string PeakName { get; set; }

        /// <summary>
        /// Manually assign peak to particular peak name and reference time.
        /// </summary>
        /// <param name="name">The name of the component in question.</param>
        /// <param name="referenceTime">The reference retention time.</param>
        void ManuallyAssignComponent(string name, double referenceTime);

        /// <summary>
        /// A manual name is assigned (different than Component name) which could potentially generate a new component if left unmatched in the data vault
        /// </summary>
        string ManualComponentName { get; }

        /// <summary>
        /// A reference time is assigned which is applied as a time shift to the local peak in the chromatogram.
        /// </summary>
        double? ManualReferenceTime { get; }

        /// <summary>
        /// Gets or sets the calibration reference tag.
        /// </summary>
        /// <value>
        /// The calibration reference tag.
        /// </value>
        string CalibrationReference { get; set; }

        /// <summary>
        /// Creates a new Library Search HIT result.
        /// </summary>
        /// <returns>A blank HIT result.</returns>
        IImportedLibrarySearchResult CreateLibrarySearchHitResult();

        /// <summary>
        /// Adds a search HIT result to the internal collection.
        /// <param name="result">The HIT result to add.</param>
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Thrown when the result is null.</exception>
        void AddLibrarySearchResult(IImportedLibrarySearchResult result);

        /// <summary>
        /// Gets the collection of library search results.
        /// </summary>
        IEnumerable<IImportedLibrarySearchResult> LibrarySearchResults { get; }
    }
}
