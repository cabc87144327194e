/*
 * Tries to convert a string into a value of a requested type without throwing. Enum types are
 * handed to EnumHelper. For any other type, a method named TryParse is looked up on that type by
 * reflection and called with no target instance, and its out value is read back from the argument
 * array. Any exception during lookup or invocation is caught, so the result is false and the
 * default value.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace Mivotor.Common.Utilities
{
    public static class ParseHelper
    {
        public static bool TryParse<T>(string value, out T result)
        {
            bool isSuccessful = false;
            // Slot 1 starts as default(T) and is where reflection writes TryParse's out argument
            // after the call, so it is read back from the array rather than from a local.
            object[] parameters = { value, default(T) };

            if (typeof(T).IsEnum)
            {
                isSuccessful = EnumHelper.TryParse<T>(value, out result);
            }
            else
            {
                try
                {
                    // The culture argument is used by the binder to convert arguments and is not
                    // passed to TryParse, so the target type's own TryParse decides how culture
                    // applies.
                    isSuccessful = (bool)typeof(T).InvokeMember("TryParse", BindingFlags.InvokeMethod, null, null, parameters, CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                }

                // The cast unboxes the out value; on failure the caller gets default(T), so 0 for
                // int or null for a reference type.
                result = isSuccessful ? (T)parameters[1] : default(T);
            }

            return isSuccessful;
        }

        public static bool TryParse<T>(string value, NumberStyles style, IFormatProvider provider, out T result)
        {
            bool isSuccessful = false;
            // The out argument comes last here, so the parsed value is read from slot 3, not slot
            // 1.
            object[] parameters = { value, style, provider, default(T) };

            if (typeof(T).IsEnum)
            {
                isSuccessful = EnumHelper.TryParse<T>(value, out result);
            }
            else
            {
                try
                {
                    isSuccessful = (bool)typeof(T).InvokeMember("TryParse", BindingFlags.InvokeMethod, null, null, parameters, CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                }

                result = isSuccessful ? (T)parameters[3] : default(T);
            }

            return isSuccessful;
        }

        public static bool TryParse(string value, Type type, out object result)
        {
            bool isSuccessful = false;
            // Unlike the generic overloads, the out slot starts as null because the type is only
            // known at run time.
            object[] parameters = { value, default(object) };

            if (type.IsEnum)
            {
                isSuccessful = EnumHelper.TryParse(value, type, out result);
            }
            else
            {
                try
                {
                    isSuccessful = (bool)type.InvokeMember("TryParse", BindingFlags.InvokeMethod, null, null, parameters, CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                }

                // On failure the result is null, even for value types.
                result = isSuccessful ? parameters[1] : null;
            }

            return isSuccessful;
        }
    }
}
