using System;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Aspects
{
    /// <summary>
    /// Marks a class whose methods are logged at debug level on entry and exit. The logging is
    /// woven in by an aspect compiler; this build has none, so the mark alone has no effect.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
    internal sealed class LogAtDebugLevelBeforeAndAfterAttribute : Attribute
    {
    }
}
