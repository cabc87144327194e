/*
 * Maps spectra match criteria and spectrum derivative orders to display text from Resources.Enums,
 * and returns the enum name for anything not listed.
 */
using Mivotor.Chromeleon.Data.Interfaces;
using Resources = Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    public static class SpectraCompareExtensions
    {
        public static string ToLocalizedString(this SpectraMatchCriterion parameter)
        {
            switch (parameter)
            {
                // Three criteria have labels; a new SpectraMatchCriterion member falls to the
                // default and shows its code name.
                case SpectraMatchCriterion.LeastSquare:
                    return Resources.Enums.LeastSquare;
                case SpectraMatchCriterion.WeightedLeastSquare:
                    return Resources.Enums.WeightedLeastSquare;
                case SpectraMatchCriterion.Correlation:
                    return Resources.Enums.Correlation;
                default:
                    return parameter.ToString();
            }
        }

        public static string ToLocalizedString(this SpectrumDerivative parameter)
        {
            switch (parameter)
            {
                // None reuses the general Resources.Enums.None entry shared with the None values
                // of other enums, while the two derivative orders have their own entries.
                case SpectrumDerivative.None:
                    return Resources.Enums.None;
                case SpectrumDerivative.FirstDerivative:
                    return Resources.Enums.FirstDerivative;
                case SpectrumDerivative.SecondDerivative:
                    return Resources.Enums.SecondDerivative;
                default:
                    return parameter.ToString();
            }
        }
    }
}
