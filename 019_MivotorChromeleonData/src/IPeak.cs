using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    public interface IPeak
    {
        string Name { get; }
        string TypeCode { get; }
        string AIAStartDetectionCode { get; }
        string AIAEndDetectionCode { get; }
        IChromatogram Chromatogram { get; }
        double ReferenceTime { get; }
        DataPoint ApexPoint { get; }
        /// <summary>
        /// Points at 5, 10 and 50 percent of peak height on each flank. Each is null when the point
        /// is not available for this peak.
        /// </summary>
        DataPoint? Left5PercentPoint { get; }
        DataPoint? Right5PercentPoint { get; }
        DataPoint? Left10PercentPoint { get; }
        DataPoint? Right10PercentPoint { get; }
        DataPoint? Left50PercentPoint { get; }
        DataPoint? Right50PercentPoint { get; }
        double Height { get; }
        double? MatrixHeight { get; }
        double Area { get; }
        double? MatrixArea { get; }
        double? LeftLimitArea { get; }
        double? RightLimitArea { get; }
        /// <summary>
        /// Tangent points and slopes are nullable and may be absent independently on the left and
        /// right side.
        /// </summary>
        DataPoint? LeftTangentPoint { get; }
        DataPoint? RightTangentPoint { get; }
        double? LeftTangentSlope { get; }
        double? RightTangentSlope { get; }
        DataPoint StartPoint { get; }
        DataPoint EndPoint { get; }
        IRiderBaseline RiderBaseline { get; }
        bool Manipulated { get; }
        PeakTypes Type { get; }
        DataPoint? StartIntegrationPoint { get; }
        DataPoint? EndIntegrationPoint { get; }
        /// <summary>
        /// The width queries take a relative height and return null when no width can be given at
        /// that height.
        /// </summary>
        double? GetWidth ( double relativeHeight );
        double? GetLeftWidth ( double relativeHeight );
        double? GetRightWidth ( double relativeHeight );
        /// <summary>
        /// get the tangent line baseline of this peak at given relative height.
        /// </summary>
        /// <returns>true if baseline is found, false otherwise.</returns>
        bool GetLineAtRelativeHeight ( double relativeHeight, out DataPoint? left, out DataPoint? right );
        /// <summary>
        /// ExpectedTime and ExpectedWindow are null when no expected position applies.
        /// </summary>
        double? ExpectedTime { get; }
        double? ExpectedWindow { get; }
        /// <summary>
        /// the candidate component copied ids if multiple components found within the search window
        /// </summary>
        IList<Guid> CandidateComponentCopiedIds { get; }
        /// <summary>
        /// assigned component for this peak
        /// </summary>
        IComponent AssignedComponent { get; }
        /// <summary>
        /// assigned PeakIdentification for this peak
        /// </summary>
        IPeakIdentification AssignedPeakIdentification { get; }
        /// <summary>
        /// hold the reference peak if this peak is a rider
        /// </summary>
        IPeak ReferencePeak { get; }
        /// <summary>
        /// whether this peak is rider
        /// </summary>
        bool IsRider { get; }
        /// <summary>
        /// the peak's index in its chromatogram
        /// </summary>
        int Number { get; }
        /// <summary>
        /// whether this peak was assigned by user
        /// </summary>
        bool ManuallyAssigned { get; }
        /// <summary>
        /// side selects which flank is searched. Returns null when no time can be given for that
        /// relative height.
        /// </summary>
        double? GetTimeOfRelativeHeight( double relativeHeight, PeakSide side );
        /// <summary>
        /// Area between the two given times. The times need not match StartPoint and EndPoint.
        /// </summary>
        double ComputeArea( double startTime, double endTime );

        /// <summary>
        /// returns true if this peak has at least one of the types specified in the types bitmask, false otherwise.
        /// </summary>
        bool Is ( PeakTypes types );
	}
}
