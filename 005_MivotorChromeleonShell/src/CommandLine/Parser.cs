// Written from its callers in 005 (ShellApplication, UnattendedArguments): the command line parser and its argument
// attributes that CommandLine.cs's ArgumentTypes and ErrorReporter belong to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CommandLine
{
    /// <summary>
    /// Marks a public field of an arguments class as a named argument (/name:value, -name:value; a bool also as
    /// /name, /name+ or /name-). The long name is the field's name unless LongName gives another.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ArgumentAttribute : Attribute
    {
        public ArgumentAttribute(ArgumentTypes type)
        {
            Type = type;
        }

        public ArgumentTypes Type { get; private set; }

        public string ShortName { get; set; }

        public string LongName { get; set; }

        public string HelpText { get; set; }

        /// <summary>
        /// ArgumentTypes is used as bit flags, and each of these properties tests one bit of Type.
        /// </summary>
        public bool IsRequired
        {
            get { return (Type & ArgumentTypes.Required) != 0; }
        }

        public bool AllowMultiple
        {
            get { return (Type & ArgumentTypes.Multiple) != 0; }
        }

        public bool IsUnique
        {
            get { return (Type & ArgumentTypes.Unique) != 0; }
        }
    }

    /// <summary>
    /// Marks the field that takes the values given without a name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultArgumentAttribute : ArgumentAttribute
    {
        /// <summary>
        /// Deriving from ArgumentAttribute lets GetArguments find default fields with the same
        /// attribute lookup; the parser tells the two apart with an 'is' test.
        /// </summary>
        public DefaultArgumentAttribute(ArgumentTypes type)
            : base(type)
        {
        }
    }

    /// <summary>
    /// Fills the fields of an arguments object from a command line.
    /// </summary>
    public static class Parser
    {
        /// <summary>
        /// Parses the arguments into the object's fields; on an error the errors and the usage are written to the
        /// console and false is returned.
        /// </summary>
        public static bool ParseArgumentsWithUsage(string[] arguments, object destination)
        {
            // Errors are gathered first, so all of them and then the usage text are written to
            // standard error together.
            var errors = new List<string>();
            if (ParseArguments(arguments, destination, errors.Add))
            {
                return true;
            }

            foreach (string error in errors)
            {
                Console.Error.WriteLine(error);
            }
            Console.Error.WriteLine(ArgumentsUsage(destination.GetType()));
            return false;
        }

        /// <summary>
        /// Parses the arguments into the object's fields and reports each error; true when there was none.
        /// </summary>
        public static bool ParseArguments(string[] arguments, object destination, ErrorReporter reporter)
        {
            // seen holds the fields given at least once, for the duplicate and required checks.
            // collected buffers the values of multiple-value array fields until the whole line is
            // read.
            var fields = GetArguments(destination.GetType());
            var seen = new HashSet<FieldInfo>();
            var collected = new Dictionary<FieldInfo, List<object>>();
            bool ok = true;

            foreach (string argument in arguments)
            {
                // A lone "/" or "-", and any text not starting with them, is a positional value. A
                // positional value that itself starts with '/' or '-', such as "-5", is therefore
                // read as a name.
                if (argument.Length > 1 && (argument[0] == '/' || argument[0] == '-'))
                {
                    // The name ends at the first ':', '+' or '-', so a long name cannot contain
                    // those characters. Examples: "/out:a.txt" gives name "out" and value "a.txt",
                    // "/v+" gives "v" and "+", and "/v" gives "v" and null.
                    int end = argument.IndexOfAny(new[] { ':', '+', '-' }, 1);
                    string name = end < 0 ? argument.Substring(1) : argument.Substring(1, end - 1);
                    string value = end < 0 ? null : (argument[end] == ':' ? argument.Substring(end + 1) : argument.Substring(end));

                    // Names are compared ignoring case, against either the long name or the short
                    // name, and default fields are never matched by name.
                    var match = fields.FirstOrDefault(f => !(f.Value is DefaultArgumentAttribute)
                        && (string.Equals(LongName(f.Key, f.Value), name, StringComparison.OrdinalIgnoreCase)
                            || string.Equals(f.Value.ShortName, name, StringComparison.OrdinalIgnoreCase)));
                    if (match.Key == null)
                    {
                        reporter(string.Format(CultureInfo.InvariantCulture, "Unrecognized command line argument '{0}'", argument));
                        ok = false;
                        continue;
                    }
                    ok &= SetValue(match.Key, match.Value, name, value, seen, collected, destination, reporter);
                }
                else
                {
                    // Only the first field marked as default takes positional values.
                    var match = fields.FirstOrDefault(f => f.Value is DefaultArgumentAttribute);
                    if (match.Key == null)
                    {
                        reporter(string.Format(CultureInfo.InvariantCulture, "Unrecognized command line argument '{0}'", argument));
                        ok = false;
                        continue;
                    }
                    // The default field's long name is passed only for use in error messages.
                    ok &= SetValue(match.Key, match.Value, LongName(match.Key, match.Value), argument, seen, collected, destination, reporter);
                }
            }

            // Array fields that allow several values are assigned once, after all arguments are
            // read, with an array of their element type holding the values in the order given.
            foreach (var entry in collected)
            {
                Array array = Array.CreateInstance(entry.Key.FieldType.GetElementType(), entry.Value.Count);
                for (int i = 0; i < entry.Value.Count; i++)
                {
                    array.SetValue(entry.Value[i], i);
                }
                entry.Key.SetValue(destination, array);
            }

            // Required fields that were never given are reported after the rest, in angle brackets
            // for the default field and with a slash for named ones.
            foreach (var field in fields)
            {
                if (field.Value.IsRequired && !seen.Contains(field.Key))
                {
                    reporter(field.Value is DefaultArgumentAttribute
                        ? string.Format(CultureInfo.InvariantCulture, "Missing required argument '<{0}>'.", LongName(field.Key, field.Value))
                        : string.Format(CultureInfo.InvariantCulture, "Missing required argument '/{0}'.", LongName(field.Key, field.Value)));
                    ok = false;
                }
            }
            return ok;
        }

        /// <summary>
        /// The usage text: one line an argument with its names and help text.
        /// </summary>
        public static string ArgumentsUsage(Type argumentType)
        {
            var builder = new StringBuilder();
            foreach (var field in GetArguments(argumentType))
            {
                // Example: a string field Out with short name o shows as "/Out:<String> (/o)", and
                // a bool field Name as "/Name[+|-]". Names are padded to 30 columns before the
                // help text.
                string names = field.Value is DefaultArgumentAttribute
                    ? "<" + LongName(field.Key, field.Value) + ">"
                    : "/" + LongName(field.Key, field.Value) + (field.Key.FieldType == typeof(bool) ? "[+|-]" : ":<" + ElementType(field.Key).Name + ">")
                        + (string.IsNullOrEmpty(field.Value.ShortName) ? string.Empty : " (/" + field.Value.ShortName + ")");
                builder.AppendFormat(CultureInfo.InvariantCulture, "{0,-30} {1}{2}", names, field.Value.HelpText, field.Value.IsRequired ? " (required)" : string.Empty);
                builder.AppendLine();
            }
            return builder.ToString();
        }

        private static List<KeyValuePair<FieldInfo, ArgumentAttribute>> GetArguments(Type type)
        {
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public)
                .Select(f => new KeyValuePair<FieldInfo, ArgumentAttribute>(f, (ArgumentAttribute)Attribute.GetCustomAttribute(f, typeof(ArgumentAttribute))))
                .Where(p => p.Value != null)
                .ToList();
        }

        private static string LongName(FieldInfo field, ArgumentAttribute attribute)
        {
            return string.IsNullOrEmpty(attribute.LongName) ? field.Name : attribute.LongName;
        }

        private static Type ElementType(FieldInfo field)
        {
            return field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
        }

        private static bool SetValue(FieldInfo field, ArgumentAttribute attribute, string name, string text,
            HashSet<FieldInfo> seen, Dictionary<FieldInfo, List<object>> collected, object destination, ErrorReporter reporter)
        {
            // A field that allows several values but is not an array is simply set again on each
            // use, so its last value wins.
            bool multiple = attribute.AllowMultiple && field.FieldType.IsArray;
            // Any second use of a field without Multiple is a duplicate, even with the same value.
            if (seen.Contains(field) && !attribute.AllowMultiple)
            {
                reporter(string.Format(CultureInfo.InvariantCulture, "Duplicate '{0}' argument", name));
                return false;
            }

            object value;
            if (!TryConvert(ElementType(field), text, out value))
            {
                reporter(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid value for the '{1}' command line option", text, name));
                return false;
            }

            // The field counts as given once its value has converted, even if the Unique check
            // below then rejects it.
            seen.Add(field);
            if (multiple)
            {
                List<object> values;
                if (!collected.TryGetValue(field, out values))
                {
                    collected[field] = values = new List<object>();
                }
                // Unique compares the converted values with Equals, so for an int array "/n:1" and
                // "/n:01" are duplicates.
                if (attribute.IsUnique && values.Contains(value))
                {
                    reporter(string.Format(CultureInfo.InvariantCulture, "Duplicate '{0}' argument '{1}'", name, text));
                    return false;
                }
                values.Add(value);
            }
            else
            {
                field.SetValue(destination, value);
            }
            return true;
        }

        private static bool TryConvert(Type type, string text, out object value)
        {
            value = null;
            if (type == typeof(bool))
            {
                // A bare bool switch (null text) or '+' means true and '-' means false; any other
                // text, such as "true" or "False", goes through bool.TryParse.
                if (text == null || text == "+")
                {
                    value = true;
                    return true;
                }
                if (text == "-")
                {
                    value = false;
                    return true;
                }
                bool flag;
                if (bool.TryParse(text, out flag))
                {
                    value = flag;
                    return true;
                }
                return false;
            }
            // Every other type needs a value, so "/count" with no ':' is rejected.
            if (text == null)
            {
                return false;
            }
            if (type == typeof(string))
            {
                value = text;
                return true;
            }
            try
            {
                // Enums parse by name ignoring case. Other types convert with the invariant
                // culture, so "1.5" is a valid double whatever the user's locale.
                value = type.IsEnum ? Enum.Parse(type, text, true) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException || ex is InvalidCastException)
            {
                return false;
            }
        }
    }
}
