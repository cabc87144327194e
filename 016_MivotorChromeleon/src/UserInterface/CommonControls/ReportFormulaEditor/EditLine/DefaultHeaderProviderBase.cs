using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>
    /// The default headers of a column: formulas that show the injection, channel and component whose
    /// values the column's formula shows ("inj.name", "chm.channel", "peak.name"), or an empty text when
    /// the formula does not depend on one.
    /// </summary>
    public class DefaultHeaderProviderBase : IDefaultHeaderProvider
    {
        private const string EmptyHeader = "\"\"";
        private const string InjectionHeader = "inj.name";
        private const string ChannelHeader = "chm.channel";
        private const string ComponentHeader = "peak.name";

        // The report categories whose values belong to one peak or component, and those that belong
        // to one channel (all the peak ones, too).
        private static readonly string[] s_ComponentCategories = { "peak", "component", "peaktab", "peak_imported", "tube", "frac" };
        private static readonly string[] s_ChannelCategories = s_ComponentCategories.Concat(new[] { "chm", "det", "uiPeakGroup" }).ToArray();

        private readonly ICustomFormulaSource m_CustomFormulaSource;

        public DefaultHeaderProviderBase(ICustomFormulaSource customFormulaSource)
        {
            m_CustomFormulaSource = customFormulaSource;
        }

        public ICustomFormulaSource CustomFormulaSource
        {
            get { return m_CustomFormulaSource; }
        }

        public virtual string GetDefaultInjectionHeader(ReportFormula formula)
        {
            return formula != null && formula.FindAllReportCategories().Any(c => !string.Equals(c, FormulaHelper.Global, StringComparison.OrdinalIgnoreCase))
                ? InjectionHeader
                : EmptyHeader;
        }

        public virtual string GetDefaultChannelHeader(ReportFormula formula)
        {
            string header = EvaluateChannelHeaderSpecialCases(formula);
            if (!string.IsNullOrEmpty(header))
            {
                return header;
            }
            return UsesCategory(formula, s_ChannelCategories) ? ChannelHeader : EmptyHeader;
        }

        public virtual string GetDefaultComponentHeader(ReportFormula formula)
        {
            string header = EvaluateComponentHeaderSpecialCases(formula);
            if (!string.IsNullOrEmpty(header))
            {
                return header;
            }
            return UsesCategory(formula, s_ComponentCategories) ? ComponentHeader : EmptyHeader;
        }

        /// <summary>
        /// A column that shows the channel's name itself needs no channel header: an empty text;
        /// null for any other formula.
        /// </summary>
        public static string EvaluateChannelHeaderSpecialCases(ReportFormula formula)
        {
            return IsFormula(formula, ChannelHeader) ? EmptyHeader : null;
        }

        /// <summary>
        /// A column that shows the peak's name itself needs no component header: an empty text;
        /// null for any other formula.
        /// </summary>
        public static string EvaluateComponentHeaderSpecialCases(ReportFormula formula)
        {
            return IsFormula(formula, ComponentHeader) ? EmptyHeader : null;
        }

        /// <summary>
        /// The header formula that shows <paramref name="text"/> as it is: a string literal.
        /// </summary>
        public static string PrepareAsHeader(string text)
        {
            return "\"" + (text ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// A macro ($name) stands for a value the injection gives.
        /// </summary>
        public static bool IsMacro(string text)
        {
            return text != null && text.Length > 1 && text.StartsWith("$", StringComparison.Ordinal);
        }

        private static bool IsFormula(ReportFormula formula, string text)
        {
            return formula != null && formula.InvariantFormula != null &&
                   string.Equals(formula.InvariantFormula.Trim(), text, StringComparison.OrdinalIgnoreCase);
        }

        private static bool UsesCategory(ReportFormula formula, string[] categories)
        {
            return formula != null &&
                   formula.FindAllReportCategories().Any(c => categories.Contains(c, StringComparer.OrdinalIgnoreCase));
        }
    }
}
