/*
 * Holds the mass ranges of a total ion current formula, read from pairs of low and high mass
 * arguments. Header and unit come straight from the call's defaults. Parse fills MassRanges, and
 * ToArgumentStrings writes back only the ranges whose low bound is positive and not above the high
 * bound.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum.MassSpectrumResources")]
    class TotalIonCurrentParameters : IParameterContainer
    {
        readonly IList<MassRange> m_MassRanges = new List<MassRange>();
        public IList<MassRange> MassRanges
        {
            get { return m_MassRanges; }
        }


        public string GetHeaderFormula(VariableCall call)
        {
            return call.DefaultHeader;
        }

        public string GetUnitFormula(VariableCall call)
        {
            return call.DefaultUnit;
        }

        public Mivotor.Common.ReportFormula.Categories.ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            var result = new Mivotor.Common.ReportFormula.Categories.ParameterParseResult(this, arguments);

            MassRanges.Clear();
            // With a single argument, no range is read and no error is set.
            if (arguments.Length > 1)
            {
                var max = arguments.Length - 2;
                // At most the first eight arguments, four low/high pairs, are read. A trailing
                // unpaired argument is ignored, so five arguments give two ranges.
                for (int i = 0; i < 8; i += 2)
                {
                    if (i <= max)
                    {
                        double low, high;
                        if (double.TryParse(arguments[i], System.Globalization.NumberStyles.Float,
                                            localization.NumberFormat, out low) &&
                            double.TryParse(arguments[i + 1], System.Globalization.NumberStyles.Float,
                                            localization.NumberFormat, out high))
                        {
                            MassRanges.Add(new MassRange(low, high));
                        }
                        else
                        {
                            // Reading stops at the first pair that does not parse, and the ranges
                            // before it are kept. For example, "1", "5", "a", "9" keeps one range
                            // from 1 to 5 and reports the error.
                            result.Error = MassSpectrumResources.InvalidArguments_Error;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            // Each kept range becomes a single string, with low and high joined by a comma.
            return MassRanges.Where(item => item.Low > 0 && item.High >= item.Low).Select(item => string.Format("{0},{1}",
                                                                                                   item.Low.ToString(localization.NumberFormat),
                                                                                                   item.High.ToString(localization.NumberFormat))).ToArray();
        }
    }
}
