/*
 * Captures the inputs a spectral library search depends on: a hash of the libraries and processing
 * method, and the peak apex time. In peak-dependent background subtraction mode only, it also
 * records the left and right subtraction edges. Two snapshots are equal only when all four values
 * match exactly, and that equality decides whether cached hits are still valid.
 */
using System.Collections.Generic;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring;
using Mivotor.Chromeleon.Evaluation.Spectrum;


namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache
{
    class SpectralLibrarySearchHitListDependencies
    {

        readonly DependencyHash m_ProcessingMethodHash;
        readonly double m_LeftBackgroundSubtractionEdge;
        readonly double m_RightBackgroundSubtractionEdge;
        readonly double m_PeakRetentionTime;


        public SpectralLibrarySearchHitListDependencies(
            Peak peak,
            IEnumerable<ISpectraLibrary> libraries,
            IProcessingMethod processingMethod)
        {
            m_ProcessingMethodHash = DependencyHashProvider.GetSpectralLibraryScreeningDependencyHash(
                libraries,
                processingMethod);

            m_PeakRetentionTime = peak.ApexPoint.X;

            // In other modes both edges stay 0, so they never differ between snapshots and do not
            // affect equality.
            if (processingMethod.UVSettings.BackgroundSubtractionMode == BackgroundSubtractionMode.PeakDependantSubtraction)
            {
                EvaluatedSpectrumUtilities.FindBackgroundSubtractionEdges(
                    peak,
                    out m_LeftBackgroundSubtractionEdge,
                    out m_RightBackgroundSubtractionEdge);
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as SpectralLibrarySearchHitListDependencies;

            return other != null
                && (other.m_ProcessingMethodHash == m_ProcessingMethodHash)
                && (other.m_PeakRetentionTime == m_PeakRetentionTime)
                && (other.m_LeftBackgroundSubtractionEdge == m_LeftBackgroundSubtractionEdge)
                && (other.m_RightBackgroundSubtractionEdge == m_RightBackgroundSubtractionEdge);
        }

        /// <summary>
        /// Only the apex time is hashed. Objects that are equal share that time, so the hash stays
        /// consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return m_PeakRetentionTime.GetHashCode();
        }

    }
}
