using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Calibration.IntegrationTypes;
using Mivotor.Chromeleon.Evaluation.Calibration.Properties;

namespace Mivotor.Chromeleon.Evaluation.Calibration.StandardMethods
{
    /// <summary>
    /// How a calibration turns the responses of peaks into calibration points and amounts: with
    /// an external standard (the responses as they are) or an internal standard (the responses
    /// relative to the internal standard's peak).
    /// </summary>
    public abstract class StandardMethodBase
    {
        /// <summary>
        /// Whether the points of the calibration need the peak of the internal standard.
        /// </summary>
        public abstract bool RequiresAssociatedIstdPeak { get; }

        /// <summary>
        /// The amount the calibration gives for the summed response of the peaks (all of one
        /// injection).
        /// </summary>
        public AmountResult GetAmount(CalibrationResult calibration, IList<IPeak> peaks)
        {
            if (calibration == null)
                throw new ArgumentNullException(nameof(calibration));
            if (!calibration.IsSuccess)
                return AmountResult.Failed(calibration.ErrorMessage);
            if (peaks == null || peaks.Count == 0 || peaks[0] == null)
                return AmountResult.Failed(CalibrationResources.ErrNoPeak);
            double response = peaks.Sum(peak => calibration.IntegrationType.GetResponse(peak));
            double factor;
            string error;
            if (!TryGetResponseAndFactor(calibration, peaks[0], ref response, out factor, out error))
                return AmountResult.Failed(error);
            double amount = calibration.EvaluateAmount(response);
            if (double.IsNaN(amount) || double.IsInfinity(amount))
                return AmountResult.Failed(string.Format(CultureInfo.CurrentCulture, CalibrationResources.ErrResponseOutsideCurve, response, calibration.CalibratedComponent.Name.Value));
            return new AmountResult(amount * factor);
        }

        /// <summary>
        /// The amount the calibration gives for the peak; NaN if it gives none.
        /// </summary>
        public double GetAmount(CalibrationResult calibration, IPeak peak)
        {
            return GetAmount(calibration, new[] { peak }).Amount;
        }

        /// <summary>
        /// Turns the summed response of peaks into the response on the calibration curve and gives
        /// the factor that turns an amount of the curve into the amount of the peaks' injection.
        /// </summary>
        protected abstract bool TryGetResponseAndFactor(CalibrationResult calibration, IPeak peak, ref double response, out double factor, out string error);

        /// <summary>
        /// The amount and response of a standard on the calibration curve; false if the standard
        /// gives no point.
        /// </summary>
        internal abstract bool TryGetPointValues(CalibrationSourcePoint source, IIntegrationType integrationType, double? referenceInjectVolume, out double amount, out double response);
    }

    /// <summary>
    /// The responses of the peaks as they are, the amounts of the standards scaled to the
    /// reference inject volume.
    /// </summary>
    public class ExternalStandardMethod : StandardMethodBase
    {
        public override bool RequiresAssociatedIstdPeak
        {
            get { return false; }
        }

        protected override bool TryGetResponseAndFactor(CalibrationResult calibration, IPeak peak, ref double response, out double factor, out string error)
        {
            error = null;
            var injection = peak.Chromatogram == null ? null : peak.Chromatogram.Injection;
            factor = 1.0 / VolumeRatio(injection, calibration.ReferenceInjectVolume);
            return true;
        }

        internal override bool TryGetPointValues(CalibrationSourcePoint source, IIntegrationType integrationType, double? referenceInjectVolume, out double amount, out double response)
        {
            amount = source.Amount * VolumeRatio(source.Injection, referenceInjectVolume);
            response = source.Peak == null ? double.NaN : integrationType.GetResponse(source.Peak);
            return !double.IsNaN(amount) && !double.IsNaN(response);
        }

        /// <summary>
        /// The inject volume of the injection over the reference inject volume (1 where either is
        /// not known).
        /// </summary>
        private static double VolumeRatio(IInjection injection, double? referenceInjectVolume)
        {
            double? volume = injection == null ? null : injection.InjectVolume.Value;
            if (volume > 0 && referenceInjectVolume > 0)
                return volume.Value / referenceInjectVolume.Value;
            return 1.0;
        }
    }

    /// <summary>
    /// The responses relative to the response of the internal standard's peak in the same
    /// chromatogram, the amounts relative to the amount of the internal standard in the injection.
    /// </summary>
    public class InternalStandardMethod : StandardMethodBase
    {
        private readonly IComponent m_IstdComponent;

        public InternalStandardMethod(IComponent istdComponent)
        {
            if (istdComponent == null)
                throw new ArgumentNullException(nameof(istdComponent));
            m_IstdComponent = istdComponent;
        }

        public override bool RequiresAssociatedIstdPeak
        {
            get { return true; }
        }

        protected override bool TryGetResponseAndFactor(CalibrationResult calibration, IPeak peak, ref double response, out double factor, out string error)
        {
            factor = double.NaN;
            var chromatogram = peak.Chromatogram;
            var injection = chromatogram == null ? null : chromatogram.Injection;
            var istdPeaks = CalibrationHelper.GetInternalStandardPeaks(calibration.CalibratedComponent.StandardMethod, chromatogram);
            if (istdPeaks.Length != 1 || istdPeaks[0] == null || injection == null)
            {
                error = string.Format(CultureInfo.CurrentCulture, CalibrationResources.ErrMissingIstdPeak, m_IstdComponent.Name.Value, injection == null ? string.Empty : injection.Name);
                return false;
            }
            factor = GetIstdAmount(injection);
            if (double.IsNaN(factor))
            {
                error = string.Format(CultureInfo.CurrentCulture, CalibrationResources.ErrMissingIstdAmount, m_IstdComponent.Name.Value, injection.Name);
                return false;
            }
            response /= calibration.IntegrationType.GetResponse(istdPeaks[0]);
            error = null;
            return true;
        }

        internal override bool TryGetPointValues(CalibrationSourcePoint source, IIntegrationType integrationType, double? referenceInjectVolume, out double amount, out double response)
        {
            amount = double.NaN;
            response = double.NaN;
            if (source.Peak == null || source.IstdPeak == null)
                return false;
            amount = source.Amount / GetIstdAmount(source.Injection);
            response = integrationType.GetResponse(source.Peak) / integrationType.GetResponse(source.IstdPeak);
            return !double.IsNaN(amount) && !double.IsNaN(response);
        }

        /// <summary>
        /// The amount of the internal standard in the injection: the injection's ISTD amount where
        /// the internal standard is variable, otherwise the internal standard's amount for the
        /// injection's level (for injections without a level, the amount of its first level).
        /// </summary>
        internal double GetIstdAmount(IInjection injection)
        {
            var type = m_IstdComponent.StandardMethod.InternalStandardType;
            if (type == InternalStandardType.VariableInternal || type == InternalStandardType.VariableInternalExternal)
                return injection.IstdAmount.Value ?? double.NaN;
            double amount = CalibrationSourcePoint.GetLevelAmount(m_IstdComponent, injection.ConcentrationLevel.Value);
            return double.IsNaN(amount) ? CalibrationSourcePoint.GetFirstLevelAmount(m_IstdComponent) : amount;
        }
    }
}
