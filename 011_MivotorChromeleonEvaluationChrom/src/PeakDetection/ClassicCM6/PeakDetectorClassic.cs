/*
 * Runs the classic PeakDetect algorithm for the chromatogram model builder. Detection and
 * inflection-point computation each build a new PeakDetect on the model, run one step, and copy
 * the results back into the model.
 */
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.ClassicCM6
{
    internal class PeakDetectorClassic : ChromatogramModelBuilder
    {
        protected override void DetectPeaks(ChromatogramModel model)
        {
            PeakDetect pdet = new PeakDetect(model, null);
            pdet.DetectPeaks(model);
            pdet.CopyResultsToModel(model, false);
            model.PeakListIsValid = true;
        }

        protected override void ComputeInflectionPoints(ChromatogramModel model)
        {
            ComputeInflectionPointsImplementation(model, null);
        }

        public static void ComputeInflectionPointsImplementation(
            ChromatogramModel model,
            AlgorithmVersion<ClassicFix> algorithmVersion = null
            )
        {
            PeakDetect pdet = new PeakDetect(model, algorithmVersion);
            // Starts from the peaks already stored in the model, so peaks must have been detected
            // and copied in before this runs.
            pdet.ReadResultsFromModel(model);
            pdet.ComputeInflectionPoints();
            pdet.CopyInflectionPointsToModel(model);
        }

        protected override bool ShowPeakDetectionExceptions(ChromatogramModel model)
        {
            // Exceptions are hidden only when the classic algorithm version is the initial one.
            if (model == null || model.ProcessingMethod == null)
                return true;
            return model.ProcessingMethod.AlgorithmVersions[DetectionAlgorithmMode.Classic] !=
                    KnownAlgorithmVersions.Initial;
        }
    }
}
