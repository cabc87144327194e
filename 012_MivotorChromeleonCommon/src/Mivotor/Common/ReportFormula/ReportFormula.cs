using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>How formulas are written for a culture: the number format and the separator between arguments.</summary>
    public interface IParserLocalization
    {
        NumberFormatInfo NumberFormat { get; }

        /// <summary>The separator between the arguments of a function ("," invariant, ";" where the decimal separator is a comma).</summary>
        string ListSeparator { get; }
    }

    /// <summary>The localization of a culture; without a culture, the invariant one formulas are stored in.</summary>
    public class ParserLocalization : IParserLocalization
    {
        public ParserLocalization()
            : this(CultureInfo.InvariantCulture)
        {
        }

        public ParserLocalization(CultureInfo culture)
        {
            if (culture == null)
                throw new ArgumentNullException(nameof(culture));
            NumberFormat = culture.NumberFormat;
            ListSeparator = NumberFormat.NumberDecimalSeparator == "," ? ";" : ",";
        }

        public NumberFormatInfo NumberFormat { get; }

        public string ListSeparator { get; }
    }

    /// <summary>What the whole of a formula is.</summary>
    public enum FormulaNodeType
    {
        /// <summary>A constant number.</summary>
        Number,

        /// <summary>A constant text in quotes.</summary>
        String,

        /// <summary>Anything else: variables, functions and operators.</summary>
        Expression
    }

    /// <summary>The root of a formula as far as this parser reads it: a constant number, a constant text, or an expression.</summary>
    public class FormulaNode
    {
        public FormulaNode(FormulaNodeType type, double constNumber = 0, string constString = null)
        {
            Type = type;
            ConstNumber = constNumber;
            ConstString = constString;
        }

        public FormulaNodeType Type { get; }

        public double ConstNumber { get; }

        public string ConstString { get; }
    }

    /// <summary>
    /// A report formula, held in the invariant form it is stored in and shown in the form of a
    /// localization: numbers take the localization's decimal separator and arguments its list
    /// separator; texts in quotes are left as they are.
    /// </summary>
    public class ReportFormula
    {
        private static readonly IParserLocalization s_Invariant = new ParserLocalization();

        private string m_InvariantFormula = string.Empty;

        public ReportFormula()
            : this(s_Invariant)
        {
        }

        public ReportFormula(IParserLocalization localization)
        {
            Localization = localization ?? s_Invariant;
        }

        /// <summary>A formula given in the invariant form.</summary>
        public ReportFormula(string invariantFormula)
            : this(s_Invariant)
        {
            InvariantFormula = invariantFormula;
        }

        /// <summary>A formula given in the form of the localization.</summary>
        public ReportFormula(IParserLocalization localization, string formula)
            : this(localization)
        {
            Formula = formula;
        }

        public static IParserLocalization InvariantParserLocalization => s_Invariant;

        public static IParserLocalization CreateCurrentThreadParserLocalization()
        {
            return new ParserLocalization(CultureInfo.CurrentCulture);
        }

        public IParserLocalization Localization { get; }

        public string InvariantFormula
        {
            get { return m_InvariantFormula; }
            set { m_InvariantFormula = value ?? string.Empty; }
        }

        /// <summary>The formula in the form of the localization.</summary>
        public string Formula
        {
            get { return Translate(m_InvariantFormula, s_Invariant, Localization); }
            set { m_InvariantFormula = Translate(value ?? string.Empty, Localization, s_Invariant); }
        }

        /// <summary>What the whole formula is; null for an empty formula.</summary>
        public FormulaNode FormulaRootNode
        {
            get
            {
                string text = m_InvariantFormula.Trim();
                if (text.Length == 0)
                    return null;
                double number;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return new FormulaNode(FormulaNodeType.Number, number);
                int end;
                string constant;
                if (text[0] == '"' && ReadString(text, 0, out end, out constant) && end == text.Length)
                    return new FormulaNode(FormulaNodeType.String, 0, constant);
                return new FormulaNode(FormulaNodeType.Expression);
            }
        }

        public override string ToString()
        {
            return Formula;
        }

        /// <summary>Reads a text in quotes starting at start ("" stands for a quote); end is the index after it.</summary>
        internal static bool ReadString(string text, int start, out int end, out string value)
        {
            var builder = new StringBuilder();
            int index = start + 1;
            while (index < text.Length)
            {
                if (text[index] == '"')
                {
                    if (index + 1 < text.Length && text[index + 1] == '"')
                    {
                        builder.Append('"');
                        index += 2;
                        continue;
                    }
                    end = index + 1;
                    value = builder.ToString();
                    return true;
                }
                builder.Append(text[index++]);
            }
            end = text.Length;
            value = builder.ToString();
            return false;
        }

        private static string Translate(string text, IParserLocalization from, IParserLocalization to)
        {
            string fromDecimal = from.NumberFormat.NumberDecimalSeparator;
            string toDecimal = to.NumberFormat.NumberDecimalSeparator;
            if (fromDecimal == toDecimal && from.ListSeparator == to.ListSeparator)
                return text;
            var builder = new StringBuilder(text.Length);
            int index = 0;
            while (index < text.Length)
            {
                char c = text[index];
                if (c == '"')
                {
                    int end;
                    string ignored;
                    ReadString(text, index, out end, out ignored);
                    builder.Append(text, index, end - index);
                    index = end;
                }
                else if (char.IsDigit(c) && (index == 0 || !IsNamePart(text[index - 1])))
                {
                    // A number: its digits, a decimal separator followed by digits, an exponent.
                    int start = index;
                    while (index < text.Length && char.IsDigit(text[index]))
                        index++;
                    builder.Append(text, start, index - start);
                    if (string.CompareOrdinal(text, index, fromDecimal, 0, fromDecimal.Length) == 0
                        && index + fromDecimal.Length < text.Length && char.IsDigit(text[index + fromDecimal.Length]))
                    {
                        builder.Append(toDecimal);
                        index += fromDecimal.Length;
                        start = index;
                        while (index < text.Length && char.IsDigit(text[index]))
                            index++;
                        builder.Append(text, start, index - start);
                    }
                }
                else if (IsNamePart(c))
                {
                    int start = index;
                    while (index < text.Length && (IsNamePart(text[index]) || char.IsDigit(text[index])))
                        index++;
                    builder.Append(text, start, index - start);
                }
                else if (string.CompareOrdinal(text, index, from.ListSeparator, 0, from.ListSeparator.Length) == 0)
                {
                    builder.Append(to.ListSeparator);
                    index += from.ListSeparator.Length;
                }
                else
                {
                    builder.Append(c);
                    index++;
                }
            }
            return builder.ToString();
        }

        private static bool IsNamePart(char c)
        {
            return char.IsLetter(c) || c == '_';
        }
    }

    /// <summary>What formulas refer to.</summary>
    public static class FormulaHelper
    {
        /// <summary>The category custom formulas are referred to by: "cf.name".</summary>
        public const string CustomFormulaCategory = "cf";

        /// <summary>The names of the custom formulas the formula refers to ("cf.name"), each once, in the order they appear; texts in quotes are skipped.</summary>
        public static IList<string> ExtractCustomFormulaNames(ReportFormula formula)
        {
            var names = new List<string>();
            if (formula == null)
                return names;
            string text = formula.InvariantFormula;
            int index = 0;
            while (index < text.Length)
            {
                char c = text[index];
                if (c == '"')
                {
                    int end;
                    string ignored;
                    ReportFormula.ReadString(text, index, out end, out ignored);
                    index = end;
                    continue;
                }
                if (char.IsLetter(c) || c == '_')
                {
                    int start = index;
                    while (index < text.Length && (char.IsLetterOrDigit(text[index]) || text[index] == '_' || text[index] == '.'))
                        index++;
                    string name = text.Substring(start, index - start);
                    string[] parts = name.Split('.');
                    if (parts.Length >= 2 && string.Equals(parts[0], CustomFormulaCategory, StringComparison.OrdinalIgnoreCase)
                        && parts[1].Length > 0 && !names.Contains(parts[1]))
                        names.Add(parts[1]);
                    continue;
                }
                index++;
            }
            return names;
        }
    }
}
