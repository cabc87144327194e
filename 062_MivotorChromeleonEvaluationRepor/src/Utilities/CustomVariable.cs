/*
 * Describes one custom variable, built either from field metadata (ICustomFieldInfo) or from a
 * field with a full type definition (ICustomField). The names and the type id are copied at
 * construction, while DefaultUnit and CustomFieldType come only from the field form.
 * TryParseFormula splits a formula such as category.variable into its two names.
 * GetCustomVariableOrNull maps the category name to a data type and looks the variable up by short
 * name in the context. ToReportVariableDescription exposes the variable to the report formula
 * system.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using TypeId = Mivotor.Chromeleon.Data.ValueTypeId;
using RvType = Mivotor.Common.ReportFormula.ReportValue.ValueType;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    public class CustomVariable
    {
        /// <summary>
        /// Exactly one of m_Info and m_Field is set, depending on which constructor ran.
        /// </summary>
        private ICustomFieldInfo m_Info;
        private ICustomField m_Field;

        public CustomVariable(ICustomFieldInfo info)
        {
            if (info == null)
                throw new ArgumentNullException("info");
            m_Info = info;
            ShortName = info.ShortName;
            LongName = info.LongName;
            TypeId = info.TypeId;
        }

        public CustomVariable(ICustomField field)
        {
            if (field == null)
                throw new ArgumentNullException("field");
            m_Field = field;
            ShortName = field.ShortName;
            LongName = field.LongName;
            TypeId = GetTypeIdOf(field.TypeDefinition);
        }

        private static TypeId GetTypeIdOf(IType type)
        {
            // The checks run in this order, so a type that is both numeric and a numeric range is
            // reported as Float.
            var numeric = type as ITypeNumeric;
            if (numeric != null)
                return TypeId.Float;

            var dateTime = type as ITypeDateTime;
            if (dateTime != null)
                return TypeId.DateTime;

            var str = type as ITypeString;
            if (str != null)
                return TypeId.String;

            var numericRange = type as ITypeNumericRange;
            if (numericRange != null)
                return TypeId.TypeNumericRange;

            // Any other type definition makes the field constructor throw.
            throw new ArgumentException("unknown value type " + type.GetType().Name, "type");
        }

        public string ShortName { get; private set; }

        public string LongName { get; private set; }

        public TypeId TypeId { get; private set; }

        /// <summary>
        /// Empty for variables built from ICustomFieldInfo and for fields whose type is not
        /// numeric.
        /// </summary>
        public string DefaultUnit
        {
            get
            {
                if (m_Field != null)
                {
                    var numeric = m_Field.TypeDefinition as ITypeNumeric;
                    if (numeric != null)
                        return numeric.DefaultUnit;
                }
                return string.Empty;
            }
        }

        public IType CustomFieldType
        {
            get
            {
                if (m_Field != null)
                    return m_Field.TypeDefinition;
                return null;
            }
        }

        public override string ToString()
        {
            return ShortName;
        }

        public bool HasShortName(string name)
        {
            // Matching ignores case under the current culture. GetCustomVariableOrNull and
            // CustomVariableParameters.GetUnitFormula both find variables through this method.
            return this.ShortName.Equals(name, StringComparison.CurrentCultureIgnoreCase);
        }

        public IReportVariableDescription ToReportVariableDescription()
        {
            return new ReportVariableDescription(ShortName, LongName, LongName, GetReportValueType(),
                DefaultUnit, string.Empty, ReportVariableParameterDescription.NoParameters, 0);
        }

        /// <summary>
        /// Numeric ranges are reported as plain numbers, and any unmapped type id is reported as
        /// Error.
        /// </summary>
        private RvType GetReportValueType()
        {
            switch (TypeId)
            {
                case TypeId.DateTime:
                    return RvType.Time;
                case TypeId.Float:
                    return RvType.Double;
                case TypeId.TypeNumericRange:
                    return RvType.Double;
                case TypeId.String:
                    return RvType.String;
                default:
                    return RvType.Error;
            }
        }

        public static CustomVariable GetCustomVariableOrNull(IReportObject context, string categoryName,
            string variableName)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            // An empty or unknown category name, or a context with no variable list, gives null
            // rather than an exception; only a null context throws.
            var categortType = GetTypeOfCategory(categoryName);
            if (categortType != null)
            {
                var variables = ParameterEditorControlUtilities.GetCustomVariables(context, categortType);
                if (variables != null)
                    return variables.FirstOrDefault(@var => @var.HasShortName(variableName));
            }
            return null;
        }

        private static Type GetTypeOfCategory(string categoryName)
        {
            if (!string.IsNullOrEmpty(categoryName))
            {
                // Both the CM6 names (smp, peaktab) and the CM7 names (injection, component) are
                // accepted, compared after lowercasing.
                switch (categoryName.ToLower())
                {
                    case "seq":
                        return typeof(ISequence);
                    case "smp":
                    case "injection":
                        return typeof(IInjection);
                    case "peaktab":
                    case "component":
                        return typeof(IComponent);
                    case "uipeakgroup":
                        return typeof(IUnidentifiedPeakGroup);
                }
            }
            return null;
        }

        public static bool TryParseFormula(string text, out string categoryName, out string variableName)
        {
            return TryParseFormula(text, null, out categoryName, out variableName);
        }

        /// <summary>
        /// Succeeds only for a two-part chain whose right part names a variable.
        /// "smp.sample_weight" gives category smp and variable sample_weight, and
        /// "injection.customVar("Sample ID")" gives variable Sample ID. A bare "smp" sets the
        /// category but returns false, and a parse error leaves both names empty.
        /// </summary>
        public static bool TryParseFormula(string text, IParserLocalization parserLocalization, out string categoryName, out string variableName)
        {
            var success = false;
            categoryName = string.Empty;
            variableName = string.Empty;
            Mivotor.Common.ReportFormula.ReportFormula formula;
            if (parserLocalization != null)
            {
                formula = new Mivotor.Common.ReportFormula.ReportFormula(parserLocalization) {Formula = text};
            }
            else
            {
                formula = new Mivotor.Common.ReportFormula.ReportFormula(text);
            }
            // An empty formula (the evaluate variable's default) parses to no node.
            if (formula.ParseError == null && formula.FormulaRootNode != null)
            {
                var root = formula.FormulaRootNode;
                if (root.Type == FormulaNodeType.Identifier)
                {
                    categoryName = root.Identifier;
                }
                else if (root.Type == FormulaNodeType.QualifiedIdentifier)
                {
                    var leftNode = root.LeftNode;
                    var rightNode = root.RightNode;
                    if (leftNode.Type == FormulaNodeType.Identifier)
                    {
                        categoryName = leftNode.Identifier;
                        variableName = GetVariableNameOrEmptyString(rightNode);
                        success = !string.IsNullOrEmpty(variableName);
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// A numeric custom field with no Range counts as a list type; null and non-numeric types
        /// do not.
        /// </summary>
        public static bool IsListType(IType customFieldType)
        {
            if (customFieldType == null)
                return false;
            var customFiendTypeNumeric = customFieldType as ITypeNumeric;
            return customFiendTypeNumeric != null && customFiendTypeNumeric.Range == null;
        }

        private static string GetVariableNameOrEmptyString(IFormulaTreeNode node)
        {
            string result = string.Empty;
            if (node.Type == FormulaNodeType.Identifier)
            {
                var identifier = node.Identifier;
                // customVar("...") names the variable through its string argument, so that
                // argument's text is returned instead of the identifier.
                if (string.Equals(identifier, "customvar", StringComparison.OrdinalIgnoreCase))
                {
                    result = GetFirstLiteralParameterOrEmptyString(node);
                }
                else
                {
                    result = identifier;
                }
            }
            return result;
        }

        private static string GetFirstLiteralParameterOrEmptyString(IFormulaTreeNode node)
        {
            string result = string.Empty;
            // Anything other than exactly one string-literal argument yields an empty name, which
            // makes TryParseFormula fail.
            if (node.ParameterCount == 1)
            {
                var param1 = node.GetParameter(0);
                if (param1.Type == FormulaNodeType.ConstString)
                {
                    result = param1.ConstString;
                }
            }
            return result;
        }
    }
}
