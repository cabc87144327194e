using System;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.UserInterface.CommonControls.ProcessingMethodControls.ProcessingMethodCreationWizard;
using Xunit;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Tests
{
    /// <summary>
    /// The chromatogram of a signal: a signal made under an injection, as the data importer makes it,
    /// makes its chromatogram, which is evaluated with the injection's processing method (classic
    /// detection with its default parameters) when its peaks are asked for.
    /// </summary>
    public class ChromatogramTests : IDisposable
    {
        private const double PeakTime = 2.0;

        private ItemCache m_Cache;

        public void Dispose()
        {
            // the test's own cache (the one current at the end may be another's)
            m_Cache?.Dispose();
            ItemCache.Current = null;
        }

        [Fact]
        public void SignalMakesItsChromatogramWhichFindsTheBaselineAndThePeak()
        {
            // The user mode is off (every privilege granted), as in the data importer's tests.
            LogonData.SetUnitTestUserMode(false, new UserDatabasePolicies());
            ItemCache.Current = m_Cache = new ItemCache();
            var sequence = new Sequence("Run");
            var injection = new Injection("Sample 1");
            sequence.Injections.Add(injection);
            injection.Status.Value = (double)InjectionStatus.Finished;
            var method = new ProcessingMethod("Method", sequence) { DetectionAlgorithm = DetectionAlgorithmMode.Classic };
            method.BlankRunSubtraction.SubtractionMode = BlankRunSubtractionMode.NoBlankRunSubtraction;
            method.RetentionTimeDetermination = RetentionTimeDetermination.Absolute;
            injection.ProcessingMethod = method;

            var signal = new Signal(new NativeSignalReader(GaussianPeak(), Metadata("UV_VIS_1")), injection);

            IChromatogram chromatogram = signal.Chromatogram;
            Assert.NotNull(chromatogram);
            Assert.Null(chromatogram.Error);
            IPeak peak = Assert.Single(chromatogram.Peaks);
            Assert.InRange(peak.ApexPoint.X, PeakTime - 0.02, PeakTime + 0.02);
            Assert.InRange(peak.Height, 99, 101);
            Assert.InRange(peak.Area, 12.4, 12.7);
            IBaseline baseline = Assert.Single(chromatogram.Baselines);
            Assert.True(baseline[0].X <= peak.StartPoint.X && peak.EndPoint.X <= baseline[baseline.Count - 1].X);
            Assert.InRange(baseline.SignalValue(PeakTime), 4.9, 5.1);
        }

        /// <summary>
        /// Classic detection of two Gaussian peaks in a row (area 10, standard deviation 0.05 min, at 1.5
        /// and 3 min): each rise starts a new summit search, so the second peak is found whole like the
        /// first (a search that kept the first peak's summit split it at its apex into two peaks of no
        /// height, or, with the second peak at 3.5 min, never ended).
        /// </summary>
        [Fact]
        public void ClassicDetectionFindsEachOfTwoPeaksWhole()
        {
            LogonData.SetUnitTestUserMode(false, new UserDatabasePolicies());
            ItemCache.Current = m_Cache = new ItemCache();
            var sequence = new Sequence("Run");
            var injection = new Injection("Sample 1");
            sequence.Injections.Add(injection);
            injection.Status.Value = (double)InjectionStatus.Finished;
            var method = new ProcessingMethod("Method", sequence) { DetectionAlgorithm = DetectionAlgorithmMode.Classic };
            method.BlankRunSubtraction.SubtractionMode = BlankRunSubtractionMode.NoBlankRunSubtraction;
            method.RetentionTimeDetermination = RetentionTimeDetermination.Absolute;
            injection.ProcessingMethod = method;
            var points = new DataPointList();
            for (int i = 0; i <= 500; i++)
            {
                double time = i * 0.01, value = 5 + 0.02 * Math.Sin(i * 1.7);
                foreach (double apex in new[] { 1.5, 3.0 })
                    value += 10 / (0.05 * Math.Sqrt(2 * Math.PI)) * Math.Exp(-Math.Pow((time - apex) / 0.05, 2) / 2);
                points.Add(new DataPoint(time, value));
            }

            IPeak[] peaks = new Signal(new NativeSignalReader(points, Metadata("UV_VIS_1")), injection).Chromatogram.Peaks.Cast<IPeak>().ToArray();

            Assert.Equal(new[] { 1.5, 3.0 }, peaks.Select(peak => Math.Round(peak.ApexPoint.X, 2)));
            Assert.All(peaks, peak => Assert.InRange(peak.Height, 79.5, 80.1));
            Assert.All(peaks, peak => Assert.InRange(peak.Area, 9.9, 10.1));
        }

        /// <summary>
        /// With negative peaks detected and no baseline lock set, classic detection locks the baseline
        /// on every sample, so the end of a peak in a valley below the baseline's start (on a falling
        /// baseline) is no baseline point and the pair of peaks keeps one baseline (the lock used to
        /// be dropped on every other sample, so the first peak ended on the baseline or not by the
        /// sample it ended on).
        /// </summary>
        [Fact]
        public void ClassicDetectionOfNegativePeaksKeepsTheBaselineLocked()
        {
            LogonData.SetUnitTestUserMode(false, new UserDatabasePolicies());
            ItemCache.Current = m_Cache = new ItemCache();
            var sequence = new Sequence("Run");
            var injection = new Injection("Sample 1");
            sequence.Injections.Add(injection);
            injection.Status.Value = (double)InjectionStatus.Finished;
            var method = new ProcessingMethod("Method", sequence) { DetectionAlgorithm = DetectionAlgorithmMode.Classic };
            method.BlankRunSubtraction.SubtractionMode = BlankRunSubtractionMode.NoBlankRunSubtraction;
            method.RetentionTimeDetermination = RetentionTimeDetermination.Absolute;
            var setting = method.DetectionSettings.CreateNew();
            method.DetectionSettings.Add(setting);
            setting.ParameterName = DetectionParameterName.DetectNegativePeaks;
            setting.RetentionTime.Value = 0;
            setting.ParameterValue.Value = (double)DetectNegativePeaks.On;
            injection.ProcessingMethod = method;
            var points = new DataPointList();
            for (int i = 0; i <= 500; i++)
            {
                double time = i * 0.01, value = 15 - 2 * time + 0.02 * Math.Sin(i * 1.7);
                foreach (double apex in new[] { 2.0, 2.4 })
                    value += 100 * Math.Exp(-Math.Pow((time - apex) / 0.05, 2) / 2);
                points.Add(new DataPoint(time, value));
            }

            IChromatogram chromatogram = new Signal(new NativeSignalReader(points, Metadata("UV_VIS_1")), injection).Chromatogram;

            IPeak first = chromatogram.Peaks.Cast<IPeak>().First();
            Assert.Equal(2.0, first.ApexPoint.X, 2);
            IBaseline baseline = Assert.Single(chromatogram.Baselines);
            Assert.DoesNotContain(Enumerable.Range(0, baseline.Count), k => baseline[k].X == first.EndPoint.X);
        }

        /// <summary>
        /// A processing method made as the processing method wizard (038) makes it and left at its
        /// defaults (detection, retention time determination, blank run subtraction, a new component's
        /// type) finds the peak and identifies it.
        /// </summary>
        [Fact]
        public void AMethodMadeByTheWizardFindsThePeak()
        {
            LogonData.SetUnitTestUserMode(false, new UserDatabasePolicies());
            ItemCache.Current = m_Cache = new ItemCache();
            var sequence = new Sequence("Run");
            var injection = new Injection("Sample 1");
            sequence.Injections.Add(injection);
            injection.Status.Value = (double)InjectionStatus.Finished;
            var method = new ProcessingMethodCreationWizardContext(sequence, null, true) { SelectedName = "Method" }
                .CreateOrReplaceProcessingMethodUsingTransaction();
            method.Components.CreateComponent("Caffeine").Retention.Time.Value = PeakTime;
            injection.ProcessingMethod = method;

            IChromatogram chromatogram = new Signal(new NativeSignalReader(GaussianPeak(), Metadata("UV_VIS_1")), injection).Chromatogram;

            Assert.Null(chromatogram.Error);
            IPeak peak = Assert.Single(chromatogram.Peaks);
            Assert.InRange(peak.ApexPoint.X, PeakTime - 0.02, PeakTime + 0.02);
            Assert.Equal("Caffeine", peak.Name);
        }

        /// <summary>
        /// Smart (curvature-based) detection of a Gaussian peak, with the Smart detection parameters at
        /// their defaults (the type table gives a default to every parameter the detection reads).
        /// </summary>
        [Fact]
        public void SmartDetectionFindsThePeak()
        {
            LogonData.SetUnitTestUserMode(false, new UserDatabasePolicies());
            ItemCache.Current = m_Cache = new ItemCache();
            var sequence = new Sequence("Run");
            var injection = new Injection("Sample 1");
            sequence.Injections.Add(injection);
            injection.Status.Value = (double)InjectionStatus.Finished;
            var method = new ProcessingMethod("Method", sequence) { DetectionAlgorithm = DetectionAlgorithmMode.Smart };
            method.BlankRunSubtraction.SubtractionMode = BlankRunSubtractionMode.NoBlankRunSubtraction;
            method.RetentionTimeDetermination = RetentionTimeDetermination.Absolute;
            injection.ProcessingMethod = method;

            IChromatogram chromatogram = new Signal(new NativeSignalReader(GaussianPeak(), Metadata("UV_VIS_1")), injection).Chromatogram;

            Assert.Null(chromatogram.Error);
            IPeak peak = Assert.Single(chromatogram.Peaks);
            Assert.InRange(peak.ApexPoint.X, PeakTime - 0.02, PeakTime + 0.02);
            Assert.InRange(peak.Height, 99, 101);
            Assert.InRange(peak.Area, 12.4, 12.7);
        }

        /// <summary>
        /// Smart detection with the void peak considered and a dead time of 2 min searches the void
        /// volume from 1 to 3 min only (centred on the dead time), so a peak at 3.5 min on a falling
        /// baseline is still integrated (the search used to run to 4 min, and the peak's integration
        /// was inhibited).
        /// </summary>
        [Fact]
        public void SmartDetectionSearchesTheVoidVolumeAroundTheDeadTime()
        {
            LogonData.SetUnitTestUserMode(false, new UserDatabasePolicies());
            ItemCache.Current = m_Cache = new ItemCache();
            var sequence = new Sequence("Run");
            var injection = new Injection("Sample 1");
            sequence.Injections.Add(injection);
            injection.Status.Value = (double)InjectionStatus.Finished;
            var method = new ProcessingMethod("Method", sequence) { DetectionAlgorithm = DetectionAlgorithmMode.Smart };
            method.BlankRunSubtraction.SubtractionMode = BlankRunSubtractionMode.NoBlankRunSubtraction;
            method.RetentionTimeDetermination = RetentionTimeDetermination.Absolute;
            method.SmartDetection.SmartDetectionSettings.First(setting => setting.ParameterName == SmartDetectionParameterName.ConsiderVoidPeak).ParameterValue.Value = 1;
            method.DelayTimeSettings.DeadTime.Value = 2.0;
            injection.ProcessingMethod = method;
            var points = new DataPointList();
            for (int i = 0; i <= 1000; i++)
            {
                double time = i * 0.01;
                points.Add(new DataPoint(time, 10 - 0.5 * time + 0.02 * Math.Sin(i * 1.7) + 100 * Math.Exp(-Math.Pow((time - 3.5) / 0.05, 2) / 2)));
            }

            IChromatogram chromatogram = new Signal(new NativeSignalReader(points, Metadata("UV_VIS_1")), injection).Chromatogram;

            IPeak peak = Assert.Single(chromatogram.Peaks);
            Assert.InRange(peak.ApexPoint.X, 3.48, 3.52);
        }

        /// <summary>
        /// A new processing method takes the latest algorithm versions; its Smart (curvature-based)
        /// detection runs as of the method's Smart version, with that version's fixes.
        /// </summary>
        [Fact]
        public void SmartDetectionRunsAsOfTheMethodsSmartVersion()
        {
            ItemCache.Current = m_Cache = new ItemCache();
            var method = new ProcessingMethod("Method", new Sequence("Run"));

            var version = AlgorithmVersion.GetCobraVersion(method);
            Assert.Equal(KnownAlgorithmVersions.Smart72SR5, version.Version);
            Assert.True(version.Contains(CobraFix.CM7_20715_UsePeakCenterForBuildingPeakGroups));
        }

        /// <summary>
        /// Removing empty segments keeps the start point when only the second point repeats its time.
        /// </summary>
        [Fact]
        public void BaselineWithoutEmptySegmentsKeepsItsStart()
        {
            var baseline = new Baseline(new[] { new DataPoint(0, 5), new DataPoint(0, 6), new DataPoint(2, 5) });

            Assert.Equal(new[] { 0.0, 2.0 }, baseline.CreateWithoutEmptySegments().Select(point => point.X));
        }

        /// <summary>
        /// A changed-event handler that throws while a batch of delayed events is raised still ends
        /// the batch, so later changed events are raised again.
        /// </summary>
        [Fact]
        public void AThrowingHandlerEndsTheBatchOfDelayedEvents()
        {
            var events = new ChromatogramEvents(new ThrowingPublisher());
            events.SetAllEventsPending(true);
            var batch = new DelayedChromatogramEvents();
            DelayedChromatogramEvents.Register(events);

            Assert.Throws<InvalidOperationException>(() => batch.Dispose());
            Assert.False(DelayedChromatogramEvents.IsDelaying);
        }

        /// <summary>
        /// A component that takes its expected retention time from the last previous run, with the
        /// default mode (all injections), takes it from the nearest earlier run whatever its type: the
        /// sample just before, not the standard before that.
        /// </summary>
        [Fact]
        public void PreviousRetentionOfAllInjectionsTakesTheNearestSample()
        {
            LogonData.SetUnitTestUserMode(false, new UserDatabasePolicies());
            ItemCache.Current = m_Cache = new ItemCache();
            var sequence = new Sequence("Run");
            var method = new ProcessingMethod("Method", sequence) { DetectionAlgorithm = DetectionAlgorithmMode.Classic };
            method.BlankRunSubtraction.SubtractionMode = BlankRunSubtractionMode.NoBlankRunSubtraction;
            method.RetentionTimeDetermination = RetentionTimeDetermination.Absolute;
            IComponent component = method.Components.CreateComponent("Caffeine");
            component.Retention.Time.Value = PeakTime;
            component.Window.Width.Value = 0.3;
            component.PreviousRetention.Enabled = true;
            component.PreviousRetention.Option = PreviousRetentionOption.LastValue;
            IChromatogram current = null;
            foreach (var run in new[] { Tuple.Create(SampleType.Standard, 2.0), Tuple.Create(SampleType.Unknown, 2.1), Tuple.Create(SampleType.Unknown, 2.1) })
            {
                var injection = new Injection("Run " + sequence.Injections.Count);
                sequence.Injections.Add(injection);
                injection.Type.Value = (int)run.Item1;
                injection.Status.Value = (double)InjectionStatus.Finished;
                injection.InjectTime.Value = new DateTimeOffset(2024, 5, 6, 8, 0, 0, TimeSpan.Zero).AddMinutes(10 * sequence.Injections.Count);
                injection.ProcessingMethod = method;
                var points = new DataPointList();
                for (int i = 0; i <= 500; i++)
                    points.Add(new DataPoint(i * 0.01, 5 + 0.02 * Math.Sin(i * 1.7) + 100 * Math.Exp(-Math.Pow((i * 0.01 - run.Item2) / 0.05, 2) / 2)));
                current = new Signal(new NativeSignalReader(points, Metadata("UV_VIS_1")), injection).Chromatogram;
            }

            Assert.Equal(2.1, new SearchWindowEvaluator.Context(current).GetExpectedRetentionTime(component).Value, 2);
        }

        private class ThrowingPublisher : IChromatogramEventsPublisher
        {
            public ChromatogramModel Model => null;
            public ChromatogramState State => default(ChromatogramState);
            public bool IsPeakListLocked => false;
            public bool ArePrimaryResultsLocked => false;
            public EventHandler PeakListChanged => (sender, e) => throw new InvalidOperationException();
            public EventHandler PrimaryResultsChanged => null;
            public EventHandler ComponentAssignmentsChanged => null;
            public void NotifyOtherChromatogramsAboutChange() { }
        }

        /// <summary>
        /// A Gaussian peak (height 100, standard deviation 0.05 min, so an area of 12.53) at 2 min on a
        /// level baseline of 5 with a small ripple, sampled every 0.6 s for 5 min.
        /// </summary>
        private static DataPointList GaussianPeak()
        {
            var points = new DataPointList();
            for (int i = 0; i <= 500; i++)
            {
                double time = i * 0.01;
                double ripple = 0.02 * Math.Sin(i * 1.7);
                points.Add(new DataPoint(time, 5 + ripple + 100 * Math.Exp(-Math.Pow((time - PeakTime) / 0.05, 2) / 2)));
            }
            return points;
        }

        private static SignalMetadata Metadata(string channel)
        {
            return new SignalMetadata
            {
                ChannelName = channel,
                TimeAxis = new Axis("min", "Time"),
                SignalAxis = new Axis("mAU", "Absorbance"),
                DetectorDevice = "UV",
                IsFinished = true,
                IsContinuous = true,
            };
        }
    }
}
