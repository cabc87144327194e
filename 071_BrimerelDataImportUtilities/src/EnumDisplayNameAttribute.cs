using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Brimerel.DataImport.Utilities
{
    /// <summary>
    /// The name a value of an enumeration is shown by where it is not the member's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumDisplayNameAttribute : Attribute
    {
        public EnumDisplayNameAttribute(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; private set; }

        /// <summary>
        /// The display name of the value (its member's attribute, else the member's name); for a flags
        /// enumeration those of the flags it holds, in the members' order, joined by the separator. Empty
        /// where no member matches.
        /// </summary>
        public static string GetDisplayName(Enum value, char separator)
        {
            Type type = value.GetType();
            ulong bits = Convert.ToUInt64(value, System.Globalization.CultureInfo.InvariantCulture);
            bool flags = type.IsDefined(typeof(FlagsAttribute), false);
            var names = new List<string>();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                ulong member = Convert.ToUInt64(field.GetValue(null), System.Globalization.CultureInfo.InvariantCulture);
                bool matches = flags ? member != 0 && (bits & member) == member : member == bits;
                if (matches)
                {
                    var attribute = (EnumDisplayNameAttribute)GetCustomAttribute(field, typeof(EnumDisplayNameAttribute));
                    names.Add(attribute == null ? field.Name : attribute.DisplayName);
                }
            }
            return string.Join(separator.ToString(), (flags ? names : names.Take(1)).ToArray());
        }
    }
}
