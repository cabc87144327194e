/*
 * Runs a trial peak detection on a new model built from an existing chromatogram's model, leaving
 * the original untouched. The settings path requires the source to have a processing method with
 * smart detection enabled. It runs the curvature-based detector with the given settings and the
 * source's intermediate results, stores the new intermediate results on the new model and rebuilds
 * it. The processing-method path builds a new model for that method and rebuilds it, storing
 * rebuild failures in Error instead of throwing. InitializationScope marks an updatable
 * chromatogram as Initializing for the lifetime of a using block.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    public class TrialDetection
    {
        /// <summary>
        /// Validation failures and detector exceptions from this path propagate to the caller; only
        /// the processing-method overloads capture rebuild errors in Error.
        /// </summary>
        public static TrialDetection RunTrialDetection(IChromatogram chromatogram, IList<ISmartDetectionSetting> settings)
        {
            return new TrialDetection(chromatogram, settings);
        }

        public static TrialDetection RunTrialDetection(IChromatogram chromatogram, IProcessingMethod method)
        {
            return new TrialDetection(chromatogram, method, cancelled: null);
        }

        public static TrialDetection RunTrialDetection(IChromatogram chromatogram, IProcessingMethod method, EventWaitHandle cancelled)
        {
            return new TrialDetection(chromatogram, method, cancelled);
        }

        /// <summary>
        /// Peaks, Baselines and Error all read through to the model produced by the constructor.
        /// </summary>
        public IList<IPeak> Peaks
        {
            get
            {
                return Model.Peaks;
            }
        }

        public IList<IBaseline> Baselines
        {
            get
            {
                return Model.Baselines;
            }
        }

        public Exception Error
        {
            get
            {
                return Model.Error;
            }
        }

        internal ChromatogramModel Model { get; private set; }

        private TrialDetection(IChromatogram chromatogram, IList<ISmartDetectionSetting> settings)
        {
            // Only the concrete Chromatogram type is accepted, because its Model supplies the
            // sample type, signal reader and intermediate results.
            var target = chromatogram as Chromatogram;

            if (chromatogram == null)
            {
                throw new ArgumentNullException("chromatogram");
            }
            if (target == null)
            {
                throw new ArgumentException(Resources.ErrorIsNotAnOriginalChromatogram);
            }
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            Initialize(target.Model, settings);
        }

        internal TrialDetection(ChromatogramModel source, IList<ISmartDetectionSetting> settings)
        {
            Initialize(source, settings);
        }

        private TrialDetection(IChromatogram chromatogram, IProcessingMethod method, EventWaitHandle cancelled)
        {
            var target = chromatogram as Chromatogram;

            if (chromatogram == null)
            {
                throw new ArgumentNullException("chromatogram");
            }
            if (target == null)
            {
                throw new ArgumentException(Resources.ErrorIsNotAnOriginalChromatogram);
            }
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            var source = target.Model;

            Model = new ChromatogramModel(source.SampleType,
                                          source.ChromatogramSignalReader,
                                          method);

            var builder = ChromatogramModelBuilder.CreateInstance(Model);

            // The single cancellation check runs after the builder is created and before the
            // rebuild. WaitOne(100) blocks for up to 100 ms when the handle is not signalled. The
            // resulting OperationCanceledException is thrown outside the try, so it is not stored
            // in Error.
            ThrowExceptionOnCancelled(cancelled);

            try
            {
                builder.RebuildOnly(Model);
            }
            catch (Exception e)
            {
                // Rebuild failures are stored rather than thrown, so callers must check Error
                // before trusting Peaks or Baselines.
                Model.Error = e;
            }
        }

        private static void ThrowExceptionOnCancelled(EventWaitHandle cancelled)
        {
            if (cancelled != null && cancelled.WaitOne(100))
            {
                throw new OperationCanceledException(Resources.CancelledByUser);
            }
        }

        /// <summary>
        /// All checks run before the new model is created. The detection parameters are read from
        /// the source, and anything other than smart detection is rejected.
        /// </summary>
        private void Initialize(ChromatogramModel source, IList<ISmartDetectionSetting> settings)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            if (source.ProcessingMethod == null)
            {
                throw new ArgumentException(Resources.ErrorNotAttachedToProcessingMethod, "source");
            }
            var detection = DetectionParametersLocation.GetLocation(source);

            if (detection.Algorithm != DetectionAlgorithmMode.Smart)
            {
                throw new ArgumentException(Resources.ErrorSmartDetectionMustBeEnabled);
            }

            Model = new ChromatogramModel(source.SampleType,
                                          source.ChromatogramSignalReader,
                                          source.ProcessingMethod);

            var detector = new PeakDetection.CurvatureBased.PeakDetector(PeakDetection.CurvatureBased.Configuration.Instance);

            var results = detector.DetectPeaks(Model,
                                               settings,
                                               source.CobraIntermediateResults);

            // The new intermediate results are stored on the new model before RebuildOnly runs on
            // it.
            Model.CobraIntermediateResults = new PeakDetectionIntermediateResults(results);

            detector.RebuildOnly(Model);
        }
    }

    /// <summary>
    /// The constructor begins an Initializing scope and Dispose ends it. Because Dispose is an
    /// explicit interface implementation, it is reached only through IDisposable, for example by a
    /// using statement.
    /// </summary>
    internal class InitializationScope : IDisposable
    {
        readonly IUpdatableChromatogram m_UpdatableChromatogram;

        public InitializationScope(IUpdatableChromatogram chromatogram)
        {
            if (chromatogram == null)
            {
                throw new ArgumentNullException("chromatogram");
            }
            m_UpdatableChromatogram = chromatogram;
            m_UpdatableChromatogram.BeginScope(ChromatogramState.Initializing);
        }

        void IDisposable.Dispose()
        {
            m_UpdatableChromatogram.EndScope(ChromatogramState.Initializing);
        }
    }
}
