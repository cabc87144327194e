using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Common.ReportFormula.Categories;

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

    /// <summary>
    /// A report formula, held in the invariant form it is stored in and shown in the form of a
    /// localization: numbers take the localization's decimal separator and arguments its list
    /// separator; texts in quotes are left as they are.
    /// </summary>
    public class ReportFormula
    {
        private static readonly IParserLocalization s_Invariant = new ParserLocalization();

        private string m_InvariantFormula = string.Empty;
        private bool m_Parsed;
        private IFormulaTreeNode m_RootNode;
        private FormulaParseException m_ParseError;

        public ReportFormula()
            : this(s_Invariant)
        {
        }

        public ReportFormula(IParserLocalization localization)
        {
            ParserLocalization = localization ?? s_Invariant;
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

        /// <summary>The form the formula is given and shown in; a formula set before keeps its invariant form.</summary>
        public IParserLocalization ParserLocalization { get; set; }

        public string InvariantFormula
        {
            get { return m_InvariantFormula; }
            set
            {
                m_InvariantFormula = value ?? string.Empty;
                m_Parsed = false;
            }
        }

        /// <summary>The formula in the form of the localization.</summary>
        public string Formula
        {
            get { return Translate(m_InvariantFormula, s_Invariant, ParserLocalization); }
            set { InvariantFormula = Translate(value ?? string.Empty, ParserLocalization, s_Invariant); }
        }

        /// <summary>The root of the parsed formula; null for an empty formula or one that does not parse.</summary>
        public IFormulaTreeNode FormulaRootNode
        {
            get
            {
                EnsureParsed();
                return m_RootNode;
            }
        }

        /// <summary>Why the formula does not parse (with the position); null when it parses.</summary>
        public FormulaParseException ParseError
        {
            get
            {
                EnsureParsed();
                return m_ParseError;
            }
        }

        /// <summary>
        /// The value of the formula in the context: names are asked of the context, paths of names
        /// of the objects the names before them give. A formula that does not parse or cannot be
        /// computed gives an error value.
        /// </summary>
        public ReportValue ComputeResult(IReportObject context)
        {
            EnsureParsed();
            if (m_ParseError != null)
                return new ReportValue(m_ParseError);
            if (m_RootNode == null)
                return new ReportValue(new FormulaEvaluationException("The formula is empty."));
            ReportValue result = FormulaTreeNode.Compute(m_RootNode, context);
            if (result.IsObject && result.ObjectValue is IAutoDefaultValue)
                result = result.ObjectValue.GetDefaultValue() ?? result;
            return result;
        }

        /// <summary>
        /// The categories the formula uses, each once: the first name of each path ("peak" of
        /// "peak.area"); a name without path (a global function such as "if") counts as
        /// <see cref="FormulaHelper.Global"/>.
        /// </summary>
        public IEnumerable<string> FindAllReportCategories()
        {
            var categories = new List<string>();
            foreach (IFormulaTreeNode node in FindAllReportCategoryNodes())
            {
                bool isPath = node.ParentNode != null && node.ParentNode.Type == FormulaNodeType.QualifiedIdentifier;
                string category = isPath ? node.Identifier : FormulaHelper.Global;
                if (!categories.Contains(category, StringComparer.OrdinalIgnoreCase))
                    categories.Add(category);
            }
            return categories;
        }

        /// <summary>
        /// The first name node of each path and each name without path, in the order they stand
        /// (parameters included); <see cref="FormulaHelper.NextIdentifierNode"/> goes along a path.
        /// </summary>
        public IEnumerable<IFormulaTreeNode> FindAllReportCategoryNodes()
        {
            var nodes = new List<IFormulaTreeNode>();
            CollectCategoryNodes(FormulaRootNode, nodes);
            return nodes;
        }

        private static void CollectCategoryNodes(IFormulaTreeNode node, List<IFormulaTreeNode> nodes)
        {
            if (node == null)
                return;
            if (node.Type == FormulaNodeType.Identifier)
            {
                IFormulaTreeNode parent = node.ParentNode;
                if (parent == null || parent.Type != FormulaNodeType.QualifiedIdentifier || parent.LeftNode == node)
                    nodes.Add(node);
            }
            CollectCategoryNodes(node.LeftNode, nodes);
            CollectCategoryNodes(node.RightNode, nodes);
            for (int i = 0; i < node.ParameterCount; i++)
                CollectCategoryNodes(node.GetParameter(i), nodes);
        }

        private void EnsureParsed()
        {
            if (m_Parsed)
                return;
            m_RootNode = null;
            m_ParseError = null;
            try
            {
                m_RootNode = FormulaParser.Parse(m_InvariantFormula, s_Invariant);
            }
            catch (FormulaParseException exception)
            {
                m_ParseError = exception;
            }
            m_Parsed = true;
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

        /// <summary>The category of the global functions ("if", "abs", "time"...), which formulas call without path.</summary>
        public const string Global = "global";

        /// <summary>
        /// The next name along a path: for "seq.version.x" it gives "version" after "seq" and "x"
        /// after "version"; for a path node its last name; null at the end of a path.
        /// </summary>
        public static IFormulaTreeNode NextIdentifierNode(IFormulaTreeNode node)
        {
            if (node == null)
                return null;
            if (node.Type == FormulaNodeType.QualifiedIdentifier)
                return node.RightNode;
            IFormulaTreeNode current = node;
            IFormulaTreeNode parent = current.ParentNode;
            while (parent != null && parent.Type == FormulaNodeType.QualifiedIdentifier)
            {
                if (parent.LeftNode == current)
                    return parent.RightNode;
                current = parent;
                parent = current.ParentNode;
            }
            return null;
        }

        /// <summary>
        /// The descriptions of the variables along the path from the name node, each looked up in the category
        /// the one before it gives ("seq.version.x": seq in the category, version in seq's category...); the list
        /// ends where a name is unknown. Null for no node or no category.
        /// </summary>
        public static IList<IReportVariableDescription> GetVariableDescriptionsOnPath(IFormulaTreeNode node, IReportObjectDescription description)
        {
            if (node == null || description == null)
                return null;
            while (node.LeftNode != null && node.Type == FormulaNodeType.QualifiedIdentifier)
                node = node.LeftNode;
            var descriptions = new List<IReportVariableDescription>();
            for (IFormulaTreeNode current = node; current != null && description != null; current = NextIdentifierNode(current))
            {
                if (current.Type != FormulaNodeType.Identifier)
                    break;
                IReportVariableDescription variable = description.FindVariable(current.Identifier);
                if (variable == null)
                    break;
                descriptions.Add(variable);
                description = variable.ReturnObjectDescription;
            }
            return descriptions;
        }

        /// <summary>Whether the text is a spreadsheet formula (it begins with '=') rather than a report formula.</summary>
        public static bool IsSpreadsheetFormula(string text)
        {
            return text != null && text.StartsWith("=", StringComparison.Ordinal);
        }

        /// <summary>Whether the node is a name node of the name (names compare without regard to case).</summary>
        public static bool IsIdentifier(IFormulaTreeNode node, string identifier)
        {
            return node != null && node.Type == FormulaNodeType.Identifier
                && string.Equals(node.Identifier, identifier, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Whether the node is a name node of one of the names.</summary>
        public static bool IsIdentifier(IFormulaTreeNode node, IEnumerable<string> identifiers)
        {
            return identifiers != null && identifiers.Any(identifier => IsIdentifier(node, identifier));
        }

        /// <summary>
        /// The help topic of the variable the formula names first, looked up along its path from the
        /// context's category; -1 when the formula does not parse or names no known variable.
        /// </summary>
        public static int GetReportFormulaHelpId(ReportFormula formula, IReportObject context)
        {
            if (formula == null || context == null || formula.ParseError != null)
                return -1;
            foreach (IFormulaTreeNode node in formula.FindAllReportCategoryNodes())
            {
                IList<IReportVariableDescription> path = GetVariableDescriptionsOnPath(node, context.Description);
                if (path != null && path.Count > 0)
                    return path[path.Count - 1].HelpTopic;
            }
            return -1;
        }

        /// <summary>The value of a node of a parsed formula in the context.</summary>
        public static ReportValue Evaluate(IReportObject context, IFormulaTreeNode node)
        {
            if (node == null)
                throw new ArgumentNullException(nameof(node));
            return FormulaTreeNode.Compute(node, context);
        }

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
