/*
 * Checks that peak.ri on a peak gives an error value when there is nothing to compute a retention
 * index from. The test builds a finished injection with a classic processing method and a
 * synthetic signal that has one peak. It then evaluates the formula in a peak context.
 */
using System;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    public class RetentionIndexEvaluatorTests : IDisposable
    {
        private ItemCache m_Cache;

        public void Dispose()
        {
            m_Cache?.Dispose();
            ItemCache.Current = null;
        }

        /// <summary>
        /// With no component that gives a retention index, peak.ri is the not-enough-points error,
        /// not an index out of range.
        /// </summary>
        [Fact]
        public void APeakWithoutRetentionIndexComponents_GivesAnError()
        {
            // The user mode and the process-wide item cache are set before any data item is
            // created; Dispose clears them again.
            LogonData.SetUnitTestUserMode(false, new UserDatabasePolicies());
            ItemCache.Current = m_Cache = new ItemCache();
            var sequence = new Sequence("Run");
            var injection = new Injection("Sample 1");
            sequence.Injections.Add(injection);
            // The injection is marked finished so that its signal is evaluated.
            injection.Status.Value = (double)InjectionStatus.Finished;
            var method = new ProcessingMethod("Method", sequence) { DetectionAlgorithm = DetectionAlgorithmMode.Classic };
            // With no blank run subtracted, the peak is found on the raw points alone.
            method.BlankRunSubtraction.SubtractionMode = BlankRunSubtractionMode.NoBlankRunSubtraction;
            injection.ProcessingMethod = method;
            var points = new DataPointList();
            // 501 points from 0 to 5 minutes, 0.01 apart: a baseline of 5 plus a Gaussian peak of
            // height 100 at 2.0 minutes with a width of 0.05; for example, i = 200 gives 105.
            for (int i = 0; i <= 500; i++)
                points.Add(new DataPoint(i * 0.01, 5 + 100 * Math.Exp(-Math.Pow((i * 0.01 - 2.0) / 0.05, 2) / 2)));
            var metadata = new SignalMetadata
            {
                ChannelName = "UV_VIS_1", TimeAxis = new Axis("min", "Time"), SignalAxis = new Axis("mAU", "Absorbance"),
                DetectorDevice = "UV", IsFinished = true, IsContinuous = true,
            };
            // Single requires that detection finds exactly one peak.
            IPeak peak = Assert.Single(new Signal(new NativeSignalReader(points, metadata), injection).Chromatogram.Peaks);

            // The method defines no components, so no retention index component exists for the
            // formula.
            ReportValue value = new ReportFormula("peak.ri").ComputeResult(new PeakReportContext(peak, null, null));

            // The result is an error value; it is not an exception.
            Assert.True(value.IsError);
        }
    }
}
