/*
 * Maps the positional arguments of a formula call onto the properties of a subclass that carry a
 * ParameterAttribute, found by reflection on every call. Parse walks the positions in ascending
 * Order and tries each alternative at a position in SubIndex order. It converts the text with the
 * localization's number format and sets the first property that accepts it. ToArgumentStrings goes
 * the other way: it writes one text per position from the alternative whose condition holds and
 * drops trailing positions that hold a hidden default. GetArguments joins those texts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Mivotor.Common.ReportFormula.Categories
{
    /// <summary>
    /// The parameters of a variable call: reads them from the argument texts of a formula,
    /// writes them back, and gives the header and unit formulas of the call.
    /// </summary>
    public interface IParameterContainer
    {
        ParameterParseResult Parse(string[] arguments, IParserLocalization localization);

        string[] ToArgumentStrings(IParserLocalization localization);

        string GetHeaderFormula(VariableCall call);

        string GetUnitFormula(VariableCall call);
    }

    /// <summary>What reading arguments gave: the error (null when all could be read) and what may follow.</summary>
    public class ParameterParseResult
    {
        private readonly List<string> m_NextExpectedParameters = new List<string>();

        public ParameterParseResult(IParameterContainer parameters, string[] arguments)
        {
            Parameters = parameters;
            // Never null: a null argument array becomes an empty one.
            Arguments = arguments ?? new string[0];
        }

        public IParameterContainer Parameters { get; private set; }

        public string[] Arguments { get; private set; }

        /// <summary>Why the arguments could not be read; null when they could.</summary>
        public string Error { get; set; }

        public bool IsSuccess
        {
            get { return Error == null; }
        }

        /// <summary>The names of the parameters that may follow the arguments read.</summary>
        public IList<string> NextExpectedParameters
        {
            get { return m_NextExpectedParameters; }
        }
    }

    public static class ParameterContainerExtensions
    {
        /// <summary>The arguments as one text, separated by the localization's list separator.</summary>
        public static string GetArguments(this IParameterContainer parameters, IParserLocalization localization)
        {
            // The separator is followed by one space: with ";" the arguments 1 and "a" give 1;
            // "a".
            return string.Join(localization.ListSeparator + " ", parameters.ToArgumentStrings(localization));
        }
    }

    /// <summary>
    /// Parameters described by attributes: each property with a <see cref="ParameterAttribute"/>
    /// is the argument at its index; properties sharing an index are alternatives, tried in the
    /// order of their <see cref="ParameterAttribute.SubIndex"/>. Enumerations are written as
    /// their quoted choice texts, texts quoted unless they are formulas, numbers in the
    /// localization's format.
    /// </summary>
    public abstract class ParameterContainer : IParameterContainer
    {
        private sealed class ParameterProperty
        {
            public PropertyInfo Property;
            public ParameterAttribute Parameter;
            public FormulaAttribute Formula;
            public NumericAttribute Numeric;
            public ConditionAttribute Condition;
        }

        private List<ParameterProperty> GetParameterProperties()
        {
            var result = new List<ParameterProperty>();
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var parameter = (ParameterAttribute)Attribute.GetCustomAttribute(property, typeof(ParameterAttribute), true);
                if (parameter == null)
                    continue;
                result.Add(new ParameterProperty
                {
                    Property = property,
                    Parameter = parameter,
                    Formula = (FormulaAttribute)Attribute.GetCustomAttribute(property, typeof(FormulaAttribute), true),
                    Numeric = (NumericAttribute)Attribute.GetCustomAttribute(property, typeof(NumericAttribute), true),
                    Condition = (ConditionAttribute)Attribute.GetCustomAttribute(property, typeof(ConditionAttribute), true)
                });
            }
            // Reflection gives properties in no defined order, so positions and alternatives are
            // sorted explicitly.
            return result.OrderBy(p => p.Parameter.Order).ThenBy(p => p.Parameter.SubIndex).ToList();
        }

        /// <summary>
        /// Reads the arguments into the properties; a parameter without argument takes its
        /// default. The result tells the first argument that could not be read.
        /// </summary>
        public virtual ParameterParseResult Parse(string[] args, IParserLocalization localization)
        {
            if (args == null)
                args = new string[0];
            var result = new ParameterParseResult(this, args);
            // Positions are the groups in ascending Order, counted from zero: with Order values 1,
            // 3 and 7, the argument at index 1 goes to the group with Order 3.
            List<IGrouping<int, ParameterProperty>> groups = GetParameterProperties().GroupBy(p => p.Parameter.Order).ToList();
            // More arguments than positions fails before any property is set.
            if (args.Length > groups.Count)
            {
                result.Error = string.Format(CultureInfo.CurrentCulture, "At most {0} parameter(s) expected, {1} given.", groups.Count, args.Length);
                return result;
            }
            for (int i = 0; i < groups.Count; i++)
            {
                if (i >= args.Length)
                {
                    // A missing argument gives every alternative at that position its default, not
                    // just one; properties without a default keep their current value.
                    foreach (ParameterProperty property in groups[i])
                    {
                        if (property.Parameter.HasDefault)
                            SetValue(property, ConvertDefault(property.Parameter.Default, property.Property.PropertyType));
                    }
                    continue;
                }
                bool read = false;
                foreach (ParameterProperty property in groups[i])
                {
                    object value;
                    // The first alternative that reads the text wins, so a lower SubIndex takes
                    // precedence when more than one could read it.
                    if (TryRead(property, args[i], localization, out value))
                    {
                        SetValue(property, value);
                        // WriteOnParse sets the condition property, so that ToArgumentStrings
                        // later picks this same alternative.
                        if (property.Condition != null && property.Condition.WriteOnParse)
                            SetProperty(property.Condition.Property, property.Condition.Value);
                        // RecordTo receives the name of the property that took the argument.
                        if (!string.IsNullOrEmpty(property.Parameter.RecordTo))
                            SetProperty(property.Parameter.RecordTo, property.Property.Name);
                        read = true;
                        break;
                    }
                }
                if (!read)
                {
                    // The position in the message counts from 1; properties set for earlier
                    // positions keep their new values.
                    result.Error = string.Format(CultureInfo.CurrentCulture, "Invalid value of parameter {0}: {1}", i + 1, args[i]);
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// The argument texts of the properties. An alternative is written when its condition
        /// holds (or it has none); trailing parameters that hold their default and are hidden if
        /// so are left out.
        /// </summary>
        public virtual string[] ToArgumentStrings(IParserLocalization localization)
        {
            var arguments = new List<string>();
            var hidden = new List<bool>();
            foreach (IGrouping<int, ParameterProperty> group in GetParameterProperties().GroupBy(p => p.Parameter.Order))
            {
                // The first alternative whose condition holds, in SubIndex order, is written; if
                // none holds, the first alternative is.
                ParameterProperty chosen = group.FirstOrDefault(ConditionHolds) ?? group.First();
                object value = chosen.Property.GetValue(this, null);
                arguments.Add(Write(chosen, value, localization));
                // The default is converted to the property type so that Equals compares like with
                // like: a default of 2 given as an int still equals a double property holding 2.0.
                hidden.Add(chosen.Parameter.HiddenIfDefault && chosen.Parameter.HasDefault
                    && Equals(value, ConvertDefault(chosen.Parameter.Default, chosen.Property.PropertyType)));
            }
            int count = arguments.Count;
            // Only a run of hidden defaults at the end is dropped: flags [false, true, false,
            // true] keep three arguments, since a hidden default in the middle still fixes the
            // positions after it.
            while (count > 0 && hidden[count - 1])
                count--;
            return arguments.Take(count).ToArray();
        }

        public virtual string GetHeaderFormula(VariableCall call)
        {
            return call.DefaultHeader;
        }

        public virtual string GetUnitFormula(VariableCall call)
        {
            return call.DefaultUnit;
        }

        private bool ConditionHolds(ParameterProperty property)
        {
            if (property.Condition == null)
                return true;
            // Only public properties are searched here, and a missing property means the condition
            // does not hold.
            PropertyInfo conditionProperty = GetType().GetProperty(property.Condition.Property);
            return conditionProperty != null && Equals(conditionProperty.GetValue(this, null), property.Condition.Value);
        }

        private void SetValue(ParameterProperty property, object value)
        {
            if (property.Property.CanWrite)
                property.Property.SetValue(this, value, null);
        }

        private void SetProperty(string name, object value)
        {
            // Unlike ConditionHolds, this also finds non-public properties; an unknown or
            // read-only name is ignored.
            PropertyInfo property = GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (property != null && property.CanWrite)
                property.SetValue(this, value, null);
        }

        private static object ConvertDefault(object value, Type type)
        {
            // A nullable property converts to its underlying type. An enum default is built from
            // its numeric value, and anything else goes through Convert with the invariant
            // culture.
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || target.IsInstanceOfType(value))
                return value;
            if (target.IsEnum)
                return Enum.ToObject(target, value);
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        private static bool TryRead(ParameterProperty property, string argument, IParserLocalization localization, out object value)
        {
            value = null;
            Type type = Nullable.GetUnderlyingType(property.Property.PropertyType) ?? property.Property.PropertyType;
            string text = argument == null ? string.Empty : argument.Trim();
            if (type == typeof(string))
            {
                // An unquoted formula parameter takes the trimmed text as it stands; any other
                // string must be quoted, or the argument is rejected.
                if (property.Formula != null && !property.Formula.Quoted)
                {
                    value = text;
                    return true;
                }
                string unquoted;
                if (!StringHelper.TryUnquote(text, out unquoted))
                    return false;
                value = unquoted;
                return true;
            }
            if (type.IsEnum)
            {
                string unquoted;
                // Enum choices may be written with or without quotes.
                if (!StringHelper.TryUnquote(text, out unquoted))
                    unquoted = text;
                object choice;
                if (!ChoiceHelper.TryParse(type, unquoted, out choice))
                    return false;
                value = choice;
                return true;
            }
            if (type == typeof(bool))
            {
                bool flag;
                if (!bool.TryParse(text, out flag))
                    return false;
                value = flag;
                return true;
            }
            double number;
            // Numbers use the localization's number format, so the decimal separator follows it;
            // the Numeric range is inclusive at both ends.
            if (!double.TryParse(text, NumberStyles.Float, localization.NumberFormat, out number))
                return false;
            if (property.Numeric != null && (number < property.Numeric.Minimum || number > property.Numeric.Maximum))
                return false;
            if (type == typeof(int))
            {
                // An int needs a whole number: 3 passes, while 2.5 is rejected so that the next
                // alternative can try it.
                if (number != Math.Floor(number))
                    return false;
                value = (int)number;
                return true;
            }
            if (type == typeof(double))
            {
                value = number;
                return true;
            }
            if (type == typeof(float) || type == typeof(decimal) || type == typeof(long) || type == typeof(short))
            {
                value = Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
                return true;
            }
            // A property of any other type never reads, so only an alternative of another type can
            // take the argument.
            return false;
        }

        private static string Write(ParameterProperty property, object value, IParserLocalization localization)
        {
            // A null value is written as an empty quoted text.
            if (value == null)
                return "\"\"";
            if (value is string)
            {
                var text = (string)value;
                return property.Formula != null && !property.Formula.Quoted ? text : StringHelper.Quote(text);
            }
            if (value is Enum)
                return StringHelper.Quote(ChoiceHelper.ToFormulaString((Enum)value));
            if (value is bool)
                return (bool)value ? "true" : "false";
            if (value is IFormattable)
                return ((IFormattable)value).ToString(null, localization.NumberFormat);
            return value.ToString();
        }
    }
}
