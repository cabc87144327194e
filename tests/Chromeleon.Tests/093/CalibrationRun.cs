using System;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Calibration.Tests
{
    /// <summary>
    /// A sequence held by the item layer (not saved) with the processing method "Assay" and its
    /// concentration levels, whose injections get a UV signal with one Gaussian peak per component
    /// (at the component's retention time, of the area the test gives); the chromatogram evaluation
    /// (011) finds and identifies the peaks.
    /// </summary>
    internal sealed class CalibrationRun : IDisposable
    {
        public const string Channel = "UV_VIS_1";

        /// <summary>The height of a peak of area 1 (standard deviation 0.05 min).</summary>
        private const double HeightPerArea = 1.0 / (0.05 * 2.5066282746310002);

        private readonly string[] m_Levels;
        private readonly ItemCache m_Cache;

        public CalibrationRun(params string[] levels)
        {
            LogonData.SetUnitTestUserMode(false, new UserDatabasePolicies());
            ItemCache.Current = m_Cache = new ItemCache();
            Sequence = new Sequence("Run");
            Method = new ProcessingMethod("Assay", Sequence) { DetectionAlgorithm = DetectionAlgorithmMode.Classic };
            Method.BlankRunSubtraction.SubtractionMode = BlankRunSubtractionMode.NoBlankRunSubtraction;
            Method.RetentionTimeDetermination = RetentionTimeDetermination.Absolute;
            m_Levels = levels;
            foreach (string level in levels)
                Method.Components.ConcentrationLevelCollection.Add(level, level);
        }

        public ISequence Sequence { get; private set; }

        public IProcessingMethod Method { get; private set; }

        public void Dispose()
        {
            // the run's own cache (the one current at the end may be another's)
            m_Cache.Dispose();
            ItemCache.Current = null;
        }

        /// <summary>
        /// A component eluting at the time, with its amounts of the levels (in the order they were given).
        /// </summary>
        public IComponent AddComponent(string name, double retentionTime, params double[] amounts)
        {
            var component = Method.Components.CreateComponent(name);
            component.Retention.Time.Value = retentionTime;
            component.Window.Width.Value = 0.2;
            for (int i = 0; i < amounts.Length; i++)
                ((INumericValue)component.ConcentrationValues.GetByShortName(m_Levels[i]).Value).Value = amounts[i];
            return component;
        }

        /// <summary>
        /// A finished injection of the method whose signal has a peak of the given area for each
        /// component (components with no area have no peak).
        /// </summary>
        public IInjection Inject(string name, double type, string level, params Tuple<IComponent, double>[] peaks)
        {
            var injection = new Injection(name);
            Sequence.Injections.Add(injection);
            injection.Type.Value = type;
            injection.ProcessingMethodName.Value = Method.Name;
            if (level != null)
                injection.ConcentrationLevel.Value = level;
            injection.Status.Value = (double)InjectionStatus.Finished;
            injection.InjectTime.Value = new DateTimeOffset(2024, 5, 6, 8, 0, 0, TimeSpan.Zero).AddMinutes(10 * Sequence.Injections.Count);
            injection.ProcessingMethod = Method;
            var points = new DataPointList();
            for (int i = 0; i <= 500; i++)
            {
                double time = i * 0.01;
                double value = 5 + 0.02 * Math.Sin(i * 1.7);
                foreach (var peak in peaks)
                {
                    double apex = peak.Item1.Retention.Time.Value.Value;
                    value += peak.Item2 * HeightPerArea * Math.Exp(-Math.Pow((time - apex) / 0.05, 2) / 2);
                }
                points.Add(new DataPoint(time, value));
            }
            new Signal(new NativeSignalReader(points, new SignalMetadata
            {
                ChannelName = Channel,
                TimeAxis = new Axis("min", "Time"),
                SignalAxis = new Axis("mAU", "Absorbance"),
                DetectorDevice = "UV",
                IsFinished = true,
                IsContinuous = true,
            }), injection);
            return injection;
        }

        public IChromatogram ChromatogramOf(IInjection injection)
        {
            return injection.Signals.Values.Single().Chromatogram;
        }

        public IPeak PeakOf(IInjection injection, IComponent component)
        {
            return ChromatogramOf(injection).Peaks.GetPeakOfComponent(component);
        }

        /// <summary>
        /// The calibration of the component for the injection, as the report's peak variables ask for it.
        /// </summary>
        public CalibrationResult Calibrate(IInjection injection, IComponent component)
        {
            var chromatogram = ChromatogramOf(injection);
            return CalibrationHelper.Calibrate(Method, injection, component, ChannelHelpers.GetChannel(chromatogram), null, false);
        }

        public static Tuple<IComponent, double> Peak(IComponent component, double area)
        {
            return Tuple.Create(component, area);
        }
    }
}
