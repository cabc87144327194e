using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Names the class a property declared with an interface type holds, so bound lists take the
    /// columns of that class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class BindingImplementationTypeAttribute : Attribute
    {
        public BindingImplementationTypeAttribute(Type implementationType)
        {
            ImplementationType = implementationType;
        }

        public Type ImplementationType { get; private set; }
    }
}
