using System;
using System.Reflection;

namespace Brimerel.TriPlusII.Utilities
{
    /// <summary>
    /// Reads members and calls methods of an object by name through reflection.
    /// </summary>
    public static class DataAccessorUtility
    {
        private const BindingFlags MemberFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// The value of the field or property, or the result of the parameterless method (as named
        /// by type: "Field", "Property" or "Method") of obj, or null when obj is null or has no
        /// such member.
        /// </summary>
        public static object GetValue(object obj, string type, string name)
        {
            if (obj == null || string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (string.Compare(type, "Method", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ExecuteMethod(obj, name);
            }

            Type objType = obj.GetType();
            if (string.Compare(type, "Property", StringComparison.OrdinalIgnoreCase) == 0)
            {
                PropertyInfo property = objType.GetProperty(name, MemberFlags);
                return property != null ? property.GetValue(obj, null) : null;
            }

            FieldInfo field = objType.GetField(name, MemberFlags);
            return field != null ? field.GetValue(obj) : null;
        }

        /// <summary>
        /// Calls the named parameterless method of obj and returns its result, or null when obj is
        /// null or has no such method.
        /// </summary>
        public static object ExecuteMethod(object obj, string methodName)
        {
            if (obj == null)
            {
                return null;
            }

            MethodInfo method = obj.GetType().GetMethod(methodName, MemberFlags, null, Type.EmptyTypes, null);
            return method != null ? method.Invoke(obj, null) : null;
        }
    }
}
