using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.IntactDeconvolution
{
    /// <summary>
    /// A report object which provides report values for a specified IntactDeconvolutionComponent.
    /// </summary>
    public class IntactDeconvolutionComponentReportObject : ReportObjectBase
    {
        /// <summary>
        /// Component for report object.
        /// </summary>
        private readonly Brimerel.Chromeleon.IntactDeconvolutionData.Results.Component m_Component;

        /// <summary>
        /// Determines if using matched charge should return first matched charge when
        /// no charge is provided. Defaults to <see langword="false"/>.
        /// </summary>
        private readonly bool m_AllowAnyMatchedCharge;

        /// <summary>
        /// Constructs a report object that has IntactDeconvolutionComponent variables.
        /// </summary>
        /// <param name="component">Intact deconvolution component.</param>
        /// <param name="allowAnyMatchedCharge">Determines if using matched charge should return first matched charge when no charge is provided.</param>
        public IntactDeconvolutionComponentReportObject(Brimerel.Chromeleon.IntactDeconvolutionData.Results.Component component, bool allowAnyMatchedCharge = false)
        {
            m_Component = component;
            m_AllowAnyMatchedCharge = allowAnyMatchedCharge;
        }

        /// <inheritdoc/>
        public override IReportObjectDescription Description
        {
            get { return IntactDeconvolutionComponentReportCategory.NeutralInstance; }
        }

        /// <inheritdoc/>
        public override ReportValue GetDefaultValue()
        {
            // The default value shown for the object as a whole is the component id.
            return GetValue("componentId", ReportVariableArguments.Empty);
        }

        /// <inheritdoc/>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // A null component is accepted by the constructor, so every variable is guarded here
            // and reports an error value instead of throwing on the first member access.
            if (null == m_Component)
            {
                return ReportUtilities.Error("No Intact Deconvolution Component");
            }

            switch (identifier)
            {
                case "componentId":
                    return GetComponentId();
                case "mass":
                    return new ReportValue(m_Component.Mass);
                case "massPercentCv":
                    return new ReportValue(m_Component.MassPercentCv);
                case "fractionalAbundance":
                    return new ReportValue(m_Component.FractionalAbundance);
                case "relativeAbundance":
                    return new ReportValue(m_Component.RelativeAbundance);
                case "rtRangeLow":
                    // Range-backed values report NA when the range object is absent, so a formula
                    // gets a blank cell rather than an error.
                    return m_Component.RtRange != null ? new ReportValue(m_Component.RtRange.Low) : ReportValue.NA;
                case "rtRangeHigh":
                    return m_Component.RtRange != null ? new ReportValue(m_Component.RtRange.High) : ReportValue.NA;
                case "startRt":
                    return new ReportValue(m_Component.StartRt);
                case "endRt":
                    return new ReportValue(m_Component.EndRt);
                case "apexRt":
                    return new ReportValue(m_Component.ApexRt);
                case "apexRtPercentCv":
                    return new ReportValue(m_Component.ApexRtPercentCv);
                case "intensity":
                    return ComputeIntensity(arguments);
                case "intensityPercentCv":
                    return ComputeIntensityPercentCv(arguments);
                case "chargeStateCount":
                    // Counts are integers on the component but report values are numeric doubles,
                    // hence the explicit cast.
                    return new ReportValue((double)m_Component.NumberOfChargeStates);
                case "detectedIntervalCount":
                    return new ReportValue((double)m_Component.NumberOfDetectedIntervals);
                case "scanRangeLow":
                    return m_Component.ScanRange != null ? new ReportValue(m_Component.ScanRange.Low) : ReportValue.NA;
                case "scanRangeHigh":
                    return m_Component.ScanRange != null ? new ReportValue(m_Component.ScanRange.High) : ReportValue.NA;
                case "deltaMass":
                    return new ReportValue(m_Component.DeltaMass);
                case "proteinName":
                    return new ReportValue(m_Component.ProteinName);
                case "modification":
                    return new ReportValue(m_Component.Modification);
                case "matchedMassError":
                    return new ReportValue(m_Component.MatchedMassError);
                case "theoreticalMass":
                    return new ReportValue(m_Component.TheoreticalMass);
                case "drugLoad":
                    return new ReportValue((double)m_Component.DrugLoad);
                case "averageCharge":
                    return new ReportValue(m_Component.AverageCharge);
                case "chargeStateRangeLow":
                    return m_Component.ChargeStateRange != null ? new ReportValue(m_Component.ChargeStateRange.Low) : ReportValue.NA;
                case "chargeStateRangeHigh":
                    return m_Component.ChargeStateRange != null ? new ReportValue(m_Component.ChargeStateRange.High) : ReportValue.NA;
                case "numberOfFilesObserved":
                    return ComputeNumberOfFilesObserved(arguments);
                case "score":
                    return new ReportValue(m_Component.Score);
                case "scorePercentCv":
                    return new ReportValue(m_Component.ScorePercentCv);
                case "massStdDev":
                    return new ReportValue(m_Component.MassStdDev);
                case "ppmStdDev":
                    return new ReportValue(m_Component.PpmStdDev);
                case "matchedCharges":
                    return GetChargeValue(arguments);
                case "condition":
                    return new ReportValue(m_Component.Condition);
                default:
                    return new ReportValue(new UnknownReportVariableException(identifier));
            }
        }

        /// <summary>
        /// Compute intensity from matching source name or return default value.
        /// </summary>
        /// <param name="arguments">Report arguments.</param>
        /// <returns>Computed intensity from a named source.</returns>
        private ReportValue ComputeIntensity(IReportVariableArguments arguments)
        {
            // The source name is optional; with no argument, or a blank name, the component's
            // overall intensity is returned instead of a per-source value.
            if (arguments.Count > 0) // Intensity has a dynamic number of variable arguments, the first is optional
            {
                var sourceName = ReportUtilities.GetStringArgument(arguments, 0, 1); // source name
                // Whitespace-only names are treated as absent so they fall back to the default
                // rather than looking up a source with an empty name.
                if (!string.IsNullOrWhiteSpace(sourceName))
                {
                    return new ReportValue(m_Component.GetIntensity(sourceName));
                }
            }

            return new ReportValue(m_Component.Intensity); // Default intensity
        }

        /// <summary>
        /// Compute intensity percent score (CV) from matching source name or return default value.
        /// </summary>
        /// <param name="arguments">Report arguments.</param>
        /// <returns>Computed intensity percent score (CV) from a named source.</returns>
        private ReportValue ComputeIntensityPercentCv(IReportVariableArguments arguments)
        {
            // Same optional source-name rule as intensity: blank or missing name falls back to the
            // overall percent CV.
            if (arguments.Count > 0) // Intensity has a dynamic number of variable arguments, the first is optional
            {
                var sourceName = ReportUtilities.GetStringArgument(arguments, 0, 1); // source name
                if (!string.IsNullOrWhiteSpace(sourceName))
                {
                    return new ReportValue(m_Component.GetIntensityPercentCv(sourceName));
                }
            }

            return new ReportValue(m_Component.IntensityPercentCv); // Default intensityPercentCv
        }

        /// <summary>
        /// Compute the number of files observed from matching source name or return default value.
        /// </summary>
        /// <param name="arguments">Report arguments.</param>
        /// <returns>Computed number of files observed from a named source.</returns>
        private ReportValue ComputeNumberOfFilesObserved(IReportVariableArguments arguments)
        {
            // Same optional source-name rule as intensity: blank or missing name falls back to the
            // overall count of files observed.
            if (arguments.Count > 0) // NumberOfFilesObserved has a dynamic number of variable arguments, the first is optional
            {
                var sourceName = ReportUtilities.GetStringArgument(arguments, 0, 1); // source name
                if (!string.IsNullOrWhiteSpace(sourceName))
                {
                    return new ReportValue(m_Component.GetNumberOfFilesObserved(sourceName));
                }
            }

            return new ReportValue((double)m_Component.NumberOfFilesObserved); // Default numberOfFilesObserved
        }

        /// <summary>
        /// Gets the ComponentId from the IntactDeconvolutionComponent.
        /// </summary>
        /// <returns>ComponentId.</returns>
        private ReportValue GetComponentId()
        {
            // The identifier depends on the component's kind: component-level rows show level and
            // number, injection-level rows show the injection name, and any other row uses its
            // stored id.
            if (Brimerel.Chromeleon.IntactDeconvolutionData.Results.Component.IsComponentLevel(m_Component))
            {
                return new ReportValue(m_Component.Level + " " + m_Component.Number);
            }

            if (Brimerel.Chromeleon.IntactDeconvolutionData.Results.Component.IsInjectionLevel(m_Component))
            {
                return new ReportValue(m_Component.InjectionName);
            }

            return new ReportValue(m_Component.ComponentId);
        }

        /// <summary>
        /// Gets the array or matched charges for a component.
        /// </summary>
        /// <param name="arguments">The arguments should contain the charge number.</param>
        /// <returns>An IReportObject for the charge or NA when none found.</returns>
        private ReportValue GetChargeValue(IReportVariableArguments arguments)
        {
            IList<Brimerel.Chromeleon.IntactDeconvolutionData.Results.ChargeState> charges = m_Component.MatchedCharges;
            // An empty or missing charge list yields NA before the argument count is checked, so a
            // call without a charge number is not reported as a parameter error in that case.
            if (charges == null || charges.Count == 0)
            {
                return ReportValue.NA;
            }

            if (arguments.Count <= 0 && !m_AllowAnyMatchedCharge)
            {
                return InvalidParameterCountError(1);
            }

            // Charge state should exist as the first matched charge if a charge state was not provided.
            Brimerel.Chromeleon.IntactDeconvolutionData.Results.ChargeState desiredCharge = null;
            // The charge argument is 1-based: 1 selects the first matched charge, 2 the second.
            // Fractional values are truncated by the cast, so 2.7 selects the second.
            var chargeNumber = arguments.Count > 0 ? (int)arguments[0].NumericValue : 0;
            // Zero selects the first matched charge only when the owner allowed it; otherwise zero
            // and negative numbers fall through and yield NA.
            if (m_AllowAnyMatchedCharge && chargeNumber == 0)
            {
                desiredCharge = charges.ElementAtOrDefault(0);
            }
            else if (chargeNumber > 0)
            {
                // ElementAtOrDefault returns null past the end, so a charge number larger than the
                // list (for example 5 with three charges) gives NA rather than an exception.
                desiredCharge = charges.ElementAtOrDefault(chargeNumber - 1);
            }

            if (desiredCharge != null)
            {
                var charge = new MatchedChargesReportObject(desiredCharge);
                var value = new ReportValue(charge);

                return value;
            }

            return ReportValue.NA;
        }
    }
}
