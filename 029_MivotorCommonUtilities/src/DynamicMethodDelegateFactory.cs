using System;
using System.Reflection;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Makes a <see cref="DynamicMethodDelegate"/> that calls a method (on its target, or static
    /// with a null target) with the parameters it is given.
    /// </summary>
    public static class DynamicMethodDelegateFactory
    {
        /// <summary>False (and no delegate) for a missing method or an open generic one.</summary>
        public static bool TryCreate(MethodInfo method, out DynamicMethodDelegate methodDelegate)
        {
            methodDelegate = null;
            if (method == null || method.ContainsGenericParameters)
                return false;
            methodDelegate = (target, parameters) =>
            {
                try
                {
                    return method.Invoke(method.IsStatic ? null : target, parameters);
                }
                catch (TargetInvocationException exception) when (exception.InnerException != null)
                {
                    throw exception.InnerException;
                }
            };
            return true;
        }
    }
}
