/*
 * Exposes one signal-to-noise estimate to report formulas as eight named, argument-free variables.
 * The constructor stores the estimate, and GetValue resolves a case-insensitive identifier against
 * the neutral category description and then reads the matching property.
 */
using System;

using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    class SignalToNoiseIntermediateResultsReportObject : ReportObjectBase
    {
        readonly private SignalToNoiseEstimation m_SignalToNoiseEstimation;

        public SignalToNoiseIntermediateResultsReportObject (SignalToNoiseEstimation results)
        {
            // A null estimate is rejected here, so GetValue can read properties without null
            // checks.
            if (results == null) {
                throw new ArgumentNullException ("results");
            }

            m_SignalToNoiseEstimation = results;
        }

        public SignalToNoiseEstimation SignalToNoiseEstimation { get { return m_SignalToNoiseEstimation; } }

        public override IReportObjectDescription Description {
            get { return SignalToNoiseIntermediateResultsReportCategory.NeutralInstance; }
        }

        public override ReportValue GetValue (string identifier, IReportVariableArguments arguments)
        {
            // None of these variables takes parameters, so any argument at all produces the
            // parameter-count error.
            if (arguments.Count > 0) {
                return InvalidParameterCountError (0);
            }

            // The identifier is normalised through the category so that, for example, "Ratio" or
            // "RATIO" reaches the "ratio" case.
            string id = ((SignalToNoiseIntermediateResultsReportCategory) Description).GetIdCaseInsensitively(identifier);
            switch (id)
            {
                case "num_noise_points" :
                    // The point count is cast to double, so a count of 25 is reported as 25.0.
                    return new ReportValue ((double) m_SignalToNoiseEstimation.NoiseNumPoints);

                case "noise_start_time" :
                    return new ReportValue (m_SignalToNoiseEstimation.NoiseStartTime);

                case "noise_end_time" :
                    return new ReportValue (m_SignalToNoiseEstimation.NoiseEndTime);

                case "signal" :
                    return new ReportValue (m_SignalToNoiseEstimation.Signal);

                case "noise" :
                    return new ReportValue (m_SignalToNoiseEstimation.Noise);

                case "ratio" :
                    return new ReportValue (m_SignalToNoiseEstimation.Ratio);

                case "offset" :
                    return new ReportValue (m_SignalToNoiseEstimation.Offset);

                case "slope" :
                    return new ReportValue (m_SignalToNoiseEstimation.Slope);

                // An unmatched name returns a report value carrying the error instead of throwing.
                default:
                    return new ReportValue (ReportUtilities.UnknownVariableException (
                        PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RESULTS, identifier));
            }
        }
    }
}
