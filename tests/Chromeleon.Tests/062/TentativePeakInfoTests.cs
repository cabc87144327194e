/*
 * Checks that a tentative identification of a detected peak reports its search hit's probability
 * in percent. The test installs a fresh item cache as the current one. It builds a finished
 * injection with a classic detection method and no blank subtraction, then detects one peak in a
 * generated signal. That peak and a single 85 percent hit go to the report object.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    public class TentativePeakInfoTests : IDisposable
    {
        private ItemCache m_Cache;

        public void Dispose()
        {
            m_Cache?.Dispose();
            // The test makes its cache the current one, so clearing Current keeps it from reaching
            // later tests.
            ItemCache.Current = null;
        }

        /// <summary>
        /// The tentative peak's probability has a percent unit, so the best hit's probability of
        /// 85 percent reads 85, not 0.85.
        /// </summary>
        [Fact]
        public void ProbabilityOfATentativePeakIsTheHitsPercentage()
        {
            LogonData.SetUnitTestUserMode(false, new UserDatabasePolicies());
            ItemCache.Current = m_Cache = new ItemCache();
            var sequence = new Sequence("Run");
            var injection = new Injection("Sample 1");
            sequence.Injections.Add(injection);
            injection.Status.Value = (double)InjectionStatus.Finished;
            var method = new ProcessingMethod("Method", sequence) { DetectionAlgorithm = DetectionAlgorithmMode.Classic };
            method.BlankRunSubtraction.SubtractionMode = BlankRunSubtractionMode.NoBlankRunSubtraction;
            injection.ProcessingMethod = method;
            var points = new DataPointList();
            // There are 501 points 0.01 min apart over 0 to 5 min. Each is a baseline of 5 plus a
            // Gaussian of height 100 centred at 2.0 min with width 0.05. That gives 105 at i = 200
            // and 5 + 100·e^-2 ≈ 18.5 at 2.1 min.
            for (int i = 0; i <= 500; i++)
                points.Add(new DataPoint(i * 0.01, 5 + 100 * Math.Exp(-Math.Pow((i * 0.01 - 2.0) / 0.05, 2) / 2)));
            var metadata = new SignalMetadata
            {
                ChannelName = "UV_VIS_1", TimeAxis = new Axis("min", "Time"), SignalAxis = new Axis("mAU", "Absorbance"),
                DetectorDevice = "UV", IsFinished = true, IsContinuous = true,
            };
            // Assert.Single fails unless detection yields exactly one peak.
            IPeak peak = Assert.Single(new Signal(new NativeSignalReader(points, metadata), injection).Chromatogram.Peaks);
            var hit = new SearchHit { HitProbability = 85, NistSpectrum = new NistSpectrum { Name = "Caffeine" } };

            ReportValue value = new TentativeIdReportObject(peak, new List<SearchHit> { hit }, false).GetValue("probability", ReportVariableArguments.Empty);

            Assert.Equal(85.0, value.NumericValue, 6);
        }
    }
}
