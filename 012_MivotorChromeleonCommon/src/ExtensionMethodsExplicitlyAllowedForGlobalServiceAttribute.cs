using System;

namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    /// Marks a static class whose extension methods may be used on the objects that the services of
    /// <see cref="ServiceLocator"/> hand out (written from the callers in 028). It carries no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ExtensionMethodsExplicitlyAllowedForGlobalServiceAttribute : Attribute
    {
    }
}
