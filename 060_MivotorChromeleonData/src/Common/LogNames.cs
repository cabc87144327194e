using System;
using System.Diagnostics;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Provides names and conventions for logger names.
    /// </summary>
    public static class LogNames
    {
        private const string StrippedTypeNamePrefix = "Mivotor.Chromeleon.";

        private const string PerformancePrefix = "Performance.";

        /// <summary>
        /// Generates a unique name for the current logger. The name is composed from the assembly namespace and calling class name.
        /// </summary>
        public static string ShortName()
        {
            // Frame 1 is the direct caller. If that caller was inlined, the frame points at a
            // different method, and the generic or Type overloads avoid this.
            return ShortName(new StackTrace().GetFrame(1).GetMethod().DeclaringType);
        }

        /// <summary>
        /// Generates a unique name for the current logger. The name is composed from the generic parameter type's namespace. Warning: This type needs to be given explicitly because in general there is no reliable way to detect the current type from the code transformed by LTO
        /// </summary>
        public static string ShortName<T>()
        {
            return ShortName(typeof(T));
        }

        /// <summary>
        /// Generates a unique name for the current logger. The name is composed from the assembly namespace and calling class name.
        /// </summary>
        public static string ShortName(this Type type)
        {
            var name = type.FullName;
            // The prefix check is ordinal and case-sensitive. Only the leading prefix is removed,
            // so "Mivotor.Chromeleon.Data.X" becomes "Data.X".
            if (name.StartsWith(StrippedTypeNamePrefix))
            {
                name = name.Remove(0, StrippedTypeNamePrefix.Length);
            }
            return name;
        }

        /// <summary>
        /// Generates a unique performance category name for the respective generic parameter type.
        /// Warning: This type needs to be given explicitly because in 
        /// general there is no reliable way to detect the current type from the code transformed by LTO
        /// </summary>
        public static string PerformanceName<T>()
        {
            return PerformanceName(typeof(T));
        }

        /// <summary>
        /// Generates a unique performance category name for the respective type.
        /// </summary>
        public static string PerformanceName(Type type)
        {
            // Example: a type whose short name is "Data.X" gets the category "Performance.Data.X".
            return PerformancePrefix + ShortName(type);
        }
    }
}
