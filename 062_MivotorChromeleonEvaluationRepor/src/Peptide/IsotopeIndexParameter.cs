/*
 * Parses and writes the single argument of a peptide variable, which selects either one isotope by
 * index or the combined value. Parse fills the properties from text and reports failures through a
 * ParameterParseResult. ToArgumentStrings writes the properties back as one argument. Header and
 * unit are the call's defaults.
 */
using System;
using System.Globalization;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peptide
{
    /// <summary>
    /// <see cref="IParameterContainer"/> implementation for isotope index.
    /// </summary>
    internal class IsotopeIndexParameter : IParameterContainer
    {
        public static readonly string Combined = "combined";
        /// <summary>
        /// Smallest index that Parse accepts, and also the default index.
        /// </summary>
        public static readonly int MinIndex = 1;

        private bool m_UseCombinedIndex;
        private int m_Index;

        public IsotopeIndexParameter()
        {
            SetDefaultPropertiesValues();
        }

        private void SetDefaultPropertiesValues()
        {
            this.UseCombinedIndex = false;
            this.Index = MinIndex;
        }

        public bool UseCombinedIndex
        {
            get { return m_UseCombinedIndex; }
            set { m_UseCombinedIndex = value; }
        }

        public int Index
        {
            get { return m_Index; }
            set { m_Index = value; }
        }

        public string GetHeaderFormula(VariableCall call)
        {
            return call.DefaultHeader;
        }

        public string GetUnitFormula(VariableCall call)
        {
            return call.DefaultUnit;
        }

        public ParameterParseResult Parse(string[] arguments, IParserLocalization localization)
        {
            // Resets first so a failed parse leaves combined off and index 1, not values left over
            // from an earlier parse.
            SetDefaultPropertiesValues();

            var result = new ParameterParseResult(this, arguments);

            // Only the first argument is read; any further ones are ignored.
            if (arguments.Length < 1)
            {
                result.Error = String.Format(ReportUtilityResources.ERR_INVALID_PARAMETER_COUNT, 1);
                return result;
            }

            var argument = arguments[0];
            if (string.IsNullOrEmpty(argument))
            {
                result.Error = String.Format(PeptideVariableResources.ErrorInvalidIsotopeIndex, argument);
                return result;
            }

            // Matches only the word wrapped in double quote characters; a bare combined falls
            // through to the integer parse and fails there.
            this.UseCombinedIndex = argument == $"\"{Combined}\"";
            if (!this.UseCombinedIndex)
            {
                int index;
                // Parses with the report's number format, so 2 is accepted and 2.5 fails here.
                if (!Int32.TryParse(argument, NumberStyles.Integer, localization.NumberFormat, out index))
                {
                    result.Error = String.Format(PeptideVariableResources.ErrorInvalidIsotopeIndex, argument);
                    return result;
                }

                // Zero or negative values such as -1 parse as integers but are rejected here.
                if (index < MinIndex)
                {
                    result.Error = String.Format(PeptideVariableResources.ErrorInvalidIsotopeIndex, index);
                    return result;
                }

                this.Index = index;
            }
            return result;
        }

        public string[] ToArgumentStrings(IParserLocalization localization)
        {
            // The combined form is written through StringHelper.Quote, and an index is written
            // with the report's number format.
            var argument = this.UseCombinedIndex
                ? StringHelper.Quote(Combined)
                : this.Index.ToString(localization.NumberFormat);

            return new [] { argument };
        }
    }
}
