using System;
using System.Linq;
using Mivotor.Chromeleon.Data.Server.Properties;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Represents an utility class for throwing an <see cref="NotImplementedException"/>.
    /// </summary>
    internal class CallerExceptionUtil
    {
        /// <summary>
        /// Define methods to use inproc
        /// </summary>
        /// <param name="methodName">The method name.</param>
        /// <param name="parameters">The parameter array.</param>
        public static void ThrowCallerException(string methodName, params object[] parameters)
        {
            // Always throws. Callers that must return a value still need their own return
            // statement after this call.
            throw new NotImplementedException(
                string.Format(
                    Resource.ErrorMessageInCaseOfNotImplementedMethodCall,
                    methodName,
                    ParamsToString(parameters)));
        }

        private static string ParamsToString(object[] objects)
        {
            // Both null and an empty array give "[]". Elements are joined with ToString, and null
            // elements become empty strings.
            if (objects != null && objects.Length > 0)
            {
                string concatenanted = string.Join(",", objects);
                return "[" + concatenanted + "]";
            }
            return "[]";
        }
    }
}
