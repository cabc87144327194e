using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching
{
    /// <summary>
    /// <para>The peaks to be used by the PeakMatching.</para>
    /// </summary>
    internal class PeakNode
    {
        private readonly Peak m_Peak;
        private readonly List<Match> m_Matches;
        /// <summary>
        /// int.MaxValue is the "no component assigned" sentinel that HasComponentAssigned tests.
        /// </summary>
        private int m_AssignedComponentIndex = int.MaxValue;
        private SpectrumStatistics m_PeakSpectrumStatistics;

        /// <summary>
        /// Gets the peak to be matched with a component.
        /// </summary>
        public Peak Peak
        {
            get { return m_Peak; }
        }

        /// <summary>
        /// Gets the list of matches (containing the actual preference information).
        /// </summary>
        public IList<Match> Matches
        {
            get { return m_Matches; }
        }

        /// <summary>
        /// Gets or sets the index of the <see cref="ComponentNode"/> this peak matched best.
        /// </summary>
        public int AssignedComponentIndex
        {
            get
            {
                return m_AssignedComponentIndex;
            }
            set
            {
                m_AssignedComponentIndex = value;
            }
        }

        /// <summary>
        /// Returns the <see cref="ComponentNode"/> assigned to this peak, or <c>null</c>.
        /// </summary>
        public ComponentNode AssignedComponent
        {
            get
            {
                if (!HasComponentAssigned)
                {
                    return null;
                }

                // The assigned value is an index into Matches, so it stays valid only while that
                // list keeps its order.
                return m_Matches[m_AssignedComponentIndex].ComponentNode;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this peak has a component assigned.
        /// </summary>
        public bool HasComponentAssigned
        {
            get { return m_AssignedComponentIndex != int.MaxValue; }
        }

        /// <summary>
        /// Gets the retention time of <see cref="Peak"/>.
        /// </summary>
        public Double RetentionTime { get; private set; }

        /// <summary>
        /// Gets the spectrum of the peak, or <c>null</c>.
        /// </summary>
        public ISpectrum PeakSpectrum { get; private set; }

        /// <summary>
        /// Gets whether <see cref="PeakSpectrum"/> has been properly initialized. A value of <c>false</c> indicates,
        /// that the UV spectrum of the peak has not yet been computed, otherwise this peak's UV spectrum is known by now.
        /// </summary>
        public bool IsPeakSpectrumInitialized { get; private set; }

        /// <summary>
        /// Gets the statistical order of magnitude of <see cref="PeakSpectrum"/> or <c>null</c>, if <see cref="PeakSpectrum"/>
        /// is null.
        /// </summary>
        public SpectrumStatistics PeakSpectrumStatistics
        {
            get
            {
                SpectrumStatistics result = null;
                // Stays null until InitializePeakSpectrum has run. After that the statistics are
                // computed once and cached.
                if (IsPeakSpectrumInitialized && PeakSpectrum != null)
                {
                    if (m_PeakSpectrumStatistics == null)
                    {
                        m_PeakSpectrumStatistics = new SpectrumStatistics(PeakSpectrum);
                    }
                    result = m_PeakSpectrumStatistics;
                }
                return result;
            }
        }

        /// <summary>
        /// Initializes a new <see cref="PeakNode"/>.
        /// </summary>
        /// <param name="peak">A peak to be matched against <see cref="ComponentNode"/>s.</param>
        internal PeakNode(Peak peak)
        {
            m_Peak = peak;
            // Fixed at construction from the apex time and used for all order checks during
            // assignment.
            RetentionTime = peak.ApexPoint.X;
            m_Matches = new List<Match>();
        }

        /// <summary>
        /// Gets the position of the handed <paramref name="componentNode"/> in the matches of this peak,
        /// if it is preferred more than the <see cref="ComponentNode"/> currently assigned to this peak.
        /// </summary>
        /// <param name="componentNode">The component to be compared with the <see cref="ComponentNode"/>s assigned to this peak.</param>
        /// <returns>The index of the component, or <see cref="int.MaxValue"/> if it is not preferred more.</returns>
        public int GetIndexIfPreferredMoreThanCurrent(ComponentNode componentNode)
        {
            // Clamped so that an unassigned peak (int.MaxValue) searches all matches. An assigned
            // peak searches only entries before its current one, where a lower index means higher
            // preference.
            int bestIndex = Math.Min(m_AssignedComponentIndex, m_Matches.Count);
            for (int i = 0; i < bestIndex; i++)
            {
                if (m_Matches[i].ComponentNode == componentNode)
                {
                    return i;
                }
            }
            return int.MaxValue;
        }

        /// <summary>
        /// Overrides the parent's method. Returns just the peak's string representation.
        /// </summary>
        /// <returns>The debug string.</returns>
        public override String ToString()
        {
            return Peak.ToString();
        }

        /// <summary>
        /// Initializes <see cref="PeakSpectrum"/> using the handed <paramref name="evaluator"/>
        /// if <see cref="IsPeakSpectrumInitialized"/> is <c>false</c>. If this method is called
        /// twice with the same peak, the second call has no effect.
        /// </summary>
        /// <param name="evaluator">The evaluator to use for determining the spectrum. May be <c>null</c>,
        /// for whatever reasons.</param>
        /// <seealso cref="IsPeakSpectrumInitialized"/>
        public void InitializePeakSpectrum(UVSpectrumEvaluator evaluator)
        {
            if (!IsPeakSpectrumInitialized)
            {
                // Set before the attempt so that a failing spectrum read is never retried.
                // PeakSpectrum then stays null, which callers treat as no spectral match.
                IsPeakSpectrumInitialized = true;
                try
                {
                    // With no evaluator or no spectral reader, the spectrum simply stays null.
                    if (evaluator != null && evaluator.SpectralFieldReader != null)
                    {
                        PeakSpectrum = evaluator.GetPeakSpectrum(Peak, Peak.ApexPoint.X);
                    }
                }
                catch (Exception)
                {
                    // Ignore exceptions while accessing spectral info, if that fails, we just don't do X-Check.
                }
            }
        }
    }
}
