using System;

namespace Mivotor.Chromeleon.Business
{
    /// <summary>
    /// Marks the member of an enumeration that stands for a value this version does not know.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class UnknownEnumValueAttribute : Attribute
    {
    }
}
