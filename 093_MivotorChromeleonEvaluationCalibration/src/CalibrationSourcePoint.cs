using System;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

namespace Mivotor.Chromeleon.Evaluation.Calibration
{
    /// <summary>
    /// What an injection gives a calibration of a component: the component's peak in the
    /// injection's chromatogram of the channel, the peak of its internal standard and the amount
    /// of the component the injection's concentration level holds.
    /// </summary>
    public class CalibrationSourcePoint
    {
        /// <param name="component">The calibrated component.</param>
        /// <param name="injection">The injection.</param>
        /// <param name="channel">The channel of the calibration.</param>
        /// <param name="dateTimeThreshold">Injections made later than this have no chromatogram for the calibration (null: no limit).</param>
        /// <param name="requiresIstdPeak">Whether the peak of the component's internal standard is looked for.</param>
        public CalibrationSourcePoint(IComponent component, IInjection injection, IChannel channel, DateTimeOffset? dateTimeThreshold, bool requiresIstdPeak)
        {
            if (component == null)
                throw new ArgumentNullException(nameof(component));
            if (injection == null)
                throw new ArgumentNullException(nameof(injection));
            Component = component;
            Injection = injection;
            Channel = channel;
            Chromatogram = channel == null ? null : InjectionExtensions.TryGetChromatogramIfInjectedBefore(injection, channel, dateTimeThreshold);
            if (Chromatogram != null && Chromatogram.Peaks != null)
            {
                Peak = Chromatogram.Peaks.GetPeakOfComponent(component);
                if (requiresIstdPeak)
                {
                    var istdPeaks = CalibrationHelper.GetInternalStandardPeaks(component.StandardMethod, Chromatogram);
                    IstdPeak = istdPeaks.Length == 1 ? istdPeaks[0] : null;
                }
            }
            Amount = GetAmount(component, injection);
        }

        public IComponent Component { get; private set; }

        public IInjection Injection { get; private set; }

        public IChannel Channel { get; private set; }

        /// <summary>
        /// The chromatogram of the channel, null if the injection has none (or was made too late).
        /// </summary>
        public IChromatogram Chromatogram { get; private set; }

        /// <summary>
        /// The peak of the component, null if none was found.
        /// </summary>
        public IPeak Peak { get; private set; }

        /// <summary>
        /// The peak of the internal standard, null if it was not looked for or not found.
        /// </summary>
        public IPeak IstdPeak { get; private set; }

        /// <summary>
        /// The amount of the component in the injection (0 in an unspiked injection; NaN if the
        /// injection's level gives none).
        /// </summary>
        public double Amount { get; private set; }

        /// <summary>
        /// The amount of a component in an injection: the value of the component for the
        /// injection's concentration level.
        /// </summary>
        internal static double GetAmount(IComponent component, IInjection injection)
        {
            if (injection.Is(SampleType.Unspiked))
                return 0.0;
            return GetLevelAmount(component, injection.ConcentrationLevel.Value);
        }

        internal static double GetLevelAmount(IComponent component, string level)
        {
            ICustomFieldValue value;
            if (string.IsNullOrEmpty(level) || component.ConcentrationValues == null || !component.ConcentrationValues.TryGetByShortName(level, out value))
                return double.NaN;
            return NumberOf(value);
        }

        /// <summary>
        /// The first amount the component's concentration levels give (NaN if none does).
        /// </summary>
        internal static double GetFirstLevelAmount(IComponent component)
        {
            if (component.ConcentrationValues == null)
                return double.NaN;
            return component.ConcentrationValues.GetSortedLevels().Select(NumberOf).Where(amount => !double.IsNaN(amount)).DefaultIfEmpty(double.NaN).First();
        }

        private static double NumberOf(ICustomFieldValue value)
        {
            var number = value == null ? null : value.Value as INumericValue;
            return number != null && number.Value.HasValue ? number.Value.Value : double.NaN;
        }
    }
}
