/*
 * Rewrites a formula that uses CM6 variable names so that it uses the CM7 names, by parsing it and
 * editing the original text. TryConvertToCm7Formula parses the text, and on success
 * ConvertedString walks the parse tree. Each identifier is looked up in a conversion table chosen
 * by the dotted path of the identifiers before it, and each replacement is spliced into the copy
 * of the text. The tables are built once in the static constructor and shared by all conversions.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    public static class Cm6FormulaMapper
    {
        /// <summary>
        /// Keeps the formula text being rewritten. Value starts as the input and is replaced after
        /// each substitution, while the parse tree stays as it was parsed.
        /// </summary>
        class ConvertedString
        {
            public ConvertedString(string value)
            {
                Value = value;
                TreeToStringOffset = 0;
            }

            public string Value { get; private set; }

            private int TreeToStringOffset { get; set; }

            public void ReplaceIdentifiers(IFormulaTreeNode node)
            {
                if (node != null)
                {
                    // A chain such as smp.sample_weight is handled as a whole, so each part can be
                    // looked up under the path of the parts before it. Other nodes pass the walk
                    // on to their children.
                    if (IsPartOfIdentifier(node))
                    {
                        ReplaceCurrentIdentifierOrIdentifierChain(node);
                    }
                    else
                    {
                        ReplaceIdentifiers(node.LeftNode);
                        ReplaceIdentifiers(node.RightNode);
                    }
                    // Parameters of every node but a bare identifier are visited here, so
                    // identifiers inside function arguments are converted too;
                    // ReplaceCurrentIdentifier visits those of a bare identifier, so each argument is
                    // converted once.
                    if (node.Type != FormulaNodeType.Identifier)
                    {
                        ReplaceIdentifiersInParameters(node);
                    }
                }
            }

            private static bool IsPartOfIdentifier(IFormulaTreeNode node)
            {
                return node.Type == FormulaNodeType.Identifier || node.Type == FormulaNodeType.QualifiedIdentifier;
            }

            /// <summary>
            /// Returns the dotted CM6 path of the chain and converts each part on the way. For
            /// smp.sample_weight, the left part smp is looked up under the empty path in the
            /// sequence table and becomes injection. Then sample_weight is looked up under path smp
            /// and becomes weight, giving injection.weight. ReplaceTextOfNode changes only Value,
            /// so the path keeps the CM6 names, which keys such as qnt.blankRunSample need.
            /// </summary>
            private string ReplaceCurrentIdentifierOrIdentifierChain(IFormulaTreeNode node, string path = "")
            {
                if (node.Type == FormulaNodeType.Identifier)
                {
                    IDictionary<string, string> conversionTable;
                    // A path with no table leaves the identifier unchanged.
                    if (ConversionTables.TryGetValue(path, out conversionTable))
                    {
                        ReplaceCurrentIdentifier(node, conversionTable);
                    }
                    return node.Identifier;
                }

                var tail = ReplaceCurrentIdentifierOrIdentifierChain(node.LeftNode, path);
                var head = ReplaceCurrentIdentifierOrIdentifierChain(node.RightNode, tail);
                return tail + "." + head;
            }

            private void ReplaceCurrentIdentifier(IFormulaTreeNode node, IDictionary<string, string> conversionTable)
            {
                string cm7Name;
                if (conversionTable != null && conversionTable.TryGetValue(node.Identifier, out cm7Name))
                {
                    ReplaceTextOfNode(node, cm7Name);
                }
                ReplaceIdentifiersInParameters(node);
            }

            private void ReplaceTextOfNode(IFormulaTreeNode node, string newText)
            {
                var oldText = node.Identifier;
                var position = Value.IndexOf(node.Identifier); // does not work for identifiers that occur multiple times
                var length = oldText.Length;
                Value = StringHelper.ReplaceSubstring(Value, position, length, newText);
                // Running total of how much the text has grown or shrunk through replacements.
                TreeToStringOffset += newText.Length - length;
            }

            private void ReplaceIdentifiersInParameters(IFormulaTreeNode node)
            {
                int parameterCount = node.ParameterCount;
                for (int i = 0; i < parameterCount; ++i)
                {
                    var param = node.GetParameter(i);
                    ReplaceIdentifiers(param);
                }
            }
        }

        static Cm6FormulaMapper()
        {
            ConversionTables = CreateConversionTables();
        }

        private static IDictionary<string, IDictionary<string, string>> ConversionTables { get; set; }

        private static Dictionary<string, IDictionary<string, string>> CreateConversionTables()
        {
            // All lookups ignore case under the invariant culture, so SMP.Sample_Weight converts
            // the same way as smp.sample_weight.
            var seqTable = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            seqTable["smp"] = "injection";
            seqTable["peaktab"] = "component";
            seqTable["pgm"] = "instMeth";
            seqTable["qnt"] = "procMeth";

            var smpTable = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            smpTable["sample_weight"] = "weight";
            smpTable["ident"] = "customVar(\"Sample ID\")"; //Custom variable might possibly not exist, so the formula might be invalid

            var qntTable = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            qntTable["blankRunSample"] = "blankRunInjection";

            var result = new Dictionary<string, IDictionary<string, string>>(StringComparer.InvariantCultureIgnoreCase);
            result[string.Empty] = seqTable;
            result["smp"] = smpTable;
            result["qnt"] = qntTable;
            // Names after qnt.blankRunSample are converted with the sample table, just like names
            // after smp.
            result["qnt.blankRunSample"] = smpTable;
            return result;
        }

        public static bool TryConvertToCm7Formula(string cm6Formula, out string cm7Formula)
        {
            bool converted = false;
            cm7Formula = cm6Formula;
            var reportFormula = new Mivotor.Common.ReportFormula.ReportFormula(
                Mivotor.Common.ReportFormula.ReportFormula.InvariantParserLocalization, cm6Formula);
            // On a parse error the method returns false and hands back the input text unchanged.
            if (reportFormula.ParseError == null)
            {
                var converter = new ConvertedString(cm6Formula);
                converter.ReplaceIdentifiers(reportFormula.FormulaRootNode);
                cm7Formula = converter.Value;
                converted = true;
            }
            return converted;
        }
    }
}
