/*
 * Holds the arguments of an intensity formula. These are either a value type and ordinal handled
 * by the base parser, or the Mass choice followed by mass values. Parse and ToArgumentStrings are
 * matched, so the Mass form written out reads back as the same list of masses.
 * RelativeIntensityParameters differs only by returning true from Relative.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum.MassSpectrumResources")]
    class IntensityParameters : ParameterContainer
    {
        [Parameter(0)]
        public ComputeValueType ValueType
        {
            get;
            set;
        }

        [Parameter(1)]
        public int ValueOrdinal
        {
            get;
            set;
        }

        readonly IList<double> m_Masses = new List<double>();
        public IList<double> Masses
        {
            get { return m_Masses; }
        }

        public virtual bool Relative
        {
            get { return false; }
        }


        public IntensityParameters()
        {
            // The ordinal is 1 until a parse sets it.
            ValueOrdinal = 1;
        }

        public override ParameterParseResult Parse(string[] args, IParserLocalization localization)
        {
            ComputeValueType valueType;
            Masses.Clear();
            // Overwrite if mass provide
            if (args.Length >= 2 && ChoiceHelper.TryParse(StringHelper.Unquote(args[0]), out valueType) && valueType == ComputeValueType.Mass)
            {
                ValueType = ComputeValueType.Mass;
                Masses.Clear();
                // Masses that do not parse are skipped without an error. For example, the Mass
                // choice followed by "100.5", "x" and "200" yields the masses 100.5 and 200.
                for (int i = 1; i < args.Length; i++)
                {
                    double mass;
                    if (double.TryParse(args[i], System.Globalization.NumberStyles.Float,
                                        localization.NumberFormat, out mass))
                    {
                        Masses.Add(mass);
                    }
                }
            }
            // If no mass was read, the base parser handles the arguments, including a "Mass"
            // choice with no masses after it. Masses left over from an earlier parse are
            // cleared first.
            if (!Masses.Any())
            {
                return base.Parse(args, localization);
            }
            return new ParameterParseResult(this, args);
        }

        public override string[] ToArgumentStrings(IParserLocalization localization)
        {
            // Writes the quoted Mass choice first and then each mass in the localized number
            // format, which is the shape Parse expects; ValueOrdinal is not written in this form.
            if (ValueType == ComputeValueType.Mass)
            {
                var result = new List<string>(new[]
                {
                    StringHelper.Quote(ChoiceHelper.ToFormulaString(ValueType))
                });
                result.AddRange(Masses.Select(item => item.ToString(localization.NumberFormat)));
                return result.ToArray();
            }
            return base.ToArgumentStrings(localization);
        }
    }

    class RelativeIntensityParameters : IntensityParameters
    {
        public override bool Relative
        {
            get { return true; }
        }
    }
}
