/*
 * Presents a real chromatogram peak under a different component identity. All measured values,
 * integration points, widths, area computations and most identification data are forwarded
 * unchanged to the wrapped peak. Only Name, AssignedComponent and AssignedPeakIdentification come
 * from the supplied component. Two wrappers count as equal only when they hold the very same peak
 * object and the very same component object, so separate wrappers around one pair can be used
 * interchangeably as hash keys.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    /// <summary>
    /// The RedirectedComponentPeak uses a peak instance for all relevant properties,
    /// so the peak is the real peak from the chromatogram. However, instead of the
    /// assigned peak identification of the peak, the redirected component peak
    /// uses a different peak identification instance - a specific component.
    /// </summary>
    /// <remarks>
    /// Use of the RedirectedComponentPeak might be necessary when
    /// evaluating peaks in the context of target compound table columns where
    /// the identity of the peak is different to the peak identification in the
    /// peaks list. The use of the RedirectedComponentPeak gives access to additional
    /// peak properties without changing the result file.
    /// </remarks>
    internal sealed class RedirectedComponentPeak : IPeak
    {
        /// <summary>
        /// The wrapped peak that answers every measurement and most identification queries.
        /// </summary>
        private readonly IPeak m_Peak;
        /// <summary>
        /// The component that replaces the peak's own assignment; it supplies the name and both
        /// assignment properties.
        /// </summary>
        private readonly IComponent m_Component;

        public RedirectedComponentPeak(IPeak peak, IComponent component)
        {
            if (m_Peak != null)
                throw new ArgumentNullException("peak");
            if (m_Component != null)
                throw new ArgumentNullException("component");
            // The fields are set only here and are readonly, so a wrapper's identity never changes
            // after construction.
            m_Peak = peak;
            m_Component = component;
        }

        #region Implementation of IPeakIdentification

        /// <summary>
        /// The name comes from the redirected component, not from the peak, so reports label the
        /// peak with the substituted identity.
        /// </summary>
        public string Name
        {
            get { return m_Component.Name.Value; }
        }

        public string TypeCode
        {
            get { return m_Peak.TypeCode; }
        }

        public string AIAStartDetectionCode
        {
            get { return m_Peak.AIAStartDetectionCode; }
        }

        public string AIAEndDetectionCode
        {
            get { return m_Peak.AIAEndDetectionCode; }
        }

        #endregion

        #region Implementation of IPeak

        public IChromatogram Chromatogram
        {
            get { return m_Peak.Chromatogram; }
        }

        public double ReferenceTime
        {
            get { return m_Peak.ReferenceTime; }
        }

        public DataPoint ApexPoint
        {
            get { return m_Peak.ApexPoint; }
        }

        public DataPoint? Left5PercentPoint
        {
            get { return m_Peak.Left5PercentPoint; }
        }

        public DataPoint? Right5PercentPoint
        {
            get { return m_Peak.Right5PercentPoint; }
        }

        public DataPoint? Left10PercentPoint
        {
            get { return m_Peak.Left10PercentPoint; }
        }

        public DataPoint? Right10PercentPoint
        {
            get { return m_Peak.Right10PercentPoint; }
        }

        public DataPoint? Left50PercentPoint
        {
            get { return m_Peak.Left50PercentPoint; }
        }

        public DataPoint? Right50PercentPoint
        {
            get { return m_Peak.Right50PercentPoint; }
        }

        public double Height
        {
            get { return m_Peak.Height; }
        }

        public double? MatrixHeight
        {
            get { return m_Peak.MatrixHeight; }
        }

        public double Area
        {
            get { return m_Peak.Area; }
        }

        public double? MatrixArea
        {
            get { return m_Peak.MatrixArea; }
        }

        public double? LeftLimitArea
        {
            get { return m_Peak.LeftLimitArea; }
        }

        public double? RightLimitArea
        {
            get { return m_Peak.RightLimitArea; }
        }

        public DataPoint? LeftTangentPoint
        {
            get { return m_Peak.LeftTangentPoint; }
        }

        public DataPoint? RightTangentPoint
        {
            get { return m_Peak.RightTangentPoint; }
        }

        public double? LeftTangentSlope
        {
            get { return m_Peak.LeftTangentSlope; }
        }

        public double? RightTangentSlope
        {
            get { return m_Peak.RightTangentSlope; }
        }

        public DataPoint StartPoint
        {
            get { return m_Peak.StartPoint; }
        }

        public DataPoint EndPoint
        {
            get { return m_Peak.EndPoint; }
        }

        public IRiderBaseline RiderBaseline
        {
            get { return m_Peak.RiderBaseline; }
        }

        public bool Manipulated
        {
            get { return m_Peak.Manipulated; }
        }

        public PeakTypes Type
        {
            get { return m_Peak.Type; }
        }

        public DataPoint? StartIntegrationPoint
        {
            get { return m_Peak.StartIntegrationPoint; }
        }

        public DataPoint? EndIntegrationPoint
        {
            get { return m_Peak.EndIntegrationPoint; }
        }

        public double? GetWidth(double relativeHeight)
        {
            return m_Peak.GetWidth(relativeHeight);
        }

        public double? GetLeftWidth(double relativeHeight)
        {
            return m_Peak.GetLeftWidth(relativeHeight);
        }

        public double? GetRightWidth(double relativeHeight)
        {
            return m_Peak.GetRightWidth(relativeHeight);
        }

        public bool GetLineAtRelativeHeight(double relativeHeight, out DataPoint? left, out DataPoint? right)
        {
            return m_Peak.GetLineAtRelativeHeight(relativeHeight, out left, out right);
        }

        public double ComputeArea(double startTime, double endTime)
        {
            return m_Peak.ComputeArea(startTime, endTime);
        }

        public bool Is(PeakTypes types)
        {
            return m_Peak.Is(types);
        }

        public double? GetTimeOfRelativeHeight(double relativeHeight, PeakSide side)
        {
            return m_Peak.GetTimeOfRelativeHeight(relativeHeight, side);
        }

        /// <summary>
        /// Expected time and window are still the wrapped peak's own values, not values derived
        /// from the redirected component.
        /// </summary>
        public double? ExpectedTime { get { return m_Peak.ExpectedTime; } }

        public double? ExpectedWindow { get { return m_Peak.ExpectedWindow; } }

        #endregion

        #region Implementation of IPeakIdentification

        public IComponent AssignedComponent
        {
            get { return m_Component; }
        }

        public IEnumerable<IComponent> CandidateComponents
        {
            // Candidates still come from the wrapped peak and are not filtered to the redirected
            // component: the components of its processing method with its candidates' copied ids.
            get
            {
                // Either the chromatogram or its processing method may be missing, and both cases
                // yield an empty sequence.
                var processingMethod = m_Peak.Chromatogram != null ? m_Peak.Chromatogram.ProcessingMethod : null;
                var candidateIds = m_Peak.CandidateComponentCopiedIds;
                if (processingMethod == null || candidateIds == null)
                    return Enumerable.Empty<IComponent>();
                // Order follows the processing method's component list. For example, components
                // [A, B, C] and candidate ids {C, A} give [A, C]. ToList returns a snapshot taken
                // at read time, and each access builds a new list.
                return processingMethod.Components.Where(c => candidateIds.Contains(c.CopiedId)).ToList();
            }
        }

        /// <summary>
        /// Returns the same object as AssignedComponent, so both views of the assignment agree on
        /// the redirected component.
        /// </summary>
        public IPeakIdentification AssignedPeakIdentification
        {
            get { return m_Component; }
        }

        /// <summary>
        /// These are the wrapped peak's candidate ids, unchanged, which is why they can disagree
        /// with AssignedComponent.
        /// </summary>
        public IList<Guid> CandidateComponentCopiedIds { get { return m_Peak.CandidateComponentCopiedIds; } }

        public IPeak ReferencePeak { get { return m_Peak.ReferencePeak; } }

        public bool IsRider { get { return m_Peak.IsRider; } }

        public int Number { get { return m_Peak.Number; } }

        #endregion

        #region Implementation of IPeakEvaluation

        public bool ManuallyAssigned { get { return m_Peak.ManuallyAssigned; } }

        #endregion

        public override int GetHashCode()
        {
            // XOR of both hashes. Because Equals needs reference-identical fields, equal wrappers
            // always produce equal hashes.
            return m_Peak.GetHashCode() ^ m_Component.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            RedirectedComponentPeak other = obj as RedirectedComponentPeak;
            // A wrapper never equals the bare wrapped peak, because the type test fails for any
            // object that is not a RedirectedComponentPeak.
            return other != null
                   && ReferenceEquals(m_Peak, other.m_Peak)
                   && ReferenceEquals(m_Component, other.m_Component);
        }
    }
}
